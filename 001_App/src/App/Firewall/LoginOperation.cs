using System.Threading;

/// <summary>What a LoginOperation reports: whether the server accepted the sign-in.</summary>
internal delegate void LoginResultCallback(bool accepted);

/// <summary>
/// Checks a sign-in on a connection of its own: it connects to the server address of the request, signs in
/// with its domain, user name and password, reports whether the server accepted them, and disconnects. It
/// reports once: a failed connection, a dropped one or the sign-in reply, whichever comes first.
/// </summary>
internal sealed class LoginOperation : IServerSession
{
    private readonly LoginRequest2 request;
    private LoginResultCallback callback;
    private ProtocolClient client;
    private int reported;

    public LoginOperation(LoginRequest2 request)
    {
        this.request = request;
    }

    /// <summary>Sets what hears the result.</summary>
    public void iey(LoginResultCallback callback)
    {
        this.callback = callback;
    }

    /// <summary>Starts the check.</summary>
    public void ifa()
    {
        client = new ProtocolClient(this, null);
        client.ServerAddress = request.btl;
        client.Connect(request.btm, request.btn, request.bto, false);
    }

    void IServerSession.HandleMessage(object sender, MessageReceivedArgs args)
    {
        if (args.Envelope.Header.Kind != MessageType.SignIn)
        {
            return;
        }
        Report(client.IsConnected);
        client.Disconnect(false);
    }

    void IServerSession.SetLastServerError(string errorMessage)
    {
        Report(false);
    }

    void IServerSession.ScheduleDisconnectCheck()
    {
        Report(false);
    }

    private void Report(bool accepted)
    {
        if (Interlocked.Exchange(ref reported, 1) == 0 && callback != null)
        {
            callback(accepted);
        }
    }
}
