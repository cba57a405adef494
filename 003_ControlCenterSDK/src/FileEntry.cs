using System;
using System.Runtime.InteropServices;

internal sealed class FileEntry
{
	private DateTime? lastWriteTime;

	private bool isEnabled;

	private string path;

	private string name;

	private long size;

	private bool isDirectory;

	public DateTime? GetLastWriteTime()
	{
		return lastWriteTime;
	}

	public void SetLastWriteTime(DateTime? value)
	{
		lastWriteTime = value;
	}

	public bool GetIsEnabled()
	{
		return isEnabled;
	}

	public void SetIsEnabled(bool value)
	{
		isEnabled = value;
	}

	public string GetPath()
	{
		return path;
	}

	public void SetPath(string value)
	{
		path = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public long GetSize()
	{
		return size;
	}

	public void SetSize(long value)
	{
		size = value;
	}

	public bool GetIsDirectory()
	{
		return isDirectory;
	}

	public void SetIsDirectory(bool value)
	{
		isDirectory = value;
	}

	public string GetShortTypeName()
	{
		if (GetIsDirectory())
		{
			return StringDecoder.DecodeString(1400921125);
		}
		if (GetPath().EndsWith(StringDecoder.DecodeString(1400915360), StringComparison.CurrentCultureIgnoreCase))
		{
			return StringDecoder.DecodeString(1400921116);
		}
		if (GetPath().EndsWith(StringDecoder.DecodeString(1400911288), StringComparison.CurrentCultureIgnoreCase))
		{
			return StringDecoder.DecodeString(1400921184);
		}
		if (GetPath().EndsWith(StringDecoder.DecodeString(1400921172), StringComparison.CurrentCultureIgnoreCase) || GetPath().EndsWith(StringDecoder.DecodeString(1400921155), StringComparison.CurrentCultureIgnoreCase))
		{
			return StringDecoder.DecodeString(1400921166);
		}
		return StringDecoder.DecodeString(1400922024);
	}

	public string GetLongTypeName()
	{
		if (GetIsDirectory())
		{
			return StringDecoder.DecodeString(1400921993);
		}
		if (GetPath().EndsWith(StringDecoder.DecodeString(1400915360), StringComparison.CurrentCultureIgnoreCase))
		{
			return StringDecoder.DecodeString(1400922110);
		}
		if (GetPath().EndsWith(StringDecoder.DecodeString(1400911288), StringComparison.CurrentCultureIgnoreCase))
		{
			return StringDecoder.DecodeString(1400922093);
		}
		if (GetPath().EndsWith(StringDecoder.DecodeString(1400921172), StringComparison.CurrentCultureIgnoreCase) || GetPath().EndsWith(StringDecoder.DecodeString(1400921155), StringComparison.CurrentCultureIgnoreCase))
		{
			return StringDecoder.DecodeString(1400922076);
		}
		return StringDecoder.DecodeString(1400921910);
	}

	public string GetFormattedSize()
	{
		if (GetIsDirectory())
		{
			return string.Empty;
		}
		if (GetSize() < 1024)
		{
			return StringDecoder.DecodeString(1400921900);
		}
		return (GetSize() / 1024L).ToString(StringDecoder.DecodeString(1400899654)) + StringDecoder.DecodeString(1400899663);
	}

	public string GetVolumeLabel()
	{
		string result = default(string);
		if (GetIsDirectory())
		{
			return StringDecoder.DecodeString(1400921883);
		}
		try
		{
			NativeMethods.VolumeInfo structure = default(NativeMethods.VolumeInfo);
			Marshal.SizeOf(structure);
			NativeMethods.asx(GetPath(), 128u, ref structure, (uint)Marshal.SizeOf(structure), 1040u);
			string folderNetPath = structure.atk;
			result = folderNetPath;
		}
		catch
		{
			string folderNetPath = string.Empty;
			result = folderNetPath;
		}
		return result;
	}
}
