using System;
using System.Linq;

// The Control Center's members of the utility class Clock (its other part,
// 003_ControlCenterSDK/src/StringDecoderSupport.cs, is shared with the other programs).
internal static partial class Clock
{
    /// <summary>Milliseconds since the system started (it wraps after about 24.9 days).</summary>
    public static int GetTickCount() => Environment.TickCount;

    /// <summary>Tells whether a text is an IPv4 address (or mask) in dotted-decimal form.</summary>
    public static bool dve(string text) => IpValidator.IsValid(text);

    /// <summary>
    /// Tells whether the system is Windows 10 or later, where MainWindow hands the virtual adapter the NDIS
    /// device type from the settings, as the other checks of the adapter and USB services
    /// (UsbDeviceNative.ShouldUseService, RemoteUsbViewModel) ask for 10.
    /// </summary>
    public static bool duk() => OsVersionInfo2.GetMajorVersion() >= 10;

    /// <summary>The folder the product is installed in, which holds its tools and installers.</summary>
    public static string duq() => StartupApplication.GetInstallPath();

    /// <summary>An id as hyphen-separated hex ("0A-1B-2C"), as the device record shows its GUID.</summary>
    public static string ToHexString(byte[] bytes) => BitConverter.ToString(bytes);
    /// <summary>
    /// Tells whether the system can share USB devices: Windows 7 (NT 6.1) or later. Windows 7 is the
    /// oldest system the USB driver's installer knows (DriverInstaller asks it for an update).
    /// </summary>
    public static bool IsUsbSharingSupported()
    {
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            return false;
        int major = OsVersionInfo2.GetMajorVersion();
        return major > 6 || major == 6 && OsVersionInfo2.GetMinorVersion() >= 1;
    }

    /// <summary>Tells whether two ids hold the same bytes; a null id matches nothing.</summary>
    public static bool IdsMatch(byte[] first, byte[] second)
    {
        return first != null && second != null && first.SequenceEqual(second);
    }
}
