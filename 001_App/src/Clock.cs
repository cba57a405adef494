using System;
using System.Linq;

// The Control Center's members of the obfuscator's utility class Clock (its other part,
// 003_ControlCenterSDK/src/StringDecoderSupport.cs, is shared with the other programs).
internal static partial class Clock
{
    /// <summary>Milliseconds since the system started (it wraps after about 24.9 days).</summary>
    public static int GetTickCount() => Environment.TickCount;

    /// <summary>Tells whether a text is an IPv4 address (or mask) in dotted-decimal form.</summary>
    public static bool dve(string text) => IpValidator.IsValid(text);

    /// <summary>The folder the product is installed in, which holds its tools and installers.</summary>
    public static string duq() => StartupApplication.GetInstallPath();

    /// <summary>An id as hyphen-separated hex ("0A-1B-2C"), as the device record shows its GUID (one pass
    /// of the device node strips the dashes from it to name a file).</summary>
    public static string ToHexString(byte[] bytes) => BitConverter.ToString(bytes);

    /// <summary>Tells whether two ids hold the same bytes; a null id matches nothing.</summary>
    public static bool IdsMatch(byte[] first, byte[] second)
    {
        return first != null && second != null && first.SequenceEqual(second);
    }
}
