/*
 * RouterMessage holds a tree of typed values and writes it to, or reads it from, a byte array.
 * Each node is a ushort child count, a ushort value count, each value as a one-byte MessageTag
 * plus payload, then every child node in turn; numbers go through BitConverter, so byte order
 * follows the machine. Serialize/Deserialize and SerializeUnicode/DeserializeUnicode differ only
 * in string and byte-array lengths, two bytes versus four, so data must be read back with the
 * matching pair. Writers grow the destination through ref and Array.Resize and return bytes
 * written; readers return bytes consumed.
 */
using System.Collections.Generic;
using System;

internal sealed class RouterMessage
{
    /// <summary>
    /// Tag byte written before each value; readers reject any other byte, 0 included, with
    /// ProtocolException.
    /// </summary>
    internal enum MessageTag
    {
        MLVBOOL = 1,
        MLVSBYTE = 2,
        MLVSHORT = 3,
        MLVINT = 4,
        MLVBYTE = 5,
        MLVUSHORT = 6,
        MLVUINT = 7,
        MLVSTRING = 8,
        MLVBARR = 9
    }

    public List<Object> Objects; //Holds the value of the TLV
    public List<RouterMessage> Children; //Holds subTLVs     

    public RouterMessage()
    {
        Objects = new List<object>();
        Children = new List<RouterMessage>();
    }

    /// <summary>
    /// Clear the mlv
    /// </summary>
    public void Reset()
    {
        if (Objects != null)
            Objects.Clear();
        if (Children != null)
            Children.Clear();
    }

    /// <summary>
    /// On a little-endian machine, one int 5 and no children gives 00 00, 01 00, tag 04, 05 00 00
    /// 00: nine bytes, return 9. Counts are cast to ushort, so above 65535 only the low 16 bits are
    /// written. mlv may be replaced by a larger array, so callers must keep the ref result.
    /// </summary>
    public int Serialize(ref byte[] mlv, int start, int length)
    {
        ushort stlvCount;
        int value = start;

        stlvCount = (Children == null) ? (ushort)0 : (ushort)(Children.Count);
        // The ushort overload writes the two count bytes raw, with no tag.
        start += SerializeData(stlvCount, ref mlv, start, length);

        stlvCount = (Objects == null) ? (ushort)0 : (ushort)(Objects.Count);
        start += SerializeData(stlvCount, ref mlv, start, length);

        if (Objects != null)
        {
            foreach (object value1 in Objects)
            {
                start += SerializeData(value1, ref mlv, start, length);
            }
        }

        if (Children != null)
            foreach (RouterMessage subTlv in Children)
            {
                // Each child writes into the same ref array at the advanced offset, so growth made
                // deep in the tree reaches the caller.
                start += subTlv.Serialize(ref mlv, start, length);
            }


        return start - value;

    }


    /// <summary>
    /// Same layout as Serialize except strings and byte arrays carry a four-byte int length: "ab"
    /// becomes tag 08, 02 00 00 00 and four UTF-16 bytes, nine bytes against seven from Serialize.
    /// </summary>
    public int SerializeUnicode(ref byte[] mlv, int start, int maximum)
    {
        ushort stlvCount;
        int value = start;

        stlvCount = (Children == null) ? (ushort)0 : (ushort)(Children.Count);
        start += SerializeData(stlvCount, ref mlv, start, maximum);

        stlvCount = (Objects == null) ? (ushort)0 : (ushort)(Objects.Count);
        start += SerializeData(stlvCount, ref mlv, start, maximum);

        if (Objects != null)
        {
            foreach (object value1 in Objects)
            {
                start += SerializeDataUnicode(value1, ref mlv, start, maximum);
            }
        }

        if (Children != null)
            foreach (RouterMessage subTlv in Children)
            {
                start += subTlv.SerializeUnicode(ref mlv, start, maximum);
            }
        return start - value;
    }

