/*
 * Wraps a native AES-256-GCM library loaded from Runtime0.dll behind byte-array methods. A caller
 * creates a context handle, sets its key and IV, runs EncryptBuffers or DecryptBuffers, and then
 * passes the same handle to CloseEncryptor. Each managed slice handed to native code is first
 * copied into its own AllocHGlobal block, so the wrappers pass offset 0 in every native call.
 * Output is copied back into the managed arrays only when the native call returns true.
 */
using System.Runtime.InteropServices;

// ReSharper disable ShiftExpressionRealShiftCountIsZero

internal struct AesGcmInterop
{
    /// <summary>
    /// StdCall imports. In the calls the wrappers below make, the input buffer travels as pointer,
    /// offset and length. The output buffer travels as pointer and offset, with its produced length
    /// returned through the out int. The tag travels as pointer, offset and length.
    /// </summary>
    private struct NativeMethods
    {
        [DllImport("Runtime0.dll", EntryPoint = "CreateAes256GcmEncryptor",
            CallingConvention = CallingConvention.StdCall)]
        public static extern nint CreateAes256GcmEncryptor();

        [DllImport("Runtime0.dll", EntryPoint = "CloseAes256GcmEncryptor",
            CallingConvention = CallingConvention.StdCall)]
        public static extern void CloseAes256GcmEncryptor(nint p0);

        [DllImport("Runtime0.dll", EntryPoint = "SetAes256GcmKey",
            CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmKey(nint p0, nint p1,
            int p2, int p3);

        [DllImport("Runtime0.dll", EntryPoint = "SetAes256GcmIV",
            CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmIV(nint p0, nint p1,
            int p2, int p3);

        /// <summary>
        /// The result is read as a single byte; without this MarshalAs the marshaller would expect
        /// a four-byte BOOL.
        /// </summary>
        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmEncrypt",
            CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt(nint p0, nint p1,
            int p2, int p3, nint p4, int p5, out int p6, nint p7,
            int p8, int p9);

        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmEncrypt2",
            CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt2(nint p0, nint p1,
            int p2, int p3, nint p4, int p5, out int p6);

        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmDecrypt",
            CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt(nint p0, nint p1,
            int p2, int p3, nint p4, int p5, out int p6, nint p7,
            int p8, int p9);

        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmDecrypt2",
            CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt2(nint p0, nint p1,
            int p2, int p3, nint p4, int p5, out int p6);
    }

    /// <summary>
    /// The handle returned here is the ctx argument of every other wrapper, and it is released by
    /// passing it to CloseEncryptor.
    /// </summary>
    public static nint CreateEncryptor()
    {
        return NativeMethods.CreateAes256GcmEncryptor();
    }

    public static void CloseEncryptor(nint ctx)
    {
        NativeMethods.CloseAes256GcmEncryptor(ctx);
    }

    /// <summary>
    /// Copies key from offset for size bytes into a temporary unmanaged block and frees that block
    /// right after the call. For example, a 40-byte array with offset 8 and size 32 sends bytes 8
    /// to 39.
    /// </summary>
    public static void SetKeyBytes(nint ctx, byte[] key, int offset,
        int size)
    {
        var pKey = AllocNative(key, offset, size);
        NativeMethods.SetAes256GcmKey(ctx, pKey, 0, size);
        FreeNative(pKey);
    }

    /// <summary>
    /// Same copy, call and free sequence as SetKeyBytes, applied to the IV slice.
    /// </summary>
    public static void SetIvBytes(nint ctx, byte[] iv, int offset,
        int size)
    {
        var pIV = AllocNative(iv, offset, size);
        NativeMethods.SetAes256GcmIV(ctx, pIV, 0, size);
        FreeNative(pIV);
    }

    /// <summary>
    /// Ciphertext and tag reach the caller's arrays at cipherOff and tagOff only when the native
    /// call returns true, and size then holds the reported length; on false both arrays keep their
    /// contents. Because AllocNative reads from its source, ciphertext must already hold cipherOff
    /// + plainSize bytes and tag must hold tagOff + tagSize bytes, or Marshal.Copy throws before
    /// any native call.
    /// </summary>
    public static bool EncryptBuffers(nint ctx,
        byte[] plaintext, int plainOff, int plainSize,
        ref byte[] ciphertext, int cipherOff, out int size,
        ref byte[] tag, int tagOff, int tagSize)
    {
        var pPlain = AllocNative(plaintext, plainOff, plainSize);
        var pCipher = AllocNative(ciphertext, cipherOff, plainSize);
        var pTag = AllocNative(tag, tagOff, tagSize);
        var rt = NativeMethods.Aes256GcmEncrypt(
            ctx,
            pPlain, 0, plainSize,
            pCipher, 0, out size,
            pTag, 0, tagSize);
        if (rt)
        {
            CopyNativeToManaged(pCipher, ref ciphertext, cipherOff, size);
            CopyNativeToManaged(pTag, ref tag, tagOff, tagSize);
        }

        FreeNative(pPlain);
        FreeNative(pCipher);
        FreeNative(pTag);
        return rt;
    }

    /// <summary>
    /// The tag is only read and is never copied back. The plaintext array needs plainOff +
    /// cipherSize bytes for the prefill copy, and it receives size bytes at plainOff only when the
    /// native call returns true.
    /// </summary>
    public static bool DecryptBuffers(nint ctx,
        byte[] ciphertext, int cipherOff, int cipherSize,
        ref byte[] plaintext, int plainOff, out int size,
        byte[] tag, int tagOff, int tagSize)
    {
        var pCipher = AllocNative(ciphertext, cipherOff, cipherSize);
        var pPlain = AllocNative(plaintext, plainOff, cipherSize);
        var pTag = AllocNative(tag, tagOff, tagSize);
        var rt = NativeMethods.Aes256GcmDecrypt(
            ctx,
            pCipher, 0, cipherSize,
            pPlain, 0, out size,
            pTag, 0, tagSize);
        if (rt)
        {
            CopyNativeToManaged(pPlain, ref plaintext, plainOff, size);
        }

        FreeNative(pCipher);
        FreeNative(pPlain);
        FreeNative(pTag);
        return rt;
    }

    private static void CopyNativeToManaged(nint src, ref byte[] dst,
        int offset, int length)
    {
        Marshal.Copy(src, dst, offset, length);
    }

    /// <summary>
    /// Allocates length bytes and fills them from src starting at offset; release the pointer with
    /// FreeNative.
    /// </summary>
    private static nint AllocNative(byte[] src, int offset, int length)
    {
        var ptr = Marshal.AllocHGlobal(length);
        Marshal.Copy(src, offset, ptr, length);
        return ptr;
    }

    private static void FreeNative(nint ptr)
    {
        Marshal.FreeHGlobal(ptr);
    }
}
