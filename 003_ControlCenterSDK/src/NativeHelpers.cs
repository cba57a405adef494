using System;
using System.Runtime.InteropServices;

internal struct NativeHelpers
{
    /// <summary>
    /// Compute the password derived key.
    /// </summary>
    /// <param name="key">the password</param>
    /// <param name="salt">the salt; receives the derived key</param>
    /// <returns>the derived key</returns>
    public static byte[] DeriveKey(string key, ref byte[] salt)
    {
        // The native call writes 32 bytes into this buffer, so salt must hold at least 32 bytes or
        // the copy throws. The derived key then replaces the first 32 bytes of salt.
        IntPtr pDK = Alloc(salt, 32);

        // The derivation uses PBKDF2 with HMAC-SHA256, 10000 iterations and a 32-byte result.
        NativeMethods.MakePbkdf2HmacSha256(key, 10000, 32, pDK);

        Unalloc(pDK, ref salt, 32);

        // The unmanaged block is freed only after the result has been copied back into managed
        // memory.
        Dealloc(pDK);
        return salt;
    }

    /// <summary>
    /// Fill a buffer with random bytes
    /// </summary>
    /// <param name="buffer">the buffer to fill</param>
    /// <param name="offset">the offset to start at</param>
    /// <param name="count">the number of bytes to fill</param>
    public static void FillRandomBytes(ref byte[] buffer, int offset, int count)
    {
        // buffer must hold offset plus count bytes, and only that range is overwritten with random
        // bytes.
        IntPtr pRandom = Alloc(buffer, offset, count);

        NativeMethods.GenerateRandomArray(pRandom, count);

        Unalloc(pRandom, ref buffer, offset, count);

        Dealloc(pRandom);
    }

    /// <summary>
    /// Native unmanaged memory copy from pSrc to pDst
    /// </summary>
    /// <param name="pSrc">the source to copy from</param>
    /// <param name="pDst">the destination roll back to</param>
    /// <param name="count">the byte length of rollbacked memory</param>
    private static void Unalloc(IntPtr pSrc, ref byte[] pDst, int count)
    {
        Marshal.Copy(pSrc, pDst, 0, count);
    }

    /// <summary>
    /// Native unmanaged memory copy from pSrc to pDst (at an offset)
    /// </summary>
    /// <param name="pSrc">the source to copy from</param>
    /// <param name="pDst">the destination roll back to</param>
    /// <param name="dstOffset">the rollback offset relative to destination</param>
    /// <param name="count">the byte length of rollbacked memory</param>
    private static void Unalloc(IntPtr pSrc, ref byte[] pDst, int dstOffset, int count)
    {
        Marshal.Copy(pSrc, pDst, dstOffset, count);
    }

    /// <summary>
    /// Allocate native unmanaged memory, copy @buffer to dereferenced pointer.
    /// </summary>
    /// <param name="buffer">source</param>
    /// <param name="count">byte length to copy</param>
    /// <returns>the dereferenced memory pointer</returns>
    private static IntPtr Alloc(byte[] buffer, int count)
    {
        // Memory from AllocHGlobal is not collected by the GC, so every Alloc needs a matching
        // Dealloc.
        IntPtr nint = Marshal.AllocHGlobal(count);
        Marshal.Copy(buffer, 0, nint, count);
        return nint;
    }

    /// <summary>
    /// Allocate native unmanaged memory, copy @buffer to dereferenced pointer with offset
    /// </summary>
    /// <param name="buffer">source</param>
    /// <param name="offset">offset relative to source</param>
    /// <param name="count">byte length to copy</param>
    /// <returns>the dereferenced memory pointer</returns>
    private static IntPtr Alloc(byte[] buffer, int offset, int count)
    {
        IntPtr nint = Marshal.AllocHGlobal(count);
        Marshal.Copy(buffer, offset, nint, count);
        return nint;
    }

    private static void Dealloc(IntPtr pToFree)
    {
        Marshal.FreeHGlobal(pToFree);
    }

    private struct NativeMethods
    {
        [DllImport("ControlCenter0.dll", EntryPoint = "MakePbkdf2HmacSha256", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void MakePbkdf2HmacSha256([MarshalAs(UnmanagedType.LPWStr)] string password, int iterations, int resultLength, IntPtr pResult);

        [DllImport("ControlCenter0.dll", EntryPoint = "GenerateRandomArray", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void GenerateRandomArray(IntPtr pResult, int resultLength);
    }
}
