/// <summary>
/// Holds protocol, client and firmware version values, with no behavior.
/// </summary>
public sealed class VersionInfo
{
    public int ProtocolVersion { get; set; }

    public string ClientVersion { get; set; }

    public string FirmwareVersion { get; set; }
}
