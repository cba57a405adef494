/*
 * Converts a PayloadRecord to and from a fixed 40-byte layout: index as 4 bytes at offset 0, kind
 * as 4 bytes at 4, and two 16-byte addresses at 8 and 24. The static Deserialize and Serialize
 * pair and the record's own constructor and WriteTo read and write this same layout. Integers go
 * through BitConverter, so byte order is that of the running machine; on a little-endian machine,
 * index 1 and kind 2 become 01 00 00 00 02 00 00 00. timestamp is not part of the layout and stays
 * at its default after reading.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

internal static partial class RecordSerializer
{

    public static PayloadRecord Deserialize(byte[] bytes)
    {
        return Deserialize(bytes, 0);
    }

    /// <summary>
    /// bytes must hold at least startIndex + 40 bytes, or Buffer.BlockCopy throws.
    /// </summary>
    public static PayloadRecord Deserialize(byte[] bytes, int startIndex)
    {
        PayloadRecord info = new PayloadRecord() { primaryAddress = new byte[16], secondaryAddress = new byte[16] };

        int index = startIndex;
        byte[] intBuf = new byte[4];

        Buffer.BlockCopy(bytes, index, intBuf, 0, 4);
        info.index = BitConverter.ToInt32(intBuf, 0);
        index += 4;
        Buffer.BlockCopy(bytes, index, intBuf, 0, 4);
        // The cast accepts any int, including values with no named AddressKind member.
        info.kind = (AddressKind)BitConverter.ToInt32(intBuf, 0);
        index += 4;
        Buffer.BlockCopy(bytes, index, info.primaryAddress, 0, 16);
        index += 16;
        Buffer.BlockCopy(bytes, index, info.secondaryAddress, 0, 16);

        return info;
    }

    public static byte[] Serialize(PayloadRecord info)
    {
        // A null address leaves its 16 bytes zero in the fresh array; a non-null one must have at
        // least 16 bytes, and any bytes past 16 are ignored.
        byte[] ret = new byte[40];
        byte[] tmpByte = BitConverter.GetBytes(info.index);
        byte[] tmpSupport = BitConverter.GetBytes((int)info.kind);
        Buffer.BlockCopy(tmpByte, 0, ret, 0, 4);
        Buffer.BlockCopy(tmpSupport, 0, ret, 4, 4);
        if (info.primaryAddress != null)
            Buffer.BlockCopy(info.primaryAddress, 0, ret, 8, 16);
        if (info.secondaryAddress != null)
            Buffer.BlockCopy(info.secondaryAddress, 0, ret, 24, 16);

        return ret;
    }

    internal sealed class PayloadRecord
    {
        public int index;
        public AddressKind kind;
        /// <summary>
        /// The MarshalAs sizes matter only for interop marshalling; the manual copies here rely on
        /// the arrays being 16 bytes long.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] primaryAddress = new byte[16];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] secondaryAddress = new byte[16];
        public DateTime timestamp;

        internal PayloadRecord()
        {
        }

        internal PayloadRecord(byte[] bytes, int startIndex)
        {
            int offset = startIndex;
            byte[] intBuf = new byte[4];

            Buffer.BlockCopy(bytes, offset, intBuf, 0, 4);
            index = BitConverter.ToInt32(intBuf, 0);
            offset += 4;
            Buffer.BlockCopy(bytes, offset, intBuf, 0, 4);
            kind = (AddressKind)BitConverter.ToInt32(intBuf, 0);
            offset += 4;
            Buffer.BlockCopy(bytes, offset, primaryAddress, 0, 16);
            offset += 16;
            Buffer.BlockCopy(bytes, offset, secondaryAddress, 0, 16);
        }

        /// <summary>
        /// The caller supplies the buffer, which needs 40 bytes available from startIndex.
        /// </summary>
        internal void WriteTo(byte[] buffer, int startIndex)
        {
            int offset = startIndex;
            byte[] tmpByte = BitConverter.GetBytes(index);
            byte[] tmpKind = BitConverter.GetBytes((int)kind);

            Buffer.BlockCopy(tmpByte, 0, buffer, offset, 4);
            offset += 4;
            Buffer.BlockCopy(tmpKind, 0, buffer, offset, 4);
            offset += 4;
            // A null primary leaves its 16 bytes as they are, so the secondary lands at +24 as in
            // Serialize.
            if (primaryAddress != null)
            {
                Buffer.BlockCopy(primaryAddress, 0, buffer, offset, 16);
            }
            offset += 16;
            if (secondaryAddress != null)
                Buffer.BlockCopy(secondaryAddress, 0, buffer, offset, 16);
        }
    }
}
