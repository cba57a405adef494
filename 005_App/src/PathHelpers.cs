/*
 * Wraps System.IO.Path for parent directory, file name and multi-segment path joining.
 */
using System.IO;

internal static class PathHelpers
{
	public static string GetParentDirectory(string e)
	{
	    string t = e;
		string @as = Path.GetDirectoryName(t);
		return @as;
	}

	public static string GetFileNameOf(string e)
	{
	    string t = e;
		string @as = Path.GetFileName(t);
    return @as;

	}

	public static string CombinePaths(string[] e)
	{
		// Empty input throws IndexOutOfRangeException; a rooted later segment discards all earlier
		// ones.
		string t = e[0];
		for (int x = 1; x < e.Length; x++)
		{
			t = Path.Combine(t, e[x]);
		}
		return t;
	}
    }
