using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class AesGcmCipher : IDisposable
{
	private IntPtr handle;

	private volatile bool disposed;

	public AesGcmCipher()
	{
		handle = AesGcmNative.CreateEncryptor();
		if (handle == IntPtr.Zero)
		{
			throw new NativeException(StringDecoder.DecodeString(1400902857));
		}
	}

	public void SetKey(byte[] key, int offset, int length)
	{
		AesGcmNative.SetKey(handle, key, offset, length);
	}

	public void SetIv(byte[] iv, int offset, int length)
	{
		AesGcmNative.SetIv(handle, iv, offset, length);
	}

	public bool Encrypt(byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, ref byte[] tag, int tagOffset, int tagLength)
	{
		return AesGcmNative.Encrypt(handle, input, inputOffset, inputLength, ref output, outputOffset, out outputLength, ref tag, tagOffset, tagLength);
	}

	public bool Decrypt(byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, byte[] tag, int tagOffset, int tagLength)
	{
		return AesGcmNative.Decrypt(handle, input, inputOffset, inputLength, ref output, outputOffset, out outputLength, tag, tagOffset, tagLength);
	}

	private void Dispose(bool disposing)
	{
		if (!disposed)
		{
			disposed = true;
			if (handle != IntPtr.Zero)
			{
				AesGcmNative.CloseEncryptor(handle);
			}
			handle = IntPtr.Zero;
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize((object)this);
	}
}