    /// <summary>
    /// Serialize a value to a byte array
    /// </summary>
    /// <param name="value">value to serialize</param>
    /// <param name="mlv">byte array to write the value to</param>
    /// <param name="start">starting point in byte array where serialization should happen</param>
    /// <param name="maximum">the index of the maximum length in the byte array to write</param>
    /// <returns>length of the data written to the byte array</returns>
    private int SerializeData(object value, ref byte[] mlv, int start, int maximum)
    {
        // Writes the tag, then for strings and byte arrays a ushort length, then the payload, and
        // returns all three sizes added; any other type, null included, throws ArgumentException.
        int startIndex = start;
        byte[] buffer = null;
        int length;

        // Determine the type of value, serialize key and value and prepare for copying to mlv
        if (value is bool)
        {
            start += SerializeKey(MessageTag.MLVBOOL, ref mlv, start, maximum);
            buffer = System.BitConverter.GetBytes((bool)value);
        }
        else if (value is short)
        {
            start += SerializeKey(MessageTag.MLVSHORT, ref mlv, start, maximum);
            buffer = BitConverter.GetBytes((short)value);
        }
        else if (value is int)
        {
            start += SerializeKey(MessageTag.MLVINT, ref mlv, start, maximum);
            buffer = BitConverter.GetBytes((int)value);
        }
        else if (value is byte)
        {
            start += SerializeKey(MessageTag.MLVBYTE, ref mlv, start, maximum);
            buffer = new byte[] { (byte)value };
        }
        else if (value is sbyte)
        {
            start += SerializeKey(MessageTag.MLVSBYTE, ref mlv, start, maximum);
            // The boxed sbyte must be unboxed as sbyte before the unchecked cast to byte; -1 is
            // stored as 0xFF.
            buffer = new byte[] { (byte)(sbyte)value };
        }
        else if (value is ushort)
        {
            start += SerializeKey(MessageTag.MLVUSHORT, ref mlv, start, maximum);
            buffer = BitConverter.GetBytes((ushort)value);
        }
        else if (value is UInt32)
        {
            start += SerializeKey(MessageTag.MLVUINT, ref mlv, start, maximum);
            buffer = BitConverter.GetBytes((uint)value);
        }
        else if (value is string)
        {
            // The length written counts characters, cast to ushort, while the payload is UTF-16 at
            // two bytes each: "ab" writes 08, 02 00, then four bytes on a little-endian machine.
            string s = (string)value;
            buffer = System.Text.Encoding.Unicode.GetBytes(s);
            start += SerializeKey(MessageTag.MLVSTRING, ref mlv, start, maximum);
            start += SerializeData((ushort)s.Length, ref mlv, start, maximum);

        }
        else if (value is byte[])
        {
            // Longer arrays are refused because their length must fit the two-byte field.
            if (((byte[])value).Length > ushort.MaxValue)
                throw (new ArgumentException());
            start += SerializeKey(MessageTag.MLVBARR, ref mlv, start, maximum);
            buffer = (byte[])value;
            start += SerializeData((ushort)buffer.Length, ref mlv, start, maximum);
        }
        else
            throw (new ArgumentException());


        // total length after this data -  Must make sure this covers the entire worst case value
        length = buffer.Length;

        //resize the destination buffer if neccesary
        if (mlv.Length < start ||
            mlv.Length - start < length)
        {
            // The first test covers a start beyond the array end; resizing to start+length
            // zero-fills any gap and replaces the caller's array through ref.
            Array.Resize(ref mlv, start + length);
        }

        // Copy buffer to destination buffer
        Buffer.BlockCopy(buffer, 0, mlv, start, buffer.Length);
        start += buffer.Length;

        return start - startIndex;

    }


