/*
 * Converts values of a fixed set of types (integers, bool, string, byte arrays, DateTime,
 * TimeWithOffset, List<T> and plain structs) into a byte buffer and back. ValueWriter walks the
 * value by reflection and emits each item as a one-byte tag followed by its fixed-size bytes or by
 * a 4-byte length and payload. Pack then prefixes a flag and may compress the whole buffer with
 * zlib. Unpack strips that prefix, and ValueReader walks the expected type, skipping each tag
 * unchecked. Both sides need the same field order and declared types, since nothing in the stream
 * names a field or type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.Text;

internal sealed class Serializer
{
    /// <summary>The date a record carries when its date is absent: the reader leaves it at default(DateTime).</summary>
    public static readonly DateTime EmptyTime = default(DateTime);

    /// <summary>
    /// True for value types that are not primitives, enums or generic, so Nullable&lt;T&gt; and
    /// KeyValuePair&lt;,&gt; are excluded; DateTime and TimeWithOffset also pass, but both callers
    /// test for them before reaching this check.
    /// </summary>
    private static bool IsStructType(Type type)
    {
        return (!type.IsPrimitive && type.IsValueType && !type.IsGenericType && !type.IsEnum);
    }

    /// <summary>
    /// Matches only a constructed List&lt;T&gt; exactly, so other IList implementations fail this
    /// test and fall through to the struct check or to no branch at all.
    /// </summary>
    private static bool IsGenericList(Type type)
    {
        if (type.IsGenericType)
        {
            return (type.GetGenericTypeDefinition() == typeof(List<>));
        }
        return false;
    }

    /// <summary>
    /// Prefixes the buffer with the header Unpack expects: one flag byte from
    /// BitConverter.GetBytes(bool), then, when compressing, a 4-byte original length before the
    /// zlib output. Example: 100 bytes that compress to 40 give 1 + 4 + 40 = 45 bytes; without
    /// compression, 100 bytes become 101.
    /// </summary>
    private static void Pack(ref byte[] data, bool compress)
    {
        if (compress)
        {
            try
            {
                    byte[] compressed = ZlibCodec.Compress(data);
                    byte[] flag = BitConverter.GetBytes(true);
                    // The original size is stored so that Unpack can hand the decompressor the
                    // exact output length.
                    byte[] length = BitConverter.GetBytes(data.Length);
                    byte[] result = new byte[flag.Length + length.Length + compressed.Length];
                    Buffer.BlockCopy(flag, 0, result, 0, flag.Length);
                    Buffer.BlockCopy(length, 0, result, flag.Length, length.Length);
                    Buffer.BlockCopy(compressed, 0, result, flag.Length + length.Length, compressed.Length);
                    data = result;
            }
            catch
            {
            }
        }
        else
        {
            byte[] flag = BitConverter.GetBytes(false);
            byte[] result = new byte[flag.Length + data.Length];
            Buffer.BlockCopy(flag, 0, result, 0, flag.Length);
            Buffer.BlockCopy(data, 0, result, flag.Length, data.Length);
            data = result;
        }
    }

    /// <summary>
    /// Reverses Pack in place: the flag at index 0 selects the layout, so a 5-byte header (flag
    /// plus 4-byte original length) is stripped from compressed data and a single byte otherwise.
    /// </summary>
    private static void Unpack(ref byte[] data)
    {
        if (BitConverter.ToBoolean(data, 0))
        {
            // Read here because the header is dropped from data on the next lines.
            int originalLength = BitConverter.ToInt32(data, 1);
            byte[] compressed = new byte[data.Length - 5];
            Buffer.BlockCopy(data, 5, compressed, 0, compressed.Length);
            data = compressed;
            try
            {
                byte[] decompressed = ZlibCodec.Decompress(data, originalLength);
                data = decompressed;
            }
            catch
            {
            }
        }
        else
        {
            byte[] result = new byte[data.Length - 1];
            Buffer.BlockCopy(data, 1, result, 0, result.Length);
            data = result;
        }
    }

    /// <summary>
    /// Returns null for a null value; otherwise returns the packed bytes, whose first byte is the
    /// compression flag.
    /// </summary>
    public static byte[] Serialize(object value, bool compress)
    {
        return ValueWriter.ToBytes(value, compress);
    }

    /// <summary>
    /// Gives the same result as Serialize.
    /// </summary>
    public static byte[] ObjectToByteArray(object value, bool compress)
    {
        return Serialize(value, compress);
    }

    /// <summary>
    /// Null data is not unpacked and reads as an empty stream, so a root struct comes back with
    /// default fields, a number as zero and a string as empty.
    /// </summary>
    public static T Deserialize<T>(byte[] data)
    {
        return ValueReader.Deserialize<T>(data);
    }

    /// <summary>
    /// Alias of Deserialize&lt;T&gt;.
    /// </summary>
    public static T Parse<T>(byte[] data) => Deserialize<T>(data);

    /// <summary>
    /// Another alias of Deserialize&lt;T&gt;.
    /// </summary>
    public static T Decode<T>(byte[] data) => Deserialize<T>(data);

    /// <summary>
    /// Reads by the expected type alone: each Read overload steps past the tag byte the writer put
    /// first and then consumes the value. When offset has reached end it does nothing and leaves
    /// the default, so a struct with fewer bytes than fields comes back with its trailing fields at
    /// their defaults.
    /// </summary>
    private static class ValueReader
    {
        /// <summary>
        /// Throws unless length fits between offset and both end and the buffer's end. Example: a
        /// 20-byte buffer with end 20 and offset 5 allows lengths 0 to 15; 16 or a negative length
        /// throws.
        /// </summary>
        private static void CheckLength(byte[] data, int offset, int end, int length)
        {
            if (length < 0 || length > Math.Min(end, data.Length) - offset)
            {
                throw new ArgumentOutOfRangeException("data");
            }
        }

        /// <summary>
        /// The layout is tag, 4-byte byte count, then UTF-16 bytes. A count of zero yields
        /// string.Empty, so a null the writer stored as count 0 comes back as an empty string.
        /// </summary>
        private static void Read(byte[] data, ref int offset, int end, out string value)
        {
            value = string.Empty;
            if (offset < end)
            {
                offset++;
                int length = BitConverter.ToInt32(data, offset);
                offset += 4;
                if (length > 0)
                {
                    CheckLength(data, offset, end, length);
                    value = Encoding.Unicode.GetString(data, offset, length);
                    offset += length;
                }
            }
        }

        /// <summary>
        /// The fixed-size readers share this pattern: skip the tag, read the value with
        /// BitConverter just after it, then advance by the value's size (2, 4 or 8 bytes).
        /// </summary>
        private static void Read(byte[] data, ref int offset, int end, out short value)
        {
            value = 0;
            if (offset < end)
            {
                offset++;
                value = BitConverter.ToInt16(data, offset);
                offset += 2;
            }
        }

        private static void Read(byte[] data, ref int offset, int end, out ushort value)
        {
            value = 0;
            if (offset < end)
            {
                offset++;
                value = BitConverter.ToUInt16(data, offset);
                offset += 2;
            }
        }

        private static void Read(byte[] data, ref int offset, int end, out int value)
        {
            value = 0;
            if (offset < end)
            {
                offset++;
                value = BitConverter.ToInt32(data, offset);
                offset += 4;
            }
        }

        /// <summary>
        /// A zero count returns null rather than an empty array, so an empty array the writer
        /// stored reads back as null; a positive count is checked against the remaining bytes
        /// before copying.
        /// </summary>
        private static void Read(byte[] data, ref int offset, int end, out byte[] value)
        {
            value = null;
            if (offset < end)
            {
                offset++;
                int length = BitConverter.ToInt32(data, offset);
                offset += 4;
                if (length > 0)
                {
                    CheckLength(data, offset, end, length);
                    value = new byte[length];
                    Buffer.BlockCopy(data, offset, value, 0, length);
                }
                offset += length;
            }
        }

        private static void Read(byte[] data, ref int offset, int end, out long value)
        {
            value = 0L;
            if (offset < end)
            {
                offset++;
                value = BitConverter.ToInt64(data, offset);
                offset += 8;
            }
        }

        private static void Read(byte[] data, ref int offset, int end, out ulong value)
        {
            value = 0uL;
            if (offset < end)
            {
                offset++;
                value = BitConverter.ToUInt64(data, offset);
                offset += 8;
            }
        }

        /// <summary>
        /// BitConverter.ToBoolean treats any nonzero byte as true.
        /// </summary>
        private static void Read(byte[] data, ref int offset, int end, out bool value)
        {
            value = false;
            if (offset < end)
            {
                offset++;
                value = BitConverter.ToBoolean(data, offset);
                offset++;
            }
        }

        /// <summary>
        /// Ticks are read as long; the writer stores them as ulong, which has the same 8 bytes for
        /// any valid DateTime. Kind is not stored, so the result is Unspecified.
        /// </summary>
        private static void Read(byte[] data, ref int offset, int end, out DateTime value)
        {
            value = default(DateTime);
            if (offset < end)
            {
                offset++;
                long ticks = BitConverter.ToInt64(data, offset);
                value = new DateTime(ticks);
                offset += 8;
            }
        }

        /// <summary>
        /// Two 8-byte tick counts follow the tag, first the moment and then the offset as a
        /// TimeSpan; a default TimeWithOffset is returned when no bytes remain.
        /// </summary>
        private static void Read(byte[] data, ref int offset, int end, out TimeWithOffset value)
        {
            value = new TimeWithOffset();
            if (offset < end)
            {
                offset++;
                long ticks = BitConverter.ToInt64(data, offset);
                offset += 8;
                long offsetTicks = BitConverter.ToInt64(data, offset);
                offset += 8;
                value = new TimeWithOffset(new DateTime(ticks), new TimeSpan(offsetTicks));
            }
        }

        private static void Read(byte[] data, ref int offset, int end, out uint value)
        {
            value = 0u;
            if (offset < end)
            {
                offset++;
                value = BitConverter.ToUInt32(data, offset);
                offset += 4;
            }
        }

        /// <summary>
        /// Non-root overload, used for list elements and struct fields, which always carry a tag
        /// and, for nested structs, a length.
        /// </summary>
        private static object ReadValue(byte[] data, ref int offset, int end, Type type)
        {
            return ReadValue(data, ref offset, end, type, false);
        }

        /// <summary>
        /// Dispatches on the declared type in the same order WriteObject uses. Enums are read as a
        /// 4-byte int and returned boxed as int. A type that matches no branch returns null and
        /// consumes nothing.
        /// </summary>
        private static object ReadValue(byte[] data, ref int offset, int end, Type type, bool isRoot)
        {
            if (type == typeof(short))
            {
                short value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(ushort))
            {
                ushort value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(int) || type.IsEnum)
            {
                int value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(uint))
            {
                uint value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(string))
            {
                string value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(bool))
            {
                bool value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(DateTime))
            {
                DateTime value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(TimeWithOffset))
            {
                TimeWithOffset value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(long))
            {
                long value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(ulong))
            {
                ulong value;
                Read(data, ref offset, end, out value);
                return value;
            }
            if (type == typeof(byte[]))
            {
                byte[] value;
                Read(data, ref offset, end, out value);
                return value;
            }
            // The layout is tag, 4-byte element count, then each element in full. The count is
            // checked as if it were a byte count, so it can never exceed the bytes left after it;
            // with nothing left, an empty list is returned.
            if (Serializer.IsGenericList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                if (offset < end)
                {
                    offset++;
                    int count = BitConverter.ToInt32(data, offset);
                    offset += 4;
                    CheckLength(data, offset, end, count);
                    for (int i = 0; i < count; i++)
                    {
                        // Each element is read with the list's type argument and the outer end, so
                        // elements are bounded by the enclosing struct or buffer.
                        list.Add(ReadValue(data, ref offset, end, type.GetGenericArguments()[0]));
                    }
                }
                return list;
            }
            // A root struct has no tag or length and spans the whole buffer, so length is end
            // (offset is 0 there). A nested struct has a tag and a 4-byte byte length, and its
            // fields are read with end set to start + length.
            if (Serializer.IsStructType(type))
            {
                object obj = Activator.CreateInstance(type);
                int length = 0;
                if (isRoot)
                {
                    length = end;
                }
                else if (offset < end)
                {
                    offset++;
                    length = BitConverter.ToInt32(data, offset);
                    offset += 4;
                }
                int start = offset;
                foreach (FieldInfo fieldInfo in FieldLayoutRegistry.GetCachedFields(type))
                {
                    // Fields are read in GetCachedFields order, which must match the order the
                    // writer used; fields beyond the recorded length read as defaults.
                    fieldInfo.SetValue(obj, ReadValue(data, ref offset, start + length, fieldInfo.FieldType));
                }
                // Bytes the fields did not consume are skipped so the next sibling starts at the
                // right place. Example: start 10, length 20 and fields that consume 14 bytes leave
                // offset at 24, which then moves to 30.
                if (offset < start + length)
                {
                    offset = start + length;
                }
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Unpack runs first to remove the compression header; the root flag tells ReadValue that a
        /// struct at the top has no length prefix.
        /// </summary>
        public static T Deserialize<T>(byte[] data)
        {
            if (data != null)
            {
                Serializer.Unpack(ref data);
            }
            int offset = 0;
            return (T)ReadValue(data, ref offset, (data == null) ? 0 : data.Length, typeof(T), true);
        }
    }

    /// <summary>
    /// Builds each value as its own byte array and then concatenates them, so every composite knows
    /// its byte size before it writes its header.
    /// </summary>
    private static class ValueWriter
    {
        /// <summary>
        /// Writes tag 2, a 4-byte UTF-16 byte count, then the bytes; null is written as count 0
        /// with no payload, the same as an empty string. Example: "ab" gives 1 + 4 + 4 = 9 bytes.
        /// </summary>
        private static byte[] WriteValue(string value)
        {
            if (value != null)
            {
                byte[] bytes = Encoding.Unicode.GetBytes(value);
                byte[] length = BitConverter.GetBytes(bytes.Length);
                byte[] result = new byte[bytes.Length + length.Length + 1];
                result[0] = 2;
                Buffer.BlockCopy(length, 0, result, 1, length.Length);
                Buffer.BlockCopy(bytes, 0, result, 1 + length.Length, bytes.Length);
                return result;
            }
            byte[] emptyLength = BitConverter.GetBytes(0);
            byte[] emptyResult = new byte[emptyLength.Length + 1];
            emptyResult[0] = 2;
            Buffer.BlockCopy(emptyLength, 0, emptyResult, 1, emptyLength.Length);
            return emptyResult;
        }

        /// <summary>
        /// The fixed-size writers share one layout: a tag byte distinct for each type, followed by
        /// BitConverter's bytes, for example 1 + 2 = 3 bytes for a short.
        /// </summary>
        private static byte[] WriteValue(short value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 10;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        private static byte[] WriteValue(ushort value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 11;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        private static byte[] WriteValue(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 1;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        /// <summary>
        /// Null and empty arrays both write a zero count and no payload, and the reader turns both
        /// into null.
        /// </summary>
        private static byte[] WriteValue(byte[] value)
        {
            int length = (value != null) ? value.Length : 0;
            byte[] bytes = BitConverter.GetBytes(length);
            byte[] result = new byte[1 + bytes.Length + length];
            result[0] = 3;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            if (value != null)
            {
                Buffer.BlockCopy(value, 0, result, 1 + bytes.Length, value.Length);
            }
            return result;
        }

        private static byte[] WriteValue(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 4;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        private static byte[] WriteValue(ulong value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 9;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        private static byte[] WriteValue(bool value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 5;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        /// <summary>
        /// Ticks are cast to ulong, so the 8 bytes match what the reader reads back as long;
        /// DateTime.Kind is not written.
        /// </summary>
        private static byte[] WriteValue(DateTime value)
        {
            byte[] bytes = BitConverter.GetBytes((ulong)value.Ticks);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 8;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        /// <summary>
        /// Writes the moment's ticks and then the offset's ticks, 17 bytes in all, in the order the
        /// reader expects.
        /// </summary>
        private static byte[] WriteValue(TimeWithOffset value)
        {
            byte[] bytes = BitConverter.GetBytes((ulong)value.Moment.Ticks);
            byte[] offsetBytes = BitConverter.GetBytes((ulong)value.Offset.Ticks);
            byte[] result = new byte[1 + bytes.Length + offsetBytes.Length];
            result[0] = 12;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            Buffer.BlockCopy(offsetBytes, 0, result, 1 + bytes.Length, offsetBytes.Length);
            return result;
        }

        private static byte[] WriteValue(uint value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = new byte[1 + bytes.Length];
            result[0] = 7;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        private static byte[] WriteObject(object value, Type type)
        {
            return WriteObject(value, type, false);
        }

        /// <summary>
        /// isRoot changes only the struct branch, where the top-level struct is written without a
        /// tag or length.
        /// </summary>
        private static byte[] WriteObject(object value, Type type, bool isRoot)
        {
            // A null List<T> is replaced by an empty one, so it writes a count of 0. A null string
            // or byte[] falls through to writers that emit a zero length. Any other null writes no
            // bytes at all.
            if (value == null && type != typeof(string) && type != typeof(byte[]))
            {
                if (Serializer.IsGenericList(type))
                {
                    value = Activator.CreateInstance(type);
                }
                else
                {
                    return new byte[0];
                }
            }
            if (type == typeof(short))
            {
                return WriteValue((short)value);
            }
            if (type == typeof(ushort))
            {
                return WriteValue((ushort)value);
            }
            // Enums are cast to int, which matches the reader's int branch.
            if (type == typeof(int) || type.IsEnum)
            {
                return WriteValue((int)value);
            }
            if (type == typeof(uint))
            {
                return WriteValue((uint)value);
            }
            if (type == typeof(string))
            {
                return WriteValue((string)value);
            }
            if (type == typeof(bool))
            {
                return WriteValue((bool)value);
            }
            if (type == typeof(DateTime))
            {
                return WriteValue((DateTime)value);
            }
            if (type == typeof(TimeWithOffset))
            {
                return WriteValue((TimeWithOffset)value);
            }
            if (type == typeof(long))
            {
                return WriteValue((long)value);
            }
            if (type == typeof(ulong))
            {
                return WriteValue((ulong)value);
            }
            if (type == typeof(byte[]))
            {
                return WriteValue((byte[])value);
            }
            // The output is tag 13, the 4-byte element count, then each element's bytes back to
            // back. Example: a List<int> with two items gives 1 + 4 + 2 × 5 = 15 bytes.
            if (Serializer.IsGenericList(type))
            {
                IList list = (IList)value;
                List<byte[]> parts = new List<byte[]>();
                foreach (object current in list)
                {
                    // The element type comes from the list's type argument, so each element is
                    // written by that declared type, not by its own runtime type.
                    parts.Add(WriteObject(current, list.GetType().GetGenericArguments()[0]));
                }
                byte[] countBytes = BitConverter.GetBytes(list.Count);
                int total = 1 + countBytes.Length;
                foreach (byte[] part in parts)
                {
                    int sum = total + part.Length;
                    total = sum;
                }
                byte[] result = new byte[total];
                result[0] = 13;
                Buffer.BlockCopy(countBytes, 0, result, 1, countBytes.Length);
                int position = 1 + countBytes.Length;
                foreach (byte[] source in parts)
                {
                    Buffer.BlockCopy(source, 0, result, position, source.Length);
                    position += source.Length;
                }
                return result;
            }
            if (Serializer.IsStructType(type))
            {
                // The top-level struct is just its fields' bytes concatenated; the reader finds
                // its extent from the buffer length.
                if (isRoot)
                {
                    List<byte[]> rootParts = new List<byte[]>();
                    foreach (FieldInfo fieldInfo in FieldLayoutRegistry.GetCachedFields(value.GetType()))
                    {
                        rootParts.Add(WriteObject(fieldInfo.GetValue(value), fieldInfo.FieldType));
                    }
                    int rootTotal = 0;
                    foreach (byte[] item in rootParts)
                    {
                        rootTotal += item.Length;
                    }
                    byte[] rootResult = new byte[rootTotal];
                    int rootPosition = 0;
                    foreach (byte[] item2 in rootParts)
                    {
                        Buffer.BlockCopy(item2, 0, rootResult, rootPosition, item2.Length);
                        rootPosition += item2.Length;
                    }
                    return rootResult;
                }
                // A nested struct gets tag 14 and the byte length of its fields, which lets the
                // reader bound those fields and skip unread bytes. Example: an int field and a
                // short field give 5 + 3 = 8, so the struct takes 1 + 4 + 8 = 13 bytes.
                List<byte[]> fieldParts = new List<byte[]>();
                foreach (FieldInfo fieldInfo2 in FieldLayoutRegistry.GetCachedFields(value.GetType()))
                {
                    fieldParts.Add(WriteObject(fieldInfo2.GetValue(value), fieldInfo2.FieldType));
                }
                int fieldsLength = 0;
                foreach (byte[] item3 in fieldParts)
                {
                    fieldsLength += item3.Length;
                }
                byte[] lengthBytes = BitConverter.GetBytes(fieldsLength);
                byte[] structResult = new byte[1 + lengthBytes.Length + fieldsLength];
                structResult[0] = 14;
                Buffer.BlockCopy(lengthBytes, 0, structResult, 1, lengthBytes.Length);
                int structPosition = 1 + lengthBytes.Length;
                foreach (byte[] item4 in fieldParts)
                {
                    Buffer.BlockCopy(item4, 0, structResult, structPosition, item4.Length);
                    structPosition += item4.Length;
                }
                return structResult;
            }
            // Types that no branch handles write nothing, which matches the reader returning null
            // for them without consuming bytes.
            return new byte[0];
        }

        /// <summary>
        /// Writes the value as the root by its runtime type, then adds the compression header; a
        /// null value returns null rather than a header-only buffer.
        /// </summary>
        public static byte[] ToBytes(object value, bool compress)
        {
            if (value == null)
            {
                return null;
            }
            byte[] data = WriteObject(value, value.GetType(), true);
            Serializer.Pack(ref data, compress);
            return data;
        }
    }
}
