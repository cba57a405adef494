/// <summary>
/// A device as a session with it starts: its name and the two protocol versions, and, when the session
/// cannot start, why (the hub's ShowErrorMessage tells the reasons apart; GetDirectoryItem opens the
/// device window for it). It also names the kinds a device's record (RemoteDevice) carries: the state of
/// the device's client update and the device's processor.
/// </summary>
internal sealed class DeviceInfo
{
    /// <summary>The device's id in the directory: the tree's device whose window opens (GetDirectoryItem).</summary>
    public int DeviceId { get; set; }

    public DeviceErrorKind ErrorKind { get; set; }

    public string DeviceName { get; set; }

    public string LocalVersion { get; set; }

    public string RemoteVersion { get; set; }

    /// <summary>The state of the device's client update (RemoteDevice.UpdateStatus).</summary>
    public enum UpdateStatusKind
    {
        Unknown,
        UpToDate,
        UpdateAvailable,
        Updating,
        UpdateFailed,
        // The device node's (App.Firewall.DeviceViewModel) names for the same states: its update command
        // opens the schedule form for NO_TASK and FAILED and installs at once for PATCH and UPDATE.
        NO_TASK = UpToDate,
        FAILED = Unknown,
        PATCH = UpdateAvailable,
        UPDATE = UpdateFailed
    }

    /// <summary>The device's processor (RemoteDevice.CPUArchitecture).</summary>
    public enum CpuArchitecture
    {
        X86,
        X64,
        Arm,
        Arm64
    }
}