    /// <summary>
    /// Serialize a value to a byte array
    /// </summary>
    /// <param name="value">value to serialize</param>
    /// <param name="mlv">byte array to write the value to</param>
    /// <param name="start">starting point in byte array where serialization should happen</param>
    /// <param name="maximum">the index of the maximum length in the byte array to write</param>
    /// <returns>length of the data written to the byte array</returns>
    private int SerializeDataUnicode(object value, ref byte[] mlv, int start, int maximum)
    {
        // Only strings and byte arrays are handled here, with lengths written by the int overload
        // as four raw bytes and no 65535 limit on arrays; every other value goes to SerializeData
        // unchanged.
        int startIndex = start;
        byte[] buffer = null;
        int length;

        // Determine the type of value, serialize key and value and prepare for copying to mlv
        if (value is string)
        {
            string s = (string)value;
            buffer = System.Text.Encoding.Unicode.GetBytes(s);
            start += SerializeKey(MessageTag.MLVSTRING, ref mlv, start, maximum);
            // s.Length is an int, so the int overload is chosen and the character count takes four
            // bytes.
            start += SerializeData(s.Length, ref mlv, start, maximum);

        }
        else if (value is byte[])
        {
            start += SerializeKey(MessageTag.MLVBARR, ref mlv, start, maximum);
            buffer = (byte[])value;
            start += SerializeData(buffer.Length, ref mlv, start, maximum);
        }
        else
            return SerializeData(value, ref mlv, start, maximum);


        // total length after this data -  Must make sure this covers the entire worst case value
        length = buffer.Length;

        //resize the destination buffer if neccesary
        if (mlv.Length < start ||
            mlv.Length - start < length)
        {
            Array.Resize(ref mlv, start + length);
        }

        // Copy buffer to destination buffer
        Buffer.BlockCopy(buffer, 0, mlv, start, buffer.Length);
        start += buffer.Length;

        return start - startIndex;
    }

    /// <summary>
    /// Serialize the key
    /// </summary>
    /// <param name="key">the key to serialize</param>
    /// <param name="mlv">byte array to write the key to</param>
    /// <param name="start">starting point in byte array where serialization should happen</param>
    /// <param name="maximum">the index of the maximum length in the byte array to write</param>
    /// <returns>length of the data written to the byte array</returns>
    private int SerializeKey(MessageTag key, ref byte[] mlv, int start, int maximum)
    {
        // Writes exactly one byte at start, growing the array by one when needed, and returns 1.
        int startIndex = start;

        int length = 1;

        if (mlv.Length < start ||
        mlv.Length - start < length)
        {
            Array.Resize(ref mlv, start + length);
        }

        mlv[start] = (byte)key;

        start += 1;

        return start - startIndex;
    }

    /// <summary>
    /// Serialize data to a byte array
    /// </summary>
    private int SerializeData(ushort data, ref byte[] mlv, int start, int maximum)
    {
        // Raw two bytes with no tag; used for counts and plain-form lengths.
        int startIndex = start;
        byte[] dataBytes = System.BitConverter.GetBytes(data);

        int length = dataBytes.Length;

        if (mlv.Length < start ||
            mlv.Length - start < length)
        {
            Array.Resize(ref mlv, start + length);
        }

        Buffer.BlockCopy(dataBytes, 0, mlv, start, dataBytes.Length);

        start += dataBytes.Length;

        return start - startIndex;

    }

    /// <summary>
    /// Serialize data to a byte array
    /// </summary>
    private int SerializeData(int data, ref byte[] mlv, int start, int maximum)
    {
        // Raw four bytes with no tag; used for Unicode-form lengths.
        int startIndex = start;
        byte[] dataBytes = System.BitConverter.GetBytes(data);

        int length = dataBytes.Length;

        if (mlv.Length < start ||
            mlv.Length - start < length)
        {
            Array.Resize(ref mlv, start + length);
        }

        Buffer.BlockCopy(dataBytes, 0, mlv, start, dataBytes.Length);

        start += dataBytes.Length;

        return start - startIndex;

    }

