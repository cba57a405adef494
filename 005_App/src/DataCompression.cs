/*
 * Wraps three native exports from a DLL to compress and decompress whole byte arrays. Each public
 * method copies the managed input into unmanaged memory and lets the native routine write into a
 * second unmanaged buffer. It then copies back the number of bytes the routine reports and frees
 * both buffers in finally. Any failure, whether an exception or a negative native status, ends in
 * a null return rather than an exception.
 */
using System;
using System.Runtime.InteropServices;

static class DataCompression
{
  public static byte[] Compress(byte[] e)
  {
    byte[] destination = null;
    nint num = IntPtr.Zero;
    nint zero = IntPtr.Zero;
    try
    {
      // A null input throws here, inside the try, so the caller gets null and finally sees two
      // zero pointers and frees nothing.
      uint sizeOfSource = (uint) e.Length;
      num = Marshal.AllocHGlobal(e.Length);
      Marshal.Copy(e, 0, num, e.Length);
      // The bound only sizes the destination buffer; the native call rewrites cbDestinationLength
      // by ref, and the result array is sized from that new value rather than from the bound.
      uint cbDestinationLength = DataCompression.ZlibNative.CompressBound(sizeOfSource);
      zero = Marshal.AllocHGlobal((int) cbDestinationLength);
      // Only a negative status counts as failure, and the exception raised for it is caught below,
      // so it also turns into a null return.
      if (DataCompression.ZlibNative.Compress2(zero, ref cbDestinationLength, num, (uint) e.Length, -1) < 0)
        throw new Exception(StringResolver.Resolve(1213828171U));
      byte[] numArray = new byte[(int) cbDestinationLength];
      Marshal.Copy(zero, numArray, 0, (int) cbDestinationLength);
      destination = numArray;
    }
    catch
    {
    }
    finally
    {
      if (num != IntPtr.Zero)
        Marshal.FreeHGlobal(num);
      if (zero != IntPtr.Zero)
        Marshal.FreeHGlobal(zero);
    }
    return destination;
  }

  /// <summary>
  /// t is the capacity reserved for the output, so the caller must know an upper limit on the
  /// decompressed size; the returned array is sized by the length the native call reports, not by
  /// t.
  /// </summary>
  public static byte[] Decompress(byte[] e, int t)
  {
    byte[] destination = null;
    nint num1 = IntPtr.Zero;
    nint num2 = IntPtr.Zero;
    try
    {
      num1 = Marshal.AllocHGlobal(e.Length);
      Marshal.Copy(e, 0, num1, e.Length);
      uint cbDestinationLength = (uint) t;
      num2 = Marshal.AllocHGlobal(t);
      if (DataCompression.ZlibNative.Uncompress(num2, ref cbDestinationLength, num1, (uint) e.Length) < 0)
        throw new Exception(StringResolver.Resolve(1213828509U));
      byte[] numArray = new byte[(int) cbDestinationLength];
      Marshal.Copy(num2, numArray, 0, (int) cbDestinationLength);
      destination = numArray;
    }
    catch
    {
    }
    finally
    {
      if (num1 != IntPtr.Zero)
        Marshal.FreeHGlobal(num1);
      if (num2 != IntPtr.Zero)
        Marshal.FreeHGlobal(num2);
    }
    return destination;
  }

  internal static class ZlibNative
  {
    [DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "zlib_compress2")]
    private static extern int NativeCompress2(
      nint destination,
      ref uint destinationLength,
      nint source,
      uint sourceLength,
      int level);

    [DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "zlib_compressBound")]
    private static extern uint NativeCompressBound(uint sourceLength);

    [DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "zlib_uncompress")]
    private static extern int NativeUncompress(
      nint destination,
      ref uint destinationLength,
      nint source,
      uint sourceLength);

    public static int Compress2(nint destination, ref uint destinationLength, nint source, uint sourceLength, int level) => DataCompression.ZlibNative.NativeCompress2(destination, ref destinationLength, source, sourceLength, level);

    public static uint CompressBound(uint sourceLength) => DataCompression.ZlibNative.NativeCompressBound(sourceLength);

    public static int Uncompress(nint destination, ref uint destinationLength, nint source, uint sourceLength) => DataCompression.ZlibNative.NativeUncompress(destination, ref destinationLength, source, sourceLength);
  }
}
