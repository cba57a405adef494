/*
 * Exchanges CRLF-terminated ASCII lines over a socket. Sends are synchronous. Reads use
 * BeginReceive, whose callback appends decoded text to _incompleteResponse and signals
 * _dataReceivedEvent, while ReadLine splits complete lines off that text and waits on the event
 * for more. A zero-length or failed receive sets _exception, and since nothing clears it, later
 * ReadLine calls throw once they reach a wait.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// ReSharper disable ShiftExpressionRealShiftCountIsZero
// ReSharper disable UnusedMember.Global

internal sealed class LineSocketReader
{
    private readonly Socket _socket;
    private bool _asyncReceiveInProgress;
    private readonly byte[] _responseBuffer;
    private bool _exception;
    private readonly ManualResetEvent _dataReceivedEvent = new ManualResetEvent(false);
    private string _incompleteResponse = string.Empty;

    public LineSocketReader(Socket socket)
    {
        _socket = socket;
        // ReceiveTimeout limits the synchronous Receive used by DrainReceiveBuffer; the
        // asynchronous reads in ReadLine rely on their own waits instead.
        _socket.ReceiveTimeout = 1000;
        _responseBuffer = new byte[10000];
    }

    /// <summary>
    /// Characters outside ASCII are encoded as '?', and CRLF is appended, so SendBlankLine sends
    /// CRLF alone.
    /// </summary>
    public void SendFormatted(string format, params Object[] args)
    {
        var request = string.Format(format, args);
        var requestBytes = Encoding.ASCII.GetBytes(request + "\r\n");
        _socket.Send(requestBytes);
    }

    public void SendBlankLine()
    {
        SendFormatted("");
    }

    /// <summary>
    /// Discards queued bytes one at a time until Available reports none, then clears any partial
    /// line.
    /// </summary>
    public void DrainReceiveBuffer()
    {
        var bufSingle = new byte[1];
        while (_socket.Available != 0)
        {
            _socket.Receive(bufSingle);
        }

        _incompleteResponse = string.Empty;
    }

    private void ReceiveCallback(IAsyncResult ar)
    {
        // ReadLine sets this flag before each receive it starts, and only this callback clears it.
        if (!_asyncReceiveInProgress)
        {
            return;
        }

        try
        {
            var len = _socket.EndReceive(ar);
            _asyncReceiveInProgress = false;
            // A zero-byte completion means the peer closed the connection.
            if (len == 0)
            {
                _exception = true;
                return;
            }

            _incompleteResponse += Encoding.ASCII.GetString(_responseBuffer, 0, len);
        }
        catch
        {
            _exception = true;
        }
        finally
        {
            _dataReceivedEvent.Set();
        }
    }

    private string GetResponseFromBuffer()
    {
        // Splits off the first complete line: with the text OK, CR, LF, NE buffered it returns OK
        // and keeps NE; with no CRLF it returns null and leaves the text as it is.
        var i = _incompleteResponse.IndexOf("\r\n");
        if (i == -1)
        {
            return null;
        }

        var response = _incompleteResponse.Substring(0, i);
        _incompleteResponse = _incompleteResponse.Substring(i + 2);
        return response;
    }

    public string ReadLine()
    {
        var start = Environment.TickCount;
        for (;;)
        {
            var response = GetResponseFromBuffer();
            if (response != null)
            {
                return response;
            }

            if (!_socket.Connected)
            {
                throw new SocketException();
            }

            // The 10-second limit is checked only before a new wait, so a call can last about 12.5
            // seconds before returning null.
            if (Environment.TickCount - start > 10000)
            {
                break;
            }

            // Set before the receive starts, since its callback may run before BeginReceive returns.
            // A receive still pending from an earlier wait is waited on again, not started twice.
            if (!_asyncReceiveInProgress)
            {
                _asyncReceiveInProgress = true;
                _socket.BeginReceive(_responseBuffer, 0, _responseBuffer.Length, SocketFlags.None,
                    ReceiveCallback, null);
            }
            var success = _dataReceivedEvent.WaitOne(2500, false);
            if (_exception)
            {
                throw new SocketException();
            }

            // Reset after every wait so the next WaitOne blocks until the callback signals again.
            _dataReceivedEvent.Reset();
            if (success)
            {
                continue;
            }

            // The receive stays pending: its callback keeps the bytes for the next ReadLine.
            break;
        }

        return null;
    }
}
