using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps a native AES-256-CBC handle; every call copies data into unmanaged memory and frees it
/// after the native call returns.
/// </summary>
internal struct NativeAesCipher
{
    public static IntPtr CreateEncryptor()
    {
        return NativeMethods.CreateAes256CbcEncryptor();
    }
    /// <summary>
    /// The handle must not be used after this call.
    /// </summary>
    public static void DisposeEncryptor(IntPtr self)
    {
        NativeMethods.CloseAes256CbcEncryptor(self);
    }
    public static void SetKey(IntPtr self, byte[] array, int offset, int count)
    {
        // The key is passed as an unmanaged copy starting at offset 0, so the native side never
        // sees the managed array.
        IntPtr buf = copyto_unmanaged(array, offset, count);
        NativeMethods.SetAes256CbcKey(self, buf, 0, count);
        free_unmanaged(buf);
    }
    public static void SetIV(IntPtr self, byte[] array, int offset, int count)
    {
        IntPtr buf = copyto_unmanaged(array, offset, count);
        NativeMethods.SetAes256CbcIV(self, buf, 0, count);
        free_unmanaged(buf);
    }
    public static bool EncryptBlock(IntPtr self, byte[] orgin, int orgin_offset, int orgin_count, ref byte[] dest, int dest_offset, out int dest_count)
    {
        IntPtr orgin_ptr = copyto_unmanaged(orgin, orgin_offset, orgin_count);
        // Output size is the input rounded up to the next block of 16, always adding one block;
        // e.g. 16 bytes gives 32, 20 gives 32.
        int max_dest_count = orgin_count + (16 - (orgin_count % 16));
        IntPtr dest_ptr = alloc_unmanaged(max_dest_count);
        bool ret = NativeMethods.Aes256CbcEncrypt(self, orgin_ptr, 0, orgin_count, dest_ptr, 0, out dest_count);
        if (ret)
        {
            // Output length must equal the computed padded size before it is copied back.
            if (max_dest_count != dest_count)
            {
                // The message placeholders are never filled in.
                throw new Exception("change: [{0}] => [{1}]");
            }
            // The caller's dest must have room for dest_count bytes starting at dest_offset.
            copyto_manage(dest_ptr, ref dest, dest_offset, dest_count);
        }
        // Buffers are freed after the copy; if the exception above is thrown they are not freed.
        free_unmanaged(orgin_ptr);
        free_unmanaged(dest_ptr);
        return ret;
    }
    public static bool DecryptBlock(IntPtr self, byte[] orgin, int orgin_offset, int orgin_count, ref byte[] dest, int dest_offset, out int dest_count)
    {
        IntPtr orgin_ptr = copyto_unmanaged(orgin, orgin_offset, orgin_count);
        // Decrypted output can be no longer than the input, so the input length sizes the buffer.
        IntPtr dest_ptr = alloc_unmanaged(orgin_count);
        bool ret = NativeMethods.Aes256CbcDecrypt(self, orgin_ptr, 0, orgin_count, dest_ptr, 0, out dest_count);
        if (ret)
        {
            // A longer result would have overrun the unmanaged buffer, so it is rejected before
            // copying.
            if (dest_count > orgin_count)
            {
                throw new Exception("wrong count: source = {0}, dest = {1}");
            }
            copyto_manage(dest_ptr, ref dest, dest_offset, dest_count);
        }
        free_unmanaged(orgin_ptr);
        free_unmanaged(dest_ptr);
        return ret;
    }

    private struct NativeMethods
    {
        [DllImport("ControlCenter0.dll", EntryPoint = "CreateAes256CbcEncryptor", CallingConvention = CallingConvention.StdCall)] public static extern IntPtr CreateAes256CbcEncryptor();
        [DllImport("ControlCenter0.dll", EntryPoint = "CloseAes256CbcEncryptor", CallingConvention = CallingConvention.StdCall)] public static extern void CloseAes256CbcEncryptor(IntPtr self);
        [DllImport("ControlCenter0.dll", EntryPoint = "SetAes256CbcKey", CallingConvention = CallingConvention.StdCall)] public static extern void SetAes256CbcKey(IntPtr self, IntPtr src, int srcOffset, int srcCount);
        [DllImport("ControlCenter0.dll", EntryPoint = "SetAes256CbcIV", CallingConvention = CallingConvention.StdCall)] public static extern void SetAes256CbcIV(IntPtr self, IntPtr src, int srcOffset, int srcCount);
        /// <summary>
        /// The native functions return a one-byte bool, so the marshalling is set to I1.
        /// </summary>
        [DllImport("ControlCenter0.dll", EntryPoint = "Aes256CbcEncrypt", CallingConvention = CallingConvention.StdCall)] [return: MarshalAs(UnmanagedType.I1)] public static extern bool Aes256CbcEncrypt(IntPtr self, IntPtr src, int srcOffset, int srcCount, IntPtr dest, int destOffset, out int destCount);
        [DllImport("ControlCenter0.dll", EntryPoint = "Aes256CbcDecrypt", CallingConvention = CallingConvention.StdCall)] [return: MarshalAs(UnmanagedType.I1)] public static extern bool Aes256CbcDecrypt(IntPtr self, IntPtr src, int srcOffset, int srcCount, IntPtr dest, int destOffset, out int destCount);
    }

    private static IntPtr alloc_unmanaged(int count)
    {
        IntPtr buf = Marshal.AllocHGlobal(count);
        return buf;
    }

    private static void copyto_manage(IntPtr unm, ref byte[] manage, int manageOffset, int count)
    {
        Marshal.Copy(unm, manage, manageOffset, count);
    }

    private static IntPtr copyto_unmanaged(byte[] manage, int manageOffset, int count)
    {
        IntPtr buf = Marshal.AllocHGlobal(count);
        Marshal.Copy(manage, manageOffset, buf, count);
        return buf;
    }

    private static void free_unmanaged(IntPtr buf)
    {
        Marshal.FreeHGlobal(buf);
    }
}
