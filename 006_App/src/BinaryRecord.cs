/*
 * Extends PacketHeader with three 32-bit fields written after the header's own fields, in the
 * machine's byte order through BitConverter. SerializeRange and DeserializeRange both run the base
 * first, then Version2, Sequence and Checksum2 in that fixed order, and each returns how many
 * bytes it covered. The two orders must stay matched, or a round trip puts values into the wrong
 * fields.
 */
using System;
using System.Text;

internal sealed class BinaryRecord : PacketHeader
{
    public uint Version2;
    public uint Sequence;
    public uint Checksum2;

    public BinaryRecord()
    {
        Version2 = 0;
        Sequence = 0;
        // Checksum2 starts at 1, not 0, until it is set or read from data.
        Checksum2 = 1;
    }

    public override int GetHeaderLength()
    {
        return 58;
    }

    public override int GetBufferSize()
    {
        return 1450;
    }

    public override int SerializeRange(ref byte[] data, int startIndex, int count)
    {
        try
        {
            int index = startIndex;
            index += base.SerializeRange(ref data, index, count);

            index += ToBytes(Version2, ref data, index, count);
            index += ToBytes(Sequence, ref data, index, count);
            index += ToBytes(Checksum2, ref data, index, count);

            // Bytes written: the base's count plus 4 for each field, 12 in all; any exception
            // yields 0.
            return (index - startIndex);
        }
        catch
        {
            return 0;
        }
    }

    static int ToBytes(uint value, ref byte[] data, int index, int count)
    {
        int originIndex = index;
        byte[] convertedValue = BitConverter.GetBytes(value);
        int length = convertedValue.Length;
        // Grows the buffer when fewer than four bytes remain past index. For example, an array of
        // length 10 written at index 8 is resized to 12, which replaces the caller's array through
        // ref.
        if (data.Length < index || data.Length - index < length)
        {
            System.Array.Resize<byte>(ref data, index + length);
        }
        Buffer.BlockCopy(convertedValue, 0, data, index, convertedValue.Length);
        index += convertedValue.Length;

        return index - originIndex;
    }

    public override int DeserializeRange(byte[] data, int startIndex, int count)
    {
        int index = startIndex;
        int fieldCount = base.DeserializeRange(data, index, count);
        index += fieldCount;
        count -= fieldCount;

        index += FromBytes(out Version2, data, index, ref count);
        index += FromBytes(out Sequence, data, index, ref count);
        index += FromBytes(out Checksum2, data, index, ref count);

        return index - startIndex;
    }

    static int FromBytes(out uint value, byte[] data, int index, ref int count)
    {
        int originIndex = index;
        value = BitConverter.ToUInt32(data, index);
        index = index + 4;
        count = count - 4;

        return index - originIndex;
    }
}
