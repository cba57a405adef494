/*
 * Compresses and decompresses byte arrays through zlib functions exported by a native library.
 * Each public method copies the input into unmanaged memory from AllocHGlobal and calls the native
 * routine through ZlibNative. It then copies the output into a managed array sized by the length
 * the routine reports. Both buffers are freed in finally. Any failure, including a negative zlib
 * return code, is swallowed and the method returns null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class ZlibCodec
{
	internal static class ZlibNative
	{
		/// <summary>
		/// destLen is in/out as in zlib's compress2: buffer capacity going in, bytes actually
		/// written coming out.
		/// </summary>
		[DllImport("ControlCenter0.dll", EntryPoint = "zlib_compress2", CallingConvention = CallingConvention.StdCall)]
		private static extern int Compress2(nint dest, ref uint destLen, nint source, uint sourceLen, int level);

		[DllImport("ControlCenter0.dll", EntryPoint = "zlib_compress2", CallingConvention = CallingConvention.StdCall)]
		private static extern int Compress2Long(nint dest, ref ulong destLen, nint source, ulong sourceLen, int level);

		[DllImport("ControlCenter0.dll", EntryPoint = "zlib_compressBound", CallingConvention = CallingConvention.StdCall)]
		private static extern uint CompressBound(uint sourceLen);

		[DllImport("ControlCenter0.dll", EntryPoint = "zlib_compressBound", CallingConvention = CallingConvention.StdCall)]
		private static extern ulong CompressBoundLong(ulong sourceLen);

		[DllImport("ControlCenter0.dll", EntryPoint = "zlib_uncompress", CallingConvention = CallingConvention.StdCall)]
		private static extern int Uncompress(nint dest, ref uint destLen, nint source, uint sourceLen);

		[DllImport("ControlCenter0.dll", EntryPoint = "zlib_uncompress", CallingConvention = CallingConvention.StdCall)]
		private static extern int UncompressLong(nint dest, ref ulong destLen, nint source, ulong sourceLen);

		public static int CompressInto(nint destination, ref uint destinationLength, nint source, uint sourceLength, int level)
		{
			return Compress2(destination, ref destinationLength, source, sourceLength, level);
		}

		public static uint GetCompressBound(uint p)
		{
			return CompressBound(p);
		}

		public static int UncompressInto(nint destination, ref uint destinationLength, nint source, uint sourceLength)
		{
			return Uncompress(destination, ref destinationLength, source, sourceLength);
		}
	}

	public static byte[] Compress(byte[] p)
	{
		byte[] result = null;
		nint source = IntPtr.Zero;
		nint destination = IntPtr.Zero;
		try
		{
			source = Marshal.AllocHGlobal(p.Length);
			Marshal.Copy(p, 0, source, p.Length);
			// compressBound gives zlib's worst-case output size, so a single compress call cannot
			// run out of room.
			uint num = ZlibNative.GetCompressBound((uint)p.Length);
			destination = Marshal.AllocHGlobal((int)num);
			// Level -1 is zlib's default compression level. Negative results are zlib error codes.
			if (ZlibNative.CompressInto(destination, ref num, source, (uint)p.Length, -1) < 0)
			{
				// The empty catch below swallows this exception, so the caller sees only a null
				// result.
				throw new Exception(StringDecoder.DecodeString(1400902942));
			}
			// num now holds the real compressed length, usually smaller than the bound that sized
			// the buffer.
			byte[] array = new byte[num];
			Marshal.Copy(destination, array, 0, (int)num);
			result = array;
		}
		catch
		{
		}
		finally
		{
			// The checks cover failures that happen before a buffer was assigned, so only
			// allocated memory is freed.
			if (source != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(source);
			}
			if (destination != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(destination);
			}
		}
		return result;
	}

	public static byte[] Decompress(byte[] p, int uncompressedLength)
	{
		byte[] result = null;
		nint source = IntPtr.Zero;
		nint destination = IntPtr.Zero;
		try
		{
			source = Marshal.AllocHGlobal(p.Length);
			Marshal.Copy(p, 0, source, p.Length);
			// The caller must pass a length at least as large as the decompressed data. If it is
			// too small, zlib returns a negative code and the result is null.
			uint num = (uint)uncompressedLength;
			destination = Marshal.AllocHGlobal(uncompressedLength);
			if (ZlibNative.UncompressInto(destination, ref num, source, (uint)p.Length) < 0)
			{
				throw new Exception(StringDecoder.DecodeString(1400903012));
			}
			// num is now the actual output size. For example, if the caller passes 4096 and the
			// data inflates to 1000 bytes, the array is 1000 long.
			byte[] array = new byte[num];
			Marshal.Copy(destination, array, 0, (int)num);
			result = array;
		}
		catch
		{
		}
		finally
		{
			if (source != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(source);
			}
			if (destination != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(destination);
			}
		}
		return result;
	}
}
