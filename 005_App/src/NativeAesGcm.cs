/*
 * Wraps a native AES-256-GCM library called through P/Invoke. Each managed byte range is copied
 * into a newly allocated unmanaged buffer, which is passed to the native call with offset 0, and
 * results are copied back into the caller's arrays. The handle from CreateEncryptor is opaque and
 * is what the key, IV, encrypt, decrypt and close calls all take. Results are copied back only
 * when the native call returns true.
 */
using System;
using System.Runtime.InteropServices;

internal struct NativeAesGcm
{
    public static IntPtr CreateEncryptor()
    {
        return NativeMethods.CreateAes256GcmEncryptor();
    }

    public static void CloseEncryptor(IntPtr handle)
    {
        NativeMethods.CloseAes256GcmEncryptor(handle);
    }

    /// <summary>
    /// The key is copied into its own unmanaged buffer, so the native side gets offset 0 instead of
    /// the caller's offset. The buffer is freed right after the call.
    /// </summary>
    public static void SetKey(IntPtr handle, byte[] key, int offset, int length)
    {
        IntPtr keyPtr = AllocAndCopy(key, offset, length);
        NativeMethods.SetAes256GcmKey(handle, keyPtr, 0, length);
        Free(keyPtr);
    }

    /// <summary>
    /// The IV is staged the same way as the key in SetKey.
    /// </summary>
    public static void SetIV(IntPtr handle, byte[] iv, int offset, int length)
    {
        IntPtr ivPtr = AllocAndCopy(iv, offset, length);
        NativeMethods.SetAes256GcmIV(handle, ivPtr, 0, length);
        Free(ivPtr);
    }

    /// <summary>
    /// The output buffer is first filled from the caller's array and sized to inputLength, so the
    /// native code writes into a region that large. On success, outputLength ciphertext bytes and
    /// tagLength tag bytes are copied back at the caller's offsets. On failure, neither array is
    /// changed.
    /// </summary>
    public static bool Encrypt(IntPtr handle, byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, ref byte[] tag, int tagOffset, int tagLength)
    {
        IntPtr inputPtr = AllocAndCopy(input, inputOffset, inputLength);
        IntPtr outputPtr = AllocAndCopy(output, outputOffset, inputLength);
        IntPtr tagPtr = AllocAndCopy(tag, tagOffset, tagLength);

        bool ok = NativeMethods.Aes256GcmEncrypt(handle, inputPtr, 0, inputLength, outputPtr, 0, out outputLength, tagPtr, 0, tagLength);
        if (ok)
        {
            CopyFromUnmanaged(outputPtr, ref output, outputOffset, outputLength);
            CopyFromUnmanaged(tagPtr, ref tag, tagOffset, tagLength);
        }
        Free(inputPtr);
        Free(outputPtr);
        Free(tagPtr);
        return ok;
    }

    /// <summary>
    /// The tag is input only here: it is staged for the native check but never copied back.
    /// Plaintext is written to output only when the native call returns true.
    /// </summary>
    public static bool Decrypt(IntPtr handle, byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, byte[] tag, int tagOffset, int tagLength)
    {
        IntPtr inputPtr = AllocAndCopy(input, inputOffset, inputLength);
        IntPtr outputPtr = AllocAndCopy(output, outputOffset, inputLength);
        IntPtr tagPtr = AllocAndCopy(tag, tagOffset, tagLength);

        bool ok = NativeMethods.Aes256GcmDecrypt(handle, inputPtr, 0, inputLength, outputPtr, 0, out outputLength, tagPtr, 0, tagLength);
        if (ok)
        {
            CopyFromUnmanaged(outputPtr, ref output, outputOffset, outputLength);
        }
        Free(inputPtr);
        Free(outputPtr);
        Free(tagPtr);
        return ok;
    }

    /// <summary>
    /// Writes into the existing array in place. The ref array is never replaced.
    /// </summary>
    private static void CopyFromUnmanaged(IntPtr source, ref byte[] destination, int offset, int length)
    {
        Marshal.Copy(source, destination, offset, length);
    }

    /// <summary>
    /// Allocates exactly length bytes and fills them from source starting at offset. The returned
    /// buffer must later be released through Free.
    /// </summary>
    private static IntPtr AllocAndCopy(byte[] source, int offset, int length)
    {
        IntPtr buffer = Marshal.AllocHGlobal(length);
        Marshal.Copy(source, offset, buffer, length);
        return buffer;
    }

    private static void Free(IntPtr buffer)
    {
        Marshal.FreeHGlobal(buffer);
    }

    /// <summary>
    /// Entry points in ControlCenter0.dll use stdcall, and their boolean results are marshalled as
    /// one-byte values. The Encrypt2 and Decrypt2 variants take no tag arguments.
    /// </summary>
    private struct NativeMethods
    {
        [DllImport("ControlCenter0.dll", EntryPoint = "CreateAes256GcmEncryptor", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateAes256GcmEncryptor();

        [DllImport("ControlCenter0.dll", EntryPoint = "CloseAes256GcmEncryptor", CallingConvention = CallingConvention.StdCall)]
        public static extern void CloseAes256GcmEncryptor(IntPtr p0);

        [DllImport("ControlCenter0.dll", EntryPoint = "SetAes256GcmKey", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmKey(IntPtr p0, IntPtr p1, int p2, int p3);

        [DllImport("ControlCenter0.dll", EntryPoint = "SetAes256GcmIV", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmIV(IntPtr p0, IntPtr p1, int p2, int p3);

        [DllImport("ControlCenter0.dll", EntryPoint = "Aes256GcmEncrypt", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt(IntPtr p0, IntPtr p1, int p2, int p3, IntPtr p4, int p5, out int p6, IntPtr p7, int p8, int p9);

        [DllImport("ControlCenter0.dll", EntryPoint = "Aes256GcmEncrypt2", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt2(IntPtr p0, IntPtr p1, int p2, int p3, IntPtr p4, int p5, out int p6);

        [DllImport("ControlCenter0.dll", EntryPoint = "Aes256GcmDecrypt", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt(IntPtr p0, IntPtr p1, int p2, int p3, IntPtr p4, int p5, out int p6, IntPtr p7, int p8, int p9);

        [DllImport("ControlCenter0.dll", EntryPoint = "Aes256GcmDecrypt2", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt2(IntPtr p0, IntPtr p1, int p2, int p3, IntPtr p4, int p5, out int p6);
    }
}
