/*
 * Manages ports on a remote USB device server through native calls, matching a UsbPortItem to a
 * numeric index before acting on it. OpenPort must succeed first because it fills portHandle,
 * which every later native call uses. EnablePort adds and starts a port and rolls it back if
 * starting fails; ClearPortStatus stops a port and then removes it.
 */
using System;
using System.Text.RegularExpressions;

internal sealed class UsbPortSession
{
    /// <summary>
    /// Zero until OpenPort stores the handle returned by the native enumeration call.
    /// </summary>
    private IntPtr portHandle = default(IntPtr);

    public UsbPortSession()
    {
    }

    /// <summary>
    /// Starts the service only if the availability check fails. It runs before every native step,
    /// so each step pays one check.
    /// </summary>
    public static void EnsureInitialized()
    {
        if (!IsServiceAvailable())
        {
            StartService();
        }
    }

    private static bool IsServiceAvailable()
    {
        return UsbDeviceNative.CheckUsbService();
    }

    private static void StartService()
    {
        AdapterCommandClient.Instance().StartUsbService();
    }

    public bool OpenPort(string portName)
    {
        EnsureInitialized();
        if (!UsbDeviceNative.ClientEnumAvailRemoteDevOnServer(portName, out portHandle))
        {
            Logger.LogError(StringResolver.Get(1213815980) + portName);
            return false;
        }
        return true;
    }

    public void ApplyPortSetting(int portIndex)
    {
        EnsureInitialized();
        UsbDeviceNative.ClientAddRemoteDev(portHandle, portIndex);
    }

    public bool QueryPortSetting(int portIndex)
    {
        EnsureInitialized();
        return UsbDeviceNative.ClientStartRemoteDev(portHandle, portIndex, true, string.Empty);
    }

    private bool VerifyPortReset(int portIndex)
    {
        EnsureInitialized();
        return UsbDeviceNative.ClientRemoveRemoteDev(portHandle, portIndex);
    }

    private void ResetPortSetting(int portIndex)
    {
        EnsureInitialized();
        UsbDeviceNative.ClientStopRemoteDev(portHandle, portIndex);
    }

    public bool ClearPortStatus(UsbPortItem item)
    {
        int portIndex = FindPortIndex(item);
        if (portIndex == -1)
        {
            return false;
        }
        // Stop comes before remove; the returned result reflects only the removal.
        ResetPortSetting(portIndex);
        return VerifyPortReset(portIndex);
    }

    public bool EnablePort(UsbPortItem item)
    {
        int portIndex = FindPortIndex(item);
        if (portIndex == -1)
        {
            return false;
        }
        ApplyPortSetting(portIndex);
        // If starting fails, the port is stopped and removed again, but the caller still gets the
        // failed start result.
        bool result = QueryPortSetting(portIndex);
        if (!result)
        {
            ClearPortStatus(item);
        }
        return result;
    }

    private int FindPortIndex(UsbPortItem item)
    {
        int num = 0;
        string text = string.Empty;
        string value = string.Empty;
        // Walks indexes from 0, reading two named values per entry; if entries 0 and 1 differ and
        // entry 2 matches both keys, it returns 2.
        do
        {
            // If either read fails or yields null, the search ends at this index.
            if (!UsbDeviceNative.ClientGetRemoteDevValueByName(portHandle, num, StringResolver.Get(1213816049), out object outValue) || !UsbDeviceNative.ClientGetRemoteDevValueByName(portHandle, num, StringResolver.Get(1213816039), out var outValue2) || outValue == null || outValue2 == null)
            {
                break;
            }
            value = ExtractPortKey(outValue.ToString());
            text = ExtractDeviceKey(outValue2.ToString());
            if (value == item.USBPortInfo.GetPortKey() && text == item.USBPortInfo.GetDeviceKey())
            {
                return num;
            }
            num++;
        }
        while (!string.IsNullOrWhiteSpace(value) || !string.IsNullOrWhiteSpace(text));
        Logger.LogError(string.Format(StringResolver.Get(1213815834), item));
        return -1;
    }

    private string ExtractDeviceKey(string input)
    {
        Regex regex = new Regex(StringResolver.Get(1213815857));
        Match match = regex.Match(input);
        if (!match.Success)
        {
            return null;
        }
        return match.Groups[1].Value;
    }

    private string ExtractPortKey(string input)
    {
        Regex regex = new Regex(StringResolver.Get(1213815842));
        Regex regex2 = new Regex(StringResolver.Get(1213815891));
        // The second pattern is tried first and the first serves only as a fallback; if both miss,
        // the method returns null.
        Match match = regex2.Match(input);
        if (!match.Success)
        {
            match = regex.Match(input);
        }
        if (!match.Success)
        {
            return null;
        }
        return match.Groups[1].Value;
    }
}
