using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal struct AesGcmNative
{
	private struct NativeMethods
	{
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateAes256GcmEncryptor")]
		public static extern IntPtr CreateAes256GcmEncryptor();

		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CloseAes256GcmEncryptor")]
		public static extern void CloseAes256GcmEncryptor(IntPtr encryptor);

		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetAes256GcmKey")]
		public static extern void SetAes256GcmKey(IntPtr encryptor, IntPtr key, int offset, int length);

		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetAes256GcmIV")]
		public static extern void SetAes256GcmIV(IntPtr encryptor, IntPtr iv, int offset, int length);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmEncrypt")]
		public static extern bool Aes256GcmEncrypt(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength, IntPtr tag, int tagOffset, int tagLength);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmEncrypt2")]
		public static extern bool Aes256GcmEncrypt2(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmDecrypt")]
		public static extern bool Aes256GcmDecrypt(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength, IntPtr tag, int tagOffset, int tagLength);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmDecrypt2")]
		public static extern bool Aes256GcmDecrypt2(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength);
	}

	public static IntPtr CreateEncryptor()
	{
		return NativeMethods.CreateAes256GcmEncryptor();
	}

	public static void CloseEncryptor(IntPtr handle)
	{
		NativeMethods.CloseAes256GcmEncryptor(handle);
	}

	public static void SetKey(IntPtr handle, byte[] key, int offset, int length)
	{
		IntPtr native = CopyToNative(key, offset, length);
		NativeMethods.SetAes256GcmKey(handle, native, 0, length);
		FreeNative(native);
	}

	public static void SetIv(IntPtr handle, byte[] iv, int offset, int length)
	{
		IntPtr native = CopyToNative(iv, offset, length);
		NativeMethods.SetAes256GcmIV(handle, native, 0, length);
		FreeNative(native);
	}

	public static bool Encrypt(IntPtr handle, byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, ref byte[] tag, int tagOffset, int tagLength)
	{
		IntPtr nativeInput = CopyToNative(input, inputOffset, inputLength);
		IntPtr nativeOutput = CopyToNative(output, outputOffset, inputLength);
		IntPtr nativeTag = CopyToNative(tag, tagOffset, tagLength);
		bool result = NativeMethods.Aes256GcmEncrypt(handle, nativeInput, 0, inputLength, nativeOutput, 0, out outputLength, nativeTag, 0, tagLength);
		if (result)
		{
			CopyFromNative(nativeOutput, ref output, outputOffset, outputLength);
			CopyFromNative(nativeTag, ref tag, tagOffset, tagLength);
		}
		FreeNative(nativeInput);
		FreeNative(nativeOutput);
		FreeNative(nativeTag);
		return result;
	}

	public static bool Decrypt(IntPtr handle, byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, byte[] tag, int tagOffset, int tagLength)
	{
		IntPtr nativeInput = CopyToNative(input, inputOffset, inputLength);
		IntPtr nativeOutput = CopyToNative(output, outputOffset, inputLength);
		IntPtr nativeTag = CopyToNative(tag, tagOffset, tagLength);
		bool result = NativeMethods.Aes256GcmDecrypt(handle, nativeInput, 0, inputLength, nativeOutput, 0, out outputLength, nativeTag, 0, tagLength);
		if (result)
		{
			CopyFromNative(nativeOutput, ref output, outputOffset, outputLength);
		}
		FreeNative(nativeInput);
		FreeNative(nativeOutput);
		FreeNative(nativeTag);
		return result;
	}

	private static void CopyFromNative(IntPtr source, ref byte[] destination, int offset, int length)
	{
		Marshal.Copy(source, destination, offset, length);
	}

	private static IntPtr CopyToNative(byte[] source, int offset, int length)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(length);
		Marshal.Copy(source, offset, intPtr, length);
		return intPtr;
	}

	private static void FreeNative(IntPtr memory)
	{
		Marshal.FreeHGlobal(memory);
	}
}
