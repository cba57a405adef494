/// <summary>
/// Thin wrapper over NativeHelpers: DecodeToBytes returns a new 32-byte buffer filled by DeriveKey
/// from text, and ResizeBuffer forwards to FillRandomBytes.
/// </summary>
internal sealed class ByteArrayHelpers
{
    public static byte[] DecodeToBytes(string text)
    {
        byte[] buffer = new byte[32];
        NativeHelpers.DeriveKey(text, ref buffer);
        return buffer;
    }

    public static void ResizeBuffer(ref byte[] buffer, int offset, int count)
    {
        NativeHelpers.FillRandomBytes(ref buffer, offset, count);
    }
}
