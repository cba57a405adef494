/*
 * Converts a fixed-layout packet header to and from a byte array. Fields are written and read in
 * declaration order: Version, Flags, SourceId, TargetId, Signature, Length, Checksum and Tag.
 * Serialization grows the target array as needed and hands it back through ref. Deserialization
 * fills this instance's fields in place. Static helpers read a single ushort at a fixed offset
 * without building a header object.
 */
using System.Linq;

internal class PacketHeader
{
    public ushort Version;
    public ushort Flags;
    public System.Guid SourceId;
    public System.Guid TargetId;
    /// <summary>
    /// Deserialization copies into this existing array, so its length (4 from the constructor) sets
    /// how many signature bytes are read.
    /// </summary>
    public byte[] Signature;
    public ushort Length;
    public ushort Checksum;
    public ushort Tag;
    public PacketHeader()
    {
        Signature = new byte[4];
    }
    /// <summary>
    /// Matches the layout: 2 + 2 + 16 + 16 + 4 + 2 + 2 + 2 = 46 bytes.
    /// </summary>
    public virtual int GetHeaderLength() { return 46; }
    public virtual int GetBufferSize() { return 512; }
    public int Serialize(ref byte[] target, ushort offset)
    {
        // A null target becomes an empty array, and the WriteField helpers then grow it to fit
        // every field.
        if (target == null) target = new byte[0];
        return SerializeRange(ref target, offset, target.Length);
    }
    public virtual int SerializeRange(ref byte[] target, int offset, int maxSize)
    {
        try
        {
            // The result is the number of bytes written, 46 for the default layout, or 0 if any
            // step threw.
            int begin = offset;
            offset += WriteField(Version, ref target, offset, maxSize);
            offset += WriteField(Flags, ref target, offset, maxSize);
            offset += WriteField(SourceId, ref target, offset, maxSize);
            offset += WriteField(TargetId, ref target, offset, maxSize);
            offset += WriteField(Signature, ref target, offset, maxSize);
            offset += WriteField(Length, ref target, offset, maxSize);
            offset += WriteField(Checksum, ref target, offset, maxSize);
            offset += WriteField(Tag, ref target, offset, maxSize);
            return offset - begin;
        }
        catch
        {
            return 0;
        }
    }
    static int WriteField(ushort field, ref byte[] target, int offset, int maxSize)
    {
        int begin = offset;
        byte[] res = System.BitConverter.GetBytes(field);
        int resSize = res.Length;
        // The array is resized only when the field does not fit after offset. Because target is
        // passed by ref, the caller receives the enlarged array. BitConverter writes the ushort in
        // the machine's byte order.
        if (target.Length < offset ||
        target.Length - offset < resSize) System.Array.Resize(ref target, offset + resSize);
        System.Buffer.BlockCopy(res, 0, target, offset, res.Length);
        offset += res.Length;
        return offset - begin;
    }
    static int WriteField(byte[] field, ref byte[] target, int offset, int maxSize)
    {
        int begin = offset;
        // A null signature throws here, and SerializeRange turns that into a return of 0.
        if (field == null) throw new System.ArgumentNullException();
        int resSize = field.Length;
        if (target.Length < offset ||
        target.Length - offset < resSize) System.Array.Resize(ref target, offset + resSize);
        System.Buffer.BlockCopy(field, 0, target, offset, field.Length);
        offset += field.Length;
        return offset - begin;
    }
    static int WriteField(System.Guid field, ref byte[] target, int offset, int maxSize)
    {
        int begin = offset;
        byte[] res = field.ToByteArray();
        int resSize = res.Length;
        if (target.Length < offset ||
        target.Length - offset < resSize) System.Array.Resize(ref target, offset + resSize);
        System.Buffer.BlockCopy(res, 0, target, offset, res.Length);
        offset += res.Length;
        return offset - begin;
    }

    public int Deserialize(byte[] target, ushort offset)
    {
        // Returns 0 for null input without touching any field.
        if (target == null) return 0;
        return DeserializeRange(target, offset, target.Length);
    }
    public virtual int DeserializeRange(byte[] target, int offset, int maxSize)
    {
        try
        {
            int begin = offset;
            ReadField(ref this.Version, target, ref offset, ref maxSize);
            ReadField(ref this.Flags, target, ref offset, ref maxSize);
            ReadField(ref this.SourceId, target, ref offset, ref maxSize);
            ReadField(ref this.TargetId, target, ref offset, ref maxSize);
            // Fields are assigned as they are read, so if a later read throws and 0 is returned,
            // the fields already read keep their new values.
            ReadField(ref this.Signature, target, ref offset, ref maxSize);
            ReadField(ref this.Length, target, ref offset, ref maxSize);
            ReadField(ref this.Checksum, target, ref offset, ref maxSize);
            ReadField(ref this.Tag, target, ref offset, ref maxSize);
            return offset - begin;
        }
        catch
        {
            return 0;
        }
    }
    static int ReadField(ref ushort field, byte[] array, ref int offset, ref int count)
    {
        int begin = offset;
        field = System.BitConverter.ToUInt16(array, offset);
        offset += 2;
        count -= 2;
        return offset - begin;
    }

    static int ReadField(ref System.Guid field, byte[] array, ref int offset, ref int count)
    {
        int begin = offset;
        // Skip/Take yields fewer than 16 bytes near the end of the array, and the Guid constructor
        // throws on that length, which ends deserialization with 0.
        byte[] bytes = array.Skip(offset).Take(16).ToArray();
        field = new System.Guid(bytes);
        offset += 16;
        count -= 16;
        return offset - begin;
    }
    static int ReadField(ref byte[] field, byte[] array, ref int offset, ref int count)
    {
        int begin = offset;
        System.Buffer.BlockCopy(array, offset, field, 0, field.Length);
        offset += field.Length;
        count -= field.Length;
        return offset - begin;
    }

    /// <summary>
    /// Reads the first two bytes, the Version position in the layout.
    /// </summary>
    public static ushort ReadHeaderStart(byte[] data, int size)
    {
        ushort field = 0;
        int offset = 0;
        size -= offset;
        ReadField(ref field, data, ref offset, ref size);
        return field;
    }
    /// <summary>
    /// Reads bytes 2 and 3, the Flags position after the 2-byte Version.
    /// </summary>
    public static ushort ReadAtOffset2(byte[] data, int size)
    {
        ushort field = 0;
        int offset = 2;
        size -= offset;
        ReadField(ref field, data, ref offset, ref size);
        return field;
    }
    /// <summary>
    /// Offset 40 follows Version, Flags, both 16-byte ids and the 4-byte Signature (2 + 2 + 16 + 16
    /// + 4), which is the Length position.
    /// </summary>
    public static ushort ReadAtOffset40(byte[] data, int size)
    {
        ushort field = 0;
        int offset = 40;
        size -= offset;
        ReadField(ref field, data, ref offset, ref size);
        return field;
    }
}
