using System;
using System.Management;

/// <summary>
/// Tells whether a Windows update (a hotfix id such as KB1234567) is installed, from the system's
/// Win32_QuickFixEngineering list.
/// </summary>
internal sealed class UpdateChecker2
{
    public bool IsUpdateInstalled(string hotFixId)
    {
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT HotFixID FROM Win32_QuickFixEngineering"))
        {
            foreach (ManagementBaseObject update in searcher.Get())
            {
                if (string.Equals(update["HotFixID"] as string, hotFixId, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
        }
        return false;
    }

    public bool blh(string hotFixId) => IsUpdateInstalled(hotFixId);
}
