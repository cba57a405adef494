/*
 * Wraps two native entry points by staging byte arrays in unmanaged memory: each call allocates an
 * HGlobal block, copies managed bytes in, lets the native function write to it, copies the result
 * back into the same array and frees the block.
 */
using System;
using System.Runtime.InteropServices;

internal struct NativeKeyDerivation
{
	private struct NativeMethods
	{
		[DllImport("ControlCenter0.dll", EntryPoint = "MakePbkdf2HmacSha256", CallingConvention = CallingConvention.StdCall)]
		public static extern void MakePbkdf2HmacSha256([MarshalAs(UnmanagedType.LPWStr)] string password, int iterations, int length, IntPtr output);
		[DllImport("ControlCenter0.dll", EntryPoint = "GenerateRandomArray", CallingConvention = CallingConvention.StdCall)]
		public static extern void GenerateRandomArray(IntPtr buffer, int length);
	}

	public static byte[] DeriveKey(string password, ref byte[] key)
	{
		// key must hold at least 32 bytes; its first 32 are copied into the block before the call
		// and overwritten by the block afterwards, so the returned array is the one passed in.
		IntPtr output = CopyToNative(key, 32);
		NativeMethods.MakePbkdf2HmacSha256(password, 10000, 32, output);
		CopyFromNative(output, ref key, 32);
		FreeNative(output);
		return key;
	}

	public static void FillRandomBytes(ref byte[] buffer, int offset, int count)
	{
		// Only buffer[offset .. offset+count) is staged and rewritten; the rest of the array is
		// left untouched.
		IntPtr intPtr = CopyToNative(buffer, offset, count);
		NativeMethods.GenerateRandomArray(intPtr, count);
		CopyFromNative(intPtr, ref buffer, offset, count);
		FreeNative(intPtr);
	}

	private static void CopyFromNative(IntPtr source, ref byte[] destination, int length)
	{
		Marshal.Copy(source, destination, 0, length);
	}

	private static void CopyFromNative(IntPtr source, ref byte[] destination, int offset, int length)
	{
		Marshal.Copy(source, destination, offset, length);
	}

	private static IntPtr CopyToNative(byte[] source, int length)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(length);
		Marshal.Copy(source, 0, intPtr, length);
		return intPtr;
	}

	private static IntPtr CopyToNative(byte[] source, int offset, int length)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(length);
		Marshal.Copy(source, offset, intPtr, length);
		return intPtr;
	}

	private static void FreeNative(IntPtr pointer)
	{
		Marshal.FreeHGlobal(pointer);
	}
}
