/*
 * Connects a socket to an endpoint but waits only a limited time. The BeginConnect callback sets
 * an event and TryConnect blocks on it for the timeout in milliseconds. It then completes the
 * connect, or closes the socket if time runs out.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

internal sealed class ConnectWithTimeout
{
    private readonly Socket socket;
    private readonly IPEndPoint endPoint;
    private readonly int timeout;
    private readonly ManualResetEvent connectedSignal = new ManualResetEvent(false);

    public ConnectWithTimeout(Socket socket, IPEndPoint endPoint, int timeout)
    {
        this.socket = socket;
        this.endPoint = endPoint;
        this.timeout = timeout;
    }

    public void TryConnect()
    {
        IAsyncResult async = socket.BeginConnect(endPoint, delegate(IAsyncResult result)
        {
            connectedSignal.Set();
        }, null);
        // EndConnect rethrows a failed connect, such as a refused connection, so TryConnect can
        // throw even when the wait succeeds.
        if (connectedSignal.WaitOne(timeout, exitContext: false))
        {
            socket.EndConnect(async);
        }
        else
        {
            socket.Close();
        }
    }
}
