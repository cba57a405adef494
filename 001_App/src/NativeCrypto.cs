/*
 * Wraps two native library calls, a PBKDF2-HMAC-SHA256 key derivation and a random fill. Both
 * follow the same order: copy the managed bytes into unmanaged memory, let the native function
 * write there, copy the result back into the same array, then free the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

struct NativeCrypto
{
    /// <summary>
    /// Derives a 32-byte key from the password with 10,000 iterations into the first 32 bytes of
    /// toExtend, which must hold at least 32 bytes. The array's current contents are copied to the
    /// native buffer first, and the same array is returned.
    /// </summary>
    static public byte[] DeriveKey(string password, ref byte[] toExtend) {
        nint pnouncedArray = MakeIntPtr(toExtend, 32);
        NativeMethods.MakePbkdf2HmacSha256(password, 10000, 32, pnouncedArray);
        Marshal.Copy(pnouncedArray, toExtend, 0, 32);
        Marshal.FreeHGlobal(pnouncedArray);
        return toExtend;
    }

    /// <summary>
    /// Overwrites outarray from startIndex for length bytes with native random data; that range
    /// must lie inside the array or Marshal.Copy throws.
    /// </summary>
    static public void FillRandom(ref byte[] outarray, int startIndex, int length) {
        nint pOutArray = MakeIntPtr(outarray, startIndex, length);
        NativeMethods.GenerateRandomArray(pOutArray, length);
        Marshal.Copy(pOutArray, outarray, startIndex, length);
        Marshal.FreeHGlobal(pOutArray);
    }

    private static nint MakeIntPtr(byte[] array, int length) {
        nint result = Marshal.AllocHGlobal(length);
        Marshal.Copy(array, 0, result, length);
        return result;
    }
    
    private static nint MakeIntPtr(byte[] array, int startIndex, int length) {
        nint result = Marshal.AllocHGlobal(length);
        Marshal.Copy(array, startIndex, result, length);
        return result;
    }

    private struct NativeMethods
    {
        [DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void MakePbkdf2HmacSha256([MarshalAs(UnmanagedType.LPWStr)] string password, int iterationCount, int keyLength, IntPtr destination);

        [DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GenerateRandomArray(IntPtr destination, int length);
    }
}
