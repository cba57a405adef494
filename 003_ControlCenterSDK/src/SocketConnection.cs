/*
 * Wraps a socket in a NetworkChannel and passes the Begin/End pairs for send, receive, text send
 * and disconnect on to it. The channel handles TLS only when the options are SSL. After Dispose
 * the void Begin/End methods do nothing, BeginSend and BeginReceive return null and
 * EndReceiveCount returns -1, so callers must check for these results. BuildDiagnostics and
 * GetLinkStatus rely on the channel field being set to null on release and fall back to empty text
 * and Unknown. The static certificate methods need no instance and call straight into
 * NetworkChannel.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

using _ = StringDecoder;
#pragma warning disable CS0436

internal sealed class SocketConnection : IDisposable
{
    public SocketConnection(Socket socket, ChannelOptions options, bool connect = false)
    {
        this.socket = socket;
        // The TLS flag is true only for ChannelOptions.SSL, so any other option value gives a
        // plain channel; connect is passed on unchanged.
        channel = new NetworkChannel(socket, options == ChannelOptions.SSL, connect);
    }

    public string BuildDiagnostics()
    {
        // This tests the channel field, not isDisposed, because release sets channel to null.
        bool flag = channel != null;
        string empty;
        if (flag)
        {
            // Joins five values read from channel.hca() with fixed separator strings, in the order
            // hfh, hfj, hfl, hfn, hfp.
            empty = (((_.DecodeString(1400904133) + channel.hca().hfh()) + _.DecodeString(1400903996)) + channel.hca().hfj() + _.DecodeString(1400903958) + channel.hca().hfl() + _.DecodeString(1400903950) + channel.hca().hfn() + _.DecodeString(1400904060) + channel.hca().hfp());
        }
        else
        {
            empty = string.Empty;
        }
        return empty;
    }

    public LinkStatus GetLinkStatus()
    {
        bool flag = channel != null;
        LinkStatus result;
        if (flag)
        {
            result = channel.hca().hez();
        }
        else
        {
            // Reached once ReleaseResources has set channel to null.
            result = LinkStatus.Unknown;
        }
        return result;
    }

    public Socket GetSocket()
    {
        return socket;
    }

    internal void BeginSendText(string text, AsyncCallback callback, object state)
    {
        bool disposed = isDisposed;
        if (!disposed)
        {
            channel.hce(text, callback, state);
        }
    }

    internal void BeginDisconnect(AsyncCallback callback, object state)
    {
        bool disposed = isDisposed;
        if (!disposed)
        {
            channel.hcg(callback, state);
        }
    }

    internal IAsyncResult BeginSend(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
        bool disposed = isDisposed;
        IAsyncResult result;
        if (disposed)
        {
            // A null result means the call was skipped because the connection was disposed, and no
            // operation was started.
            result = null;
        }
        else
        {
            result = channel.hck(buffer, offset, count, callback, state);
        }
        return result;
    }

    internal IAsyncResult BeginReceive(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
        bool disposed = isDisposed;
        IAsyncResult result;
        if (disposed)
        {
            // Same disposed result as BeginSend, so callers must check for null before passing the
            // result to EndReceive or EndReceiveCount.
            result = null;
        }
        else
        {
            result = channel.hci(buffer, offset, count, callback, state);
        }
        return result;
    }

    internal void EndDisconnect(IAsyncResult asyncResult)
    {
        bool disposed = isDisposed;
        if (!disposed)
        {
            channel.hcf(asyncResult);
        }
    }

    internal void EndSend(IAsyncResult asyncResult)
    {
        bool disposed = isDisposed;
        if (!disposed)
        {
            channel.hch(asyncResult);
        }
    }

    internal void EndReceive(IAsyncResult asyncResult)
    {
        bool disposed = isDisposed;
        if (!disposed)
        {
            channel.hcl(asyncResult);
        }
    }

    internal int EndReceiveCount(IAsyncResult asyncResult)
    {
        bool disposed = isDisposed;
        int result;
        if (disposed)
        {
            // -1 is the result for a disposed connection; otherwise the count comes from the
            // channel.
            result = -1;
        }
        else
        {
            result = channel.hcj(asyncResult);
        }
        return result;
    }

    /// <summary>
    /// The certificate methods are static and only pass their arguments to the matching
    /// NetworkChannel method.
    /// </summary>
    public static void TrustCertificate(string path)
    {
        NetworkChannel.hbv(path);
    }

    public static X509Certificate2 LoadCertificate(string path)
    {
        return NetworkChannel.hbw(path);
    }

    public static void StoreCertificate(X509Certificate2 certificate)
    {
        NetworkChannel.hbx(certificate);
    }

    public static bool VerifyCertificate(string pfxFile, string password, string thumbprint)
    {
        return NetworkChannel.hby(pfxFile, password, thumbprint);
    }

    public static void RegisterCertificate(string outFile, string thumbprint)
    {
        NetworkChannel.hbz(outFile, thumbprint);
    }

    public X509Certificate2 GetCertificate()
    {
        return channel.hcd();
    }

    public void Dispose()
    {
        ReleaseResources(true);
    }

    /// <summary>
    /// With disposing true the channel is disposed once, any exception from it is swallowed so
    /// Dispose does not throw, and the field is set to null. isDisposed is set whether or not
    /// disposing is true, so every later call here and in the Begin/End methods does nothing.
    /// </summary>
    protected void ReleaseResources(bool disposing)
    {
        bool flag = !isDisposed;
        if (flag)
        {
            bool flag2 = disposing;
            if (flag2)
            {
                try
                {
                    bool flag3 = channel != null;
                    if (flag3)
                    {
                        channel.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                channel = null;
            }
        }
        isDisposed = true;
    }

    /// <summary>
    /// Only returned by GetSocket; ReleaseResources does not close or dispose it.
    /// </summary>
    private readonly Socket socket;

    private NetworkChannel channel;

    private bool isDisposed;
}
