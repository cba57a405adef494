/*
 * Carries out host configuration steps and reports success as a bool, logging most outcomes.
 * Script steps run cscript.exe on VBScript files in C:\Windows\System32 and judge success by exit
 * code within a time limit. Other steps call Platform, PatchApplier or the Windows service
 * controller. Most methods turn an exception into a logged false, but ApplyAdapterSetting,
 * RunAdapterCommand and RunSecondaryAdapterCommand have no catch, so a failure to start
 * cscript.exe reaches their callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.ServiceProcess;

// ReSharper disable once InconsistentNaming
internal sealed class NetworkCommandRunner
{
    /// <summary>
    /// Returns true once the script has started and the 15-second wait has returned, whatever its
    /// exit code and even if it is still running; it returns false only when starting it throws.
    /// </summary>
    public static bool RunProcessCheck()
    {
        try
        {
            var t = new Process
            {
                StartInfo =
                {
                    FileName = "cscript.exe",
                    Verb = "runas",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    Arguments = "C:\\Windows\\System32\\Configure-dhcp.vbs"
                }
            };

            t.Start();
            t.WaitForExit(15000);

            var info = "Configure dhcp completed";
            Logger.Info(info);

            return true;
        }
        catch
        {
            var error = "Error configuring dhcp";
            Logger.Error(error);

            return false;
        }
    }

    /// <summary>
    /// Success here means only that Platform.GetInstance returned without throwing.
    /// </summary>
    public static bool VerifyInitialized()
    {
        try
        {
            Platform.GetInstance();

            var info = "Configure firewall completed";
            Logger.Info(info);

            return true;
        }
        catch
        {
            var error = "Error configuring firewall";
            Logger.Error(error);

            return false;
        }
    }

    /// <summary>
    /// Pairs the lists by index. A non-zero AddIPAddress result, say 5, is logged with the pair and
    /// the code, but the loop goes on and the method still returns true. If ipAddrs is shorter than
    /// interfaceNames, the indexer throws and the catch returns false; pairs already passed to
    /// AddIPAddress are not undone here.
    /// </summary>
    public static bool ValidateEntryPairs(List<string> interfaceNames, List<string> ipAddrs)
    {
        try
        {
            for (var index = 0; index < interfaceNames.Count; index++)
            {
                var rt = Platform.AddIPAddress(interfaceNames[index], ipAddrs[index]);

                if (rt == 0)
                {
                    var info = "network configure add " + interfaceNames[index] + ": " + ipAddrs[index];

                    Logger.Info(info);
                }
                else
                {
                    var error = "network configure add " + interfaceNames[index] + ": " + ipAddrs[index] + " - " +
                                rt;

                    Logger.Error(error);
                }
            }

            var info2 = "network configure completed";
            Logger.Info(info2);

            return true;
        }
        catch
        {
            var error = "Error configuring network";
            Logger.Error(error);

            return false;
        }
    }

    /// <summary>
    /// In sync mode the script gets only the sync switch. There interfaceName serves just to skip
    /// the run when that interface already has DHCP, which returns true without logging. Otherwise
    /// the quoted script path, such as "C:\Windows\System32\set.vbs" for file set.vbs, is followed
    /// by the quoted interface and address. Success needs an exit within 60 seconds with code 0.
    /// </summary>
    public static bool ApplyAdapterSetting(string file, bool isSync, string interfaceName, string ipAddr)
    {
        if (isSync && isDhcpEnable(interfaceName))
        {
            return true;
        }

        var t = new Process();

        t.StartInfo.FileName = "cscript.exe";
        t.StartInfo.Verb = "runas";
        t.StartInfo.UseShellExecute = false;
        t.StartInfo.CreateNoWindow = true;
        t.StartInfo.RedirectStandardOutput = true;
        if (isSync)
        {
            t.StartInfo.Arguments = QuoteArgument("C:\\Windows\\System32\\" + file) + " sync";
        }
        else
        {
            t.StartInfo.Arguments = QuoteArgument("C:\\Windows\\System32\\" + file) + " " +
                                    QuoteArgument(interfaceName) + " " + QuoteArgument(ipAddr);
        }

        t.Start();
        t.WaitForExit(60000);

        // HasExited is tested first because reading ExitCode of a process that is still running
        // throws.
        if (t.HasExited && t.ExitCode == 0)
        {
            if (isSync)
            {
                var info = "Configure completed: " + file + " sync";
                Logger.Info(info);
            }
            else
            {
                var info = "Configure completed: " + file + " " + interfaceName + ": " + ipAddr;
                Logger.Info(info);
            }

            return true;
        }

        if (isSync)
        {
            var error = "Error configuring: " + file + " sync";

            Logger.Error(error);
        }
        else
        {
            var error = "Error configuring: " + file + ".";

            Logger.Error(error);
        }

        return false;
    }

    /// <summary>
    /// Runs Set-dns-up.vbs with the quoted interface and a literal 0, and is true only when the
    /// script exits with code 0 within 15 seconds. RunSecondaryAdapterCommand follows the same flow
    /// with Set-dns-down.vbs.
    /// </summary>
    public static bool RunAdapterCommand(string interfaceName)
    {
        var t = new Process();

        t.StartInfo.FileName = "cscript.exe";
        t.StartInfo.Verb = "runas";
        t.StartInfo.UseShellExecute = false;
        t.StartInfo.CreateNoWindow = true;
        t.StartInfo.RedirectStandardOutput = true;
        t.StartInfo.Arguments = "C:\\Windows\\System32\\Set-dns-up.vbs " + QuoteArgument(interfaceName) + " 0";
        t.Start();
        t.WaitForExit(15000);

        if (t.HasExited)
        {
            if (t.ExitCode == 0)
            {
                var info = "Configure completed: " + interfaceName + " to up.";
                Logger.Info(info);
                return true;
            }
        }
        var error = "Error configuring: " + interfaceName + " to up.";
        Logger.Error(error);
        return false;

    }

    public static bool RunSecondaryAdapterCommand(string interfaceName)
    {
        var t = new Process();

        t.StartInfo.FileName = "cscript.exe";
        t.StartInfo.Verb = "runas";
        t.StartInfo.UseShellExecute = false;
        t.StartInfo.CreateNoWindow = true;
        t.StartInfo.RedirectStandardOutput = true;
        t.StartInfo.Arguments = "C:\\Windows\\System32\\Set-dns-down.vbs " + QuoteArgument(interfaceName) + " 0";
        t.Start();
        t.WaitForExit(15000);

        if (t.HasExited)
        {
            if (t.ExitCode == 0)
            {
                var info = "Configure completed: " + interfaceName + " to down.";
                Logger.Info(info);
                return true;
            }
        }
        var error = "Error configuring: " + interfaceName + " to down.";
        Logger.Error(error);
        return false;
    }

    /// <summary>
    /// Both Ensure methods delegate to WaitForServiceRunning with a 20-second limit.
    /// </summary>
    public static bool EnsurePrimaryServiceRunning()
    {
        return WaitForServiceRunning("TordeLio_WDService", 20000);
    }

    public static bool EnsureSecondaryServiceRunning()
    {
        return WaitForServiceRunning("TordeLio_WDService", 20000);
    }

    /// <summary>
    /// A running service returns true at once. A stopped service is started. A service that is
    /// stopping gets up to the limit to stop and is then started, and one that is pausing gets up
    /// to the limit to pause and is then continued. Any other state goes straight to the final
    /// wait, so a call can spend two limits waiting. A missing service or a timed-out wait throws,
    /// which is logged as a status failure and returns false.
    /// </summary>
    public static bool WaitForServiceRunning(string serviceName, int milliseconds)
    {
        ServiceController service;
        try
        {
            service = new ServiceController(serviceName);
            switch (service.Status)
            {
                case ServiceControllerStatus.Running:
                    var info = serviceName + " is running.";
                    Logger.Info(info);
                    return true;
                case ServiceControllerStatus.Stopped:
                    service.Start();
                    break;
                case ServiceControllerStatus.StopPending:
                    service.WaitForStatus(ServiceControllerStatus.Stopped,
                        TimeSpan.FromMilliseconds(milliseconds));
                    service.Start();
                    break;
                case ServiceControllerStatus.PausePending:
                    service.WaitForStatus(ServiceControllerStatus.Paused,
                        TimeSpan.FromMilliseconds(milliseconds));
                    service.Continue();
                    break;
            }

            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(milliseconds));

            var info2 = serviceName + " is running now.";
            Logger.Info(info2);
            return true;
        }
        catch
        {
            var error = "Could not get the status: " + serviceName;
            Logger.Error(error);
            return false;
        }
    }

    /// <summary>
    /// Passes key to Platform.updateID and, on failure, logs both the fixed message and the
    /// exception.
    /// </summary>
    public static bool RunStep(int key)
    {
        try
        {
            var id = key;

            Platform.updateID(id);

            var info = "Update OS completed";
            Logger.Info(info);
            return true;
        }
        catch (Exception ex)
        {
            var error = "Update OS error";
            Logger.Error(error);
            Logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Platform type 1 is rejected by throwing into this method's own catch, so the caller sees the
    /// same false and generic log line as for a failure inside PatchApplier; ApplyReversePatch
    /// follows the same rule.
    /// </summary>
    public static bool ApplyForwardPatch(List<PatchEntry> entries)
    {
        try
        {
            var platformType = Platform.GetPlatformType();
            if (platformType == 1)
            {
                throw new Exception("Patch is not supported on this platform");
            }

            PatchApplier.ApplyForward(entries, platformType);

            var info = "Apply patch completed";
            Logger.Info(info);
            return true;
        }
        catch
        {
            var error = "Error applying patch";
            Logger.Error(error);
            return false;
        }
    }

    public static bool ApplyReversePatch(List<PatchEntry> entries)
    {
        try
        {
            var platformType = Platform.GetPlatformType();
            if (platformType == 1)
            {
                throw new Exception("Patch revert is not supported on this platform");
            }

            PatchApplier.ApplyReverse(entries, platformType);

            var info = "Revert patch completed";
            Logger.Info(info);
            return true;
        }
        catch
        {
            var error = "Error reverting patch";
            Logger.Error(error);
            return false;
        }
    }

    /// <summary>
    /// Matches the interface name case-insensitively via ToLower and reads the first match's IPv4
    /// DHCP flag. An unknown name yields false, so ApplyAdapterSetting then runs the sync script.
    /// </summary>
    private static bool isDhcpEnable(string name)
    {
        foreach (var i in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (i.Name.ToLower() == name.ToLower())
            {
                return i.GetIPProperties().GetIPv4Properties().IsDhcpEnabled;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes every embedded double quote and any trailing backslashes, then wraps the value in
    /// quotes; under Windows command-line parsing, a backslash before the closing quote would
    /// escape it. Null becomes an empty pair of quotes. For example, C:\dir\ becomes "C:\dir".
    /// </summary>
    private static string QuoteArgument(string value)
    {
        return "\"" + (value ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\') + "\"";
    }
}
