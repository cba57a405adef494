using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Provides a set of helper methods for checking collections and byte arrays
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class CollectionChecks
{
    /// <summary>
    /// Determines if the list holds any elements
    /// </summary>
    /// <typeparam name="T">The type of object</typeparam>
    /// <param name="obj">The object instance</param>
    /// <returns>Returns if the list holds any elements</returns>
    internal static bool HasElements<T>(List<T> obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException();
        }
        return obj.Count > 0;
    }

	/// <summary>
	/// Determines if two byte array are identical
	/// </summary>
	/// <param name="thisKey">The first byte array</param>
	/// <param name="thatKey">The second byte array</param>
	/// <returns>Returns the result</returns>
    internal static bool BytesEqual(byte[] thisKey, byte[] thatKey)
	{
		// Either array being null throws, so even two nulls are never reported equal.
		if (thisKey == null || thatKey == null)
        {
            throw new ArgumentNullException();
        }
		// The same instance is equal to itself, so the byte scan is skipped.
		if (thisKey == thatKey)
		{
			return true;
		}
		// Checking lengths first keeps the loop's index inside thatKey.
		if (thisKey.Length != thatKey.Length)
		{
			return false;
		}
		// The loop stops at the first differing byte, so run time depends on where the arrays
		// diverge.
		for (int i = 0; i < thisKey.Length; ++i)
		{
			if (thisKey[i] != thatKey[i])
            {
                return false;
            }
		}
		return true;
	}
}
