/*
 * Static helpers for checking that a list is non-empty and for comparing two byte arrays one byte
 * at a time. Both throw ArgumentNullException on null input rather than returning false.
 */
using System.Runtime.InteropServices;
  
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class CollectionUtil
{
    internal static bool HasItems<T>(System.Collections.Generic.List<T> list)
    {
        if (list == null)
            throw new System.ArgumentNullException();
  
        return list.Count != 0;
      }

    internal static bool BytesEqual(byte[] left, byte[] right)
    {
      // Checks that the input is valid
      if (left == null || right == null)
      {
        throw new System.ArgumentNullException();
      }
      
      // Same array
      if (left == right)
      {
        return true;
      }
      
      // Length equality
      if (left.Length != right.Length)
      {
        return false;
      }
      
      // Value equality
      for (var i = 0; i < left.Length; i++)
      {
        // The loop returns at the first byte that differs, so [1,2,3] and [1,9,3] stop at index 1.
        if (left[i] != right[i])
        {
          return false;
        }
      }
      
      return true;
    }
}
