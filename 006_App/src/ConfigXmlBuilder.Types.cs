/// <summary>
/// The two enums AddFilterRule takes. The caller casts the Wi-Fi section's WiFiMode (Disabled, Adapter,
/// AccessPoint) to AccessMode and its WiFiSecurityMode (WPA2_Personal, WPA2_Enterprise) to FilterScope,
/// so the numbers follow those: an adapter writes its key under a password, an access point writes its
/// own password (the "Certificate" branch), and the enterprise scope also writes its user name.
/// </summary>
internal sealed partial class ConfigXmlBuilder
{
    public enum AccessMode
    {
        None = 0,
        Password = 1,
        Certificate = 2
    }

    public enum FilterScope
    {
        Custom = 1
    }
}