    /// <summary>
    /// Reads the child count, then the value count, replaces Objects and Children with what the
    /// buffer holds, and returns bytes consumed for the caller to add to its offset; null lists are
    /// recreated first, and short input surfaces as exceptions from BitConverter or ReadValue's
    /// range checks.
    /// </summary>
    public int Deserialize(byte[] mlv, int start, int length)
    {
        int read;
        int value = start;

        ushort childCount = 0;
        DeSerializeData(ref childCount, mlv, ref start, ref length);

        ushort valueCount = 0;
        DeSerializeData(ref valueCount, mlv, ref start, ref length);

        if (Objects == null)
            Objects = new List<object>();
        // Existing values are dropped, so a reused instance holds only what this buffer contains.
        Objects.Clear();

        for (int i = 0; i < valueCount; i++)
        {
            object nextValue = null;

            read = ReadValue(ref nextValue, mlv, start, length);
            start += read;
            length -= read;

            Objects.Add(nextValue);
        }

        if (Children == null)
            Children = new List<RouterMessage>();
        Children.Clear();

        // Children are read after all values because Serialize writes them in that order; each
        // child starts where the previous one ended.
        for (int i = 0; i < childCount; i++)
        {
            RouterMessage subTlv = new RouterMessage();
            read = subTlv.Deserialize(mlv, start, length);
            start += read;
            length -= read;

            Children.Add(subTlv);
        }

        return start - value;
    }

    /// <summary>
    /// For SerializeUnicode output; on Serialize output a string's two-byte length would be read as
    /// four bytes and the rest misaligned.
    /// </summary>
    public int DeserializeUnicode(byte[] mlv, int start, int maximum)
    {
        int read;
        int value = start;

        ushort childCount = 0;
        DeSerializeData(ref childCount, mlv, ref start, ref maximum);

        ushort valueCount = 0;
        DeSerializeData(ref valueCount, mlv, ref start, ref maximum);

        if (Objects == null)
            Objects = new List<object>();
        Objects.Clear();

        for (int i = 0; i < valueCount; i++)
        {
            object nextValue = null;

            read = ReadValueUnicode(ref nextValue, mlv, start, maximum);
            start += read;
            maximum -= read;

            this.Objects.Add(nextValue);
        }

        if (Children == null)
            Children = new List<RouterMessage>();
        Children.Clear();

        for (int i = 0; i < childCount; i++)
        {
            RouterMessage subTlv = new RouterMessage();
            read = subTlv.DeserializeUnicode(mlv, start, maximum);
            start += read;
            maximum -= read;

            Children.Add(subTlv);
        }

        return start - value;
    }

    /// <summary>
    /// Reads one tag byte and then a payload sized by the tag, returning the total including the
    /// tag; an unknown tag throws ProtocolException.
    /// </summary>
    private int ReadValue(ref object value, byte[] mlv, int start, int maximum)
    {
        int value1 = start;
        MessageTag type = 0;
        DeSerializeKey(ref type, mlv, ref start, ref maximum);

        switch (type)
        {
            case MessageTag.MLVBOOL:
                // ToBoolean reads one byte, any nonzero value giving true.
                value = System.BitConverter.ToBoolean(mlv, start);

                start++;
                maximum--;
                break;
            case MessageTag.MLVSBYTE:
                // Single-byte reads check the index here; the multi-byte cases rely on
                // BitConverter to throw when bytes run out.
                if (start >= mlv.Length) throw new ArgumentOutOfRangeException();
                value = (sbyte)mlv[start];
                start++;
                maximum--;
                break;
            case MessageTag.MLVBYTE:
                if (start >= mlv.Length) throw new ArgumentOutOfRangeException();
                value = (byte)mlv[start];

                start++;
                maximum--;
                break;
            case MessageTag.MLVSHORT:
                value = System.BitConverter.ToInt16(mlv, start);

                start += 2;
                maximum -= 2;
                break;
            case MessageTag.MLVUSHORT:
                value = System.BitConverter.ToUInt16(mlv, start);

                start += 2;
                maximum -= 2;
                break;
            case MessageTag.MLVINT:
                value = System.BitConverter.ToInt32(mlv, start);
                start += 4;
                maximum -= 4;
                break;
            case MessageTag.MLVUINT:
                value = System.BitConverter.ToUInt32(mlv, start);
                start += 4;
                maximum -= 4;
                break;
            case MessageTag.MLVBARR:
                ushort len = 0;
                DeSerializeData(ref len, mlv, ref start, ref maximum);
                // The length is checked against the bytes left in the whole array, so a bad length
                // throws before allocating.
                if (len > mlv.Length - start) throw new ArgumentOutOfRangeException();
                value = new byte[len];
                Array.Copy(mlv, start, (byte[])value, 0, (int)len);

                start += len;
                maximum -= len;
                break;
            case MessageTag.MLVSTRING:
                ushort strLen = 0;
                DeSerializeData(ref strLen, mlv, ref start, ref maximum);
                // strLen counts characters: with 5 bytes left, 5/2 is 2, so strLen 3 throws and
                // strLen 2 reads four bytes.
                if (strLen > (mlv.Length - start) / 2) throw new ArgumentOutOfRangeException();

                value = System.Text.Encoding.Unicode.GetString(mlv, start, strLen * 2);
                start += strLen * 2;
                maximum -= strLen * 2;
                break;
            default:
                throw (new ProtocolException());
        }

        return start - value1;
    }

