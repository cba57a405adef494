using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

internal sealed class DriverInstaller
{
	/// <summary>
	/// Returns an empty list on anything that is not NT. The only entry is added when major version
	/// 6 and minor version 1 are reported and the check says that update is not installed.
	/// </summary>
	public List<string> GetMissingUpdates()
	{
		List<string> list = new List<string>();
		if (Environment.OSVersion.Platform == PlatformID.Win32NT)
		{
			int num = OsVersionInfo2.bgs();
			if (num == 6 && OsVersionInfo2.bgt() == 1 && !new VirtualAdapterDetector().IsVirtualAdapterName(ResourceStrings.blv(739804186)))
			{
				list.Add(ResourceStrings.blv(739804186));
			}
		}
		return list;
	}

	/// <summary>
	/// Returns true only when the installer exits with code 0. A missing installer file throws
	/// FileNotFoundException from EnsureFileExists, which sits outside the try and so reaches the
	/// caller.
	/// </summary>
	public bool InstallDriver()
	{
		Logger.fid(ResourceStrings.blv(739891011));
		string arg = ResourceStrings.blv(739891048);
		EnsureFileExists(arg);
		try
		{
			int num = RunInstaller(arg, string.Concat(ResourceStrings.blv(739890946), Clock.duq(), ResourceStrings.blv(739807458)));
			Logger.fid(string.Format(ResourceStrings.blv(739891003), num));
			return num == 0;
		}
		catch
		{
			Logger.fif(ResourceStrings.blv(739890932));
		}
		return false;
	}

	public bool UninstallDriver()
	{
		Logger.fid(ResourceStrings.blv(739890827));
		string arg = ResourceStrings.blv(739891048);
		EnsureFileExists(arg);
		try
		{
			int num = RunInstaller(arg, string.Concat(ResourceStrings.blv(739890774), Clock.duq(), ResourceStrings.blv(739807458)));
			Logger.fid(string.Format(ResourceStrings.blv(739890810), num));
			return num == 0;
		}
		catch
		{
			Logger.fif(ResourceStrings.blv(739890741));
		}
		return false;
	}

	/// <summary>
	/// Blocks until the started process exits; the exit code is the only result. The path is
	/// wrapped in the same string that also closes the arguments, so it works as a quote around
	/// paths with spaces.
	/// </summary>
	private int RunInstaller(string fileName, string installArguments)
	{
		// Takes the first word of the company name, so a name without spaces is used whole.
		string text = global::LocalizationResources.AppResources.CompanyName.Split(new char[1] { ' ' })[0];
		Process process = new Process();
		process.StartInfo.FileName = ResourceStrings.blv(739807458) + Path.Combine(Clock.duq(), fileName) + ResourceStrings.blv(739807458);
		process.StartInfo.Verb = ResourceStrings.blv(739808678);
		process.StartInfo.CreateNoWindow = true;
		process.StartInfo.Arguments = ResourceStrings.blv(739891662) + text + ResourceStrings.blv(739891710) + global::LocalizationResources.AppResources.ProductName + ResourceStrings.blv(739891692) + global::LocalizationResources.AppResources.ProductAppName + ResourceStrings.blv(739808594) + installArguments;
		process.Start();
		process.WaitForExit();
		return process.ExitCode;
	}

	private void EnsureFileExists(string fileName)
	{
		if (!File.Exists(Path.Combine(Clock.duq(), fileName)))
		{
			string text = ResourceStrings.blv(739808751) + fileName + ResourceStrings.blv(739891586);
			Logger.fif(text);
			throw new FileNotFoundException(text);
		}
	}
}
