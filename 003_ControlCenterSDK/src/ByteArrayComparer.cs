/// <summary>
/// Gives byte arrays value equality for dictionaries and sets: arrays match when both are null or
/// have the same length and bytes, and the hash folds each byte FNV-1a style, then mixes the bits,
/// so equal contents always hash alike.
/// </summary>
internal sealed class ByteArrayComparer : System.Collections.Generic.IEqualityComparer<byte[]>
{
	public bool Equals(byte[] x, byte[] y)
	{
		if (x == null || y == null)
		{
			// Two nulls are equal; a null and an array are not.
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

	/// <summary>Compares two GUIDs held as byte arrays (the server hub's AddressHelper.GuidEquals and xf.fss).</summary>
	public static bool GuidEquals(byte[] x, byte[] y)
	{
		return new ByteArrayComparer().Equals(x, y);
	}

	public static bool fss(byte[] x, byte[] y) => GuidEquals(x, y);

	public int GetHashCode(byte[] bytes)
	{
		int num = -2128831035;
		byte[] array = bytes;
		foreach (byte b in array)
		{
			num = (num ^ b) * 16777619;
		}
		num += num << 13;
		num ^= num >> 7;
		num += num << 3;
		num ^= num >> 17;
		return num + (num << 5);
	}
}
