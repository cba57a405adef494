using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class ByteArrayEquality
{
  internal static bool ArraysEqual(byte[] left, byte[] right)
  {
    if ((left == null) || (right == null))
    {
      throw new ArgumentNullException();
    }

    if (left == right)
    {
      return true;
    }

    if (left.Length != right.Length)
    {
      return false;
    }

    for (int index = 0; index < left.Length; index++)
    {
      if (left[index] != right[index])
      {
        return false;
      }
    }

    return true;
  }
}
