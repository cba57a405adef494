/// <summary>
/// Wraps a DefaultStream, turning a null buffer into an empty one and any exception into a return
/// of 0. A caller therefore cannot tell nothing read or written apart from a failure.
/// </summary>
internal class CodecStream
{
    public DefaultStream InnerTransform;

    public CodecStream(DefaultStream innerTransform = null)
    {
        this.InnerTransform = innerTransform;
    }

    public int Read(ref byte[] buffer, int offset)
    {
        if (this.InnerTransform == null)
        {
            // Without an inner stream the method returns 0 and leaves the buffer untouched.
            return 0;
        }

        if (buffer == null)
        {
            buffer = new byte[0];
        }

        return Read(ref buffer, offset, buffer.Length);
    }

    public virtual int Read(ref byte[] buffer, int offset, int count)
    {
        try
        {
            if (this.InnerTransform == null)
            {
                return 0;
            }

            if (buffer == null)
            {
                buffer = new byte[0];
            }

            return this.InnerTransform.Read(ref buffer, offset, count);
        }
        catch
        {
            return 0;
        }
    }

    public int Write(byte[] data, int offset)
    {
        if (data == null)
        {
            return 0;
        }

        // Writes from offset to the end: 10 bytes at offset 4 write 6.
        return Write(data, offset, data.Length - offset);
    }

    public virtual int Write(byte[] data, int offset, int count)
    {
        try
        {
            if (data == null)
            {
                return 0;
            }

            if (this.InnerTransform == null)
            {
                // The inner stream is created on the first write, and Reset is called on it before
                // every later write.
                this.InnerTransform = new DefaultStream();
            }
            else
            {
                this.InnerTransform.Reset();
            }

            return this.InnerTransform.Write(data, offset, count);
        }
        catch
        {
            return 0;
        }
    }
}
