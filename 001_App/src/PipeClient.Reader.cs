using System;
using System.IO;
using System.IO.Pipes;

internal sealed partial class PipeClient
{
    /// <summary>
    /// The reading thread Connect starts. It reads one framed message after another, as
    /// _PipeDataSender writes them (SerializationHelper: the serialized header, PrefixLength bytes, then
    /// PayloadLength bytes of payload), and hands each to the registered handlers on this thread. When
    /// the server closes the pipe or a read fails, the pipe is closed so that the next Connect opens a
    /// new one.
    /// </summary>
    private void _PipeDataReader()
    {
        NamedPipeClientStream stream = PipeStream;
        try
        {
            while (true)
            {
                byte[] head = _ReadExactly(stream, SerializationHelper.PrefixLength);
                if (head == null)
                {
                    break;
                }
                MessagePacket message = new MessagePacket();
                message.Header = Serializer.Deserialize<MessageHeader>(head);
                if (message.Header.PayloadLength > 0)
                {
                    message.Payload = _ReadExactly(stream, message.Header.PayloadLength);
                    if (message.Payload == null)
                    {
                        break;
                    }
                }
                PipeReadCallback?.Invoke(message);
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        lock (PipeLock)
        {
            // Dispose or a failed Connect may have closed it already.
            if (PipeStream != null && PipeStream == stream)
            {
                _ClosePipe();
            }
        }
    }

    /// <summary>Reads count bytes, or returns null when the stream ends first.</summary>
    private static byte[] _ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0)
            {
                return null;
            }
            read += n;
        }
        return buffer;
    }
}
