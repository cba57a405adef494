/// <summary>
/// Wraps a message object for read/write operations.
/// </summary>
internal class StreamWrapper
{
    /// <summary>
    /// Creates an instance of the StreamWrapper class.
    /// </summary>
    /// <param name="innerStream">An object that implements the read/write methods. Can be null.</param>
    public StreamWrapper(RouterMessage innerStream = null)
    {
        // A null message is allowed here. Write creates one on demand.
        this.innerStream = innerStream;
    }

    /// <summary>
    /// Read into the whole buffer at a specific offset.
    /// </summary>
    /// <param name="buf">The buffer where read content is stored.</param>
    /// <param name="offset">Where the read will begin.</param>
    public int Read(ref byte[] buf, int offset)
    {
        if (innerStream == null)
        {
            return (0);
        }

        // A null buffer is replaced with an empty array that is passed back through ref, so a read
        // of length 0 follows.
        if (buf == null)
        {
            buf = new byte[0];
        }
        return Read(ref buf, offset, buf.Length);
    }

    /// <summary>
    /// Read at a specific offset.
    /// </summary>
    /// <param name="buf">The buffer where read content is stored.</param>
    /// <param name="offset">Where the read will begin.</param>
    /// <param name="length">The size of the read operation, in bytes.</param>
    public virtual int Read(ref byte[] buf, int offset, int length)
    {
        int size;
        try
        {
            if (innerStream == null)
            {
                return 0;
            }

            if (buf == null)
            {
                buf = new byte[0];
            }

            // Any exception thrown while serializing is swallowed and reported as 0 bytes, the
            // same as nothing read.
            size = innerStream.Serialize(ref buf, offset, length);
        }
        catch
        {
            size = 0;
        }

        return size;
    }

    /// <summary>
    /// Write the whole buffer at a specific offset.
    /// </summary>
    /// <param name="buf">The content to write.</param>
    /// <param name="offset">The offset where writing will begin.</param>
    public int Write(byte[] buf, int offset)
    {
        if (buf == null)
        {
            return 0;
        }

        return Write(buf, offset, buf.Length);
    }

    /// <summary>
    /// Write at a specific offset.
    /// </summary>
    /// <param name="buf">The content to write.</param>
    /// <param name="offset">The offset where writing will begin.</param>
    /// <param name="length">The size of the write operation, in bytes.</param>
    public virtual int Write(byte[] buf, int offset, int length)
    {
        int size;
        try
        {
            if (buf == null)
            {
                return 0;
            }

            // Each write starts from an empty message: an existing one is reset first, so earlier
            // content is never merged in.
            if (innerStream == null)
            {
                innerStream = new RouterMessage();
            }
            else
            {
                innerStream.Reset();
            }
            // Failures return 0, so a caller cannot tell an error from a zero-length write.
            size = innerStream.Deserialize(buf, offset, length);
        }
        catch
        {
            size = 0;
        }

        return size;
    }

    /// <summary>
    /// An object that implements read/write methods and stores its buffer.
    /// </summary>
    public RouterMessage innerStream;
}
