/*
 * Compares byte arrays by content so they can serve as dictionary or set keys; two nulls are
 * equal, and arrays differ on length or on any byte.
 */
using System.Collections.Generic;

internal sealed class ByteArrayComparer : IEqualityComparer<byte[]>
{
    public bool Equals(byte[] x, byte[] y)
    {
        if (x == null || y == null)
        {
            return x == y;
        }
        if (x.Length != y.Length)
        {
            return false;
        }
        for (int i = 0; i < x.Length; i++)
        {
            if (x[i] != y[i])
            {
                return false;
            }
        }
        return true;
    }

    public int GetHashCode(byte[] bytes)
    {
        // FNV-1a over the bytes, then shift-add mixing to spread the bits; equal contents always
        // give equal hashes, as Equals requires.
        int hash = -2128831035;
        for (int i = 0; i < bytes.Length; i++)
        {
            hash = (hash ^ bytes[i]) * 16777619;
        }
        hash += hash << 13;
        hash ^= hash >> 7;
        hash += hash << 3;
        hash ^= hash >> 17;
        hash += hash << 5;
        return hash;
    }
}
