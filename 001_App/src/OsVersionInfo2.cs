using System;
using Microsoft.Win32;

/// <summary>
/// The operating system's version (10 from Windows 10 on, which the USB sharing service needs; 6.1,
/// Windows 7, whose USB driver needs an update). Windows 10 and later keep it in the registry as
/// CurrentMajorVersionNumber and CurrentMinorVersionNumber, which a process without a compatibility
/// manifest has to read there, because Environment.OSVersion reports 6.2 to it; older systems have no
/// such values, and Environment.OSVersion is right for them.
/// </summary>
internal static class OsVersionInfo2
{
    public static int GetMajorVersion()
    {
        return ReadVersionNumber("CurrentMajorVersionNumber", Environment.OSVersion.Version.Major);
    }

    public static int GetMinorVersion()
    {
        return ReadVersionNumber("CurrentMinorVersionNumber", Environment.OSVersion.Version.Minor);
    }

    public static int bgs() => GetMajorVersion();

    public static int bgt() => GetMinorVersion();

    private static int ReadVersionNumber(string name, int fallback)
    {
        try
        {
            object value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", name, null);
            if (value is int number)
                return number;
        }
        catch (Exception)
        {
        }
        return fallback;
    }
}
