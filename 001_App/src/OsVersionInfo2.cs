using System;
using Microsoft.Win32;

/// <summary>
/// The operating system's major version (10 from Windows 10 on, which the USB sharing service needs).
/// Windows 10 and later keep it in the registry as CurrentMajorVersionNumber, which a process without a
/// compatibility manifest has to read there, because Environment.OSVersion reports 6.2 to it; older
/// systems have no such value, and Environment.OSVersion is right for them.
/// </summary>
internal static class OsVersionInfo2
{
    public static int GetMajorVersion()
    {
        try
        {
            object value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null);
            if (value is int major)
                return major;
        }
        catch (Exception)
        {
        }
        return Environment.OSVersion.Version.Major;
    }

    public static int bgs() => GetMajorVersion();
}
