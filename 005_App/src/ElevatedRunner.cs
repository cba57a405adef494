/*
 * Checks for one missing component on a single Windows version, and launches a helper tool from
 * the application's base directory, waiting for it to exit. Both public run methods log a message
 * and confirm the tool file exists. Each then passes its own argument prefix plus the base
 * directory to RunElevated, which puts company, product and app-name fields from the localization
 * resources in front of them. An exit code of zero counts as success. An exception during launch
 * is logged and returns false, but a missing tool file throws before the try block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

internal sealed class ElevatedRunner
{
    /// <summary>
    /// Returns an empty list unless the platform is Windows NT 6.1 and the detector does not
    /// recognise the resolved adapter name; in that case that single name is added.
    /// </summary>
    public List<string> GetMissingComponents()
    {
        List<string> missing = new List<string>();

        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            if (OsVersionReader.GetMajorVersion() == 6 && OsVersionReader.GetMinorVersion() == 1 && !new VirtualAdapterDetector().IsVirtualAdapterName(StringResolver.Resolve(1213829051)))
            {
                missing.Add(StringResolver.Resolve(1213829051));
            }
        }

        return missing;
    }
    public bool RunFirstTool()
    {
        Logger.LogInfo(StringResolver.Resolve(1213816500));

        string toolName = StringResolver.Resolve(1213816527);
        // This check sits outside the try block, so a missing tool reaches the caller as
        // FileNotFoundException rather than as false.
        EnsureToolExists(toolName);

        try
        {
            // The argument ends with the same resolved string that brackets the tool path in
            // RunElevated.
            int exitCode = RunElevated(toolName, StringResolver.Resolve(1213816565) + AddressMatcher.GetBaseDirectory() + StringResolver.Resolve(1213830008));
            Logger.LogInfo(string.Format(StringResolver.Resolve(1213816348), exitCode));

            return exitCode == 0;
        }
        catch
        {
            Logger.LogError(StringResolver.Resolve(1213816355));
            return false;
        }
    }
    public bool RunSecondTool()
    {
        Logger.LogInfo(StringResolver.Resolve(1213816428));

        // This is the same tool that RunFirstTool launches; only the argument prefix and the log
        // messages differ.
        string toolName = StringResolver.Resolve(1213816527);
        EnsureToolExists(toolName);

        try
        {
            int exitCode = RunElevated(toolName, StringResolver.Resolve(1213816705) + AddressMatcher.GetBaseDirectory() + StringResolver.Resolve(1213830008));
            Logger.LogInfo(string.Format(StringResolver.Resolve(1213816797), exitCode));

            return exitCode == 0;
        }
        catch
        {
            Logger.LogError(StringResolver.Resolve(1213816802));
            return false;
        }
    }
    private int RunElevated(string toolName, string arguments)
    {
        // Keeps only the first space-separated word, so "Example Ltd" becomes "Example"; a name
        // with no space is used whole.
        string company = LocalizationResources.AppResources.CompanyName.Split(new char[] { ' ' })[0];

        Process process = new Process();
        process.StartInfo.FileName = StringResolver.Resolve(1213830008) + Path.Combine(AddressMatcher.GetBaseDirectory(), toolName) + StringResolver.Resolve(1213830008);
        process.StartInfo.Verb = StringResolver.Resolve(1213827822);
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.Arguments = StringResolver.Resolve(1213816617) + company + StringResolver.Resolve(1213816665) + LocalizationResources.AppResources.ProductName + StringResolver.Resolve(1213816651) + LocalizationResources.AppResources.ProductAppName + StringResolver.Resolve(1213828033) + arguments;
        process.Start();
        // Blocks the calling thread until the tool exits, because ExitCode can only be read after
        // the process has ended.
        process.WaitForExit();

        return process.ExitCode;
    }
    private void EnsureToolExists(string toolName)
    {
        if (!File.Exists(Path.Combine(AddressMatcher.GetBaseDirectory(), toolName)))
        {
            string message = StringResolver.Resolve(1213816693) + toolName + StringResolver.Resolve(1213816674);

            Logger.LogError(message);
            throw new FileNotFoundException(message);
        }
    }
}
