using System;

/// <summary>
/// Packet carrying three uint values major, minor and build, each packed as 4 bytes after the base
/// fields.
/// </summary>
internal sealed class UintTriplePacket : Packet
{
    public UintTriplePacket()
    {
        major = 0;
        minor = 0;
        build = 1;
    }

    public override int MessageTypeId() { return 58; }

    public override int MessageLength() { return 1450; }

    /// <summary>
    /// Returns the number of bytes written, or 0 if any step throws.
    /// </summary>
    public override int Pack(ref byte[] buffer, int index, int bound)
    {
        int oldIndex = index;
        try
        {
            oldIndex = index;
            index += PackInternal(ref buffer, index, bound);
            index += PackByte(major, ref buffer, index, bound);
            index += PackByte(minor, ref buffer, index, bound);
            index += PackByte(build, ref buffer, index, bound);
            return index - oldIndex;
        }
        catch
        {
            return 0;
        }
    }

    private static int PackByte(uint val, ref byte[] buffer, int curIndex, int endIndex)
    {
        var oldIndex = curIndex;
        // BitConverter uses machine byte order, little-endian on the .NET Framework platforms, so
        // 1 packs as 01 00 00 00.
        var val_arr = BitConverter.GetBytes((UInt32)val);
        var val_arr_len = val_arr.Length;
        // Grows the buffer to fit the value; the bound argument is not used for this check.
        if (buffer.Length < curIndex || buffer.Length - curIndex < val_arr_len)
        {
            Array.Resize(ref buffer, curIndex + val_arr_len);
        }
        System.Buffer.BlockCopy(val_arr, 0, buffer, curIndex, val_arr.Length);
        curIndex += val_arr.Length;
        return curIndex - oldIndex;
    }

    /// <summary>
    /// Reads the three values in the same order Pack writes them, 4 bytes each, after the base
    /// fields.
    /// </summary>
    public override int DesPack(byte[] buffer, int index, int max)
    {
        int oldIndex = index;
        int len = this.DesPackInternal(buffer, index, max);
        index = index + len;
        max = max - len;
        index = index + DesPackByte(out major, buffer, index, ref max);
        index = index + DesPackByte(out minor, buffer, index, ref max);
        index = index + DesPackByte(out build, buffer, index, ref max);
        return index - oldIndex;
    }

    private static int DesPackByte(out uint val, byte[] buffer, int curIndex, ref int endIndex)
    {
        var oldIndex = curIndex;
        // Throws if fewer than 4 bytes remain at curIndex; max is decremented but never checked.
        val = BitConverter.ToUInt32(buffer, curIndex);
        curIndex = curIndex + 4;
        endIndex = endIndex - 4;
        return curIndex - oldIndex;
    }

    public uint major;
    public uint minor;
    public uint build;
}
