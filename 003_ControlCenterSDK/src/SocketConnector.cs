using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/* Client to Device connection object. Uses a Synchronous style connect with a timeout
 * to prevent the application from asynchronously connecting and attempting other
 * communication before the connection is established.
 * 
 * Internally, the Asynchronous connect method with reset event support is used.
 */
internal sealed class SocketConnector
{
    private readonly Socket _Socket;
    private readonly IPEndPoint _EndPoint;
    private readonly int _Timeout;
    /// <summary>
    /// This event is never reset, so each instance supports only one Connect call.
    /// </summary>
    private readonly ManualResetEvent _SyncConnectSignal = new ManualResetEvent(false);

    public SocketConnector(Socket tmpTimeoutSocket, IPEndPoint tmpIP, int timeOut)
    {
        this._Socket = tmpTimeoutSocket;
        this._EndPoint = tmpIP;
        this._Timeout = timeOut;
    }

    /// <summary>
    /// Blocks for up to _Timeout milliseconds. On timeout the socket is closed and no exception is
    /// raised here. If the connect finishes in time, EndConnect rethrows any connect failure.
    /// </summary>
    public void Connect()
    {
        // Connect. Asynchronous with reset event.
        IAsyncResult asyncHandle = this._Socket.BeginConnect(
            this._EndPoint, new AsyncCallback(this.AsyncCallback_Connect), null);

        // Wait for connection, or timeout.
        if (this._SyncConnectSignal.WaitOne(this._Timeout, false))
        {
            // Connect attempt finished; collect the result
            this._Socket.EndConnect(asyncHandle);
        }
        else
        {
            // Force an unsuccessful connect
            this._Socket.Close();
        }
    }

    /* Called when the asynchronous connect has completed; set the wait event signal
     * so we can gracefully end the connect connection */
    private void AsyncCallback_Connect(IAsyncResult tmpObj)
    {
        // Trigger a completed connection attempt
        this._SyncConnectSignal.Set();
    }
}