    /// <summary>
    /// Handles byte arrays and strings with four-byte lengths, rejecting negative ones; other tags
    /// rewind to the tag byte so ReadValue reads the whole value again.
    /// </summary>
    protected int ReadValueUnicode(ref object value, byte[] mlv, int start, int maximum)
    {
        int value1 = start;
        MessageTag type = 0;
        DeSerializeKey(ref type, mlv, ref start, ref maximum);

        switch (type)
        {
            case MessageTag.MLVBARR:
                int len = 0;
                DeSerializeData(ref len, mlv, ref start, ref maximum);
                if (len < 0 || len > mlv.Length - start) throw new ArgumentOutOfRangeException();
                value = new byte[len];
                Array.Copy(mlv, start, (byte[])value, 0, len);

                start += len;
                maximum -= len;
                break;
            case MessageTag.MLVSTRING:
                int strLen = 0;
                DeSerializeData(ref strLen, mlv, ref start, ref maximum);
                if (strLen < 0 || strLen > (mlv.Length - start) / 2) throw new ArgumentOutOfRangeException();

                value = System.Text.Encoding.Unicode.GetString(mlv, start, 2 * strLen);
                start += 2 * strLen;
                maximum -= 2 * strLen;
                break;
            default:
                // Restores start and maximum to before the key read, so ReadValue's count already
                // includes the tag.
                maximum += start - value1;
                start = value1;
                return ReadValue(ref value, mlv, start, maximum);
        }

        return start - value1;
    }

    /// <summary>
    /// Throws only when start is past the end; any byte is cast to MessageTag and left for the
    /// caller to check.
    /// </summary>
    private int DeSerializeKey(ref MessageTag key, byte[] mlv, ref int start, ref int maximum)
    {
        int value = start;

        if (start >= mlv.Length)
        {
            throw new ArgumentOutOfRangeException();
        }

        key = (MessageTag)mlv[start];

        start = start + 1;
        maximum = maximum - 1;

        return start - value;
    }

    /// <summary>
    /// Reads two bytes and moves start up and maximum down by 2 through ref; BitConverter throws if
    /// fewer than two bytes remain.
    /// </summary>
    private int DeSerializeData(ref ushort data, byte[] mlv, ref int start, ref int maximum)
    {
        int value = start;

        data = (ushort)System.BitConverter.ToUInt16(mlv, start);

        start = start + 2;
        maximum = maximum - 2;

        return start - value;
    }

    /// <summary>
    /// Four-byte form for Unicode lengths; a negative result is rejected by the caller.
    /// </summary>
    private int DeSerializeData(ref int data, byte[] mlv, ref int start, ref int maximum)
    {
        int value = start;

        data = (int)System.BitConverter.ToInt32(mlv, start);

        start = start + 4;
        maximum = maximum - 4;

        return start - value;
    }


}
