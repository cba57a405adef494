using System;

// The kinds RouterInfo (the discovered router) keeps; the router sends each as a number.

/// <summary>
/// The router's model, which the discovery reply carries (a ushort) and the cloud registration sends.
/// Unknown, the default, is what a router that names none has.
/// </summary>
internal enum DeviceModel : ushort
{
    Unknown,
    CellularRouter,
    WiredRouter,
    // The one model for which the date-time section adds the extra time zone (code 0).
    ogi
}

/// <summary>
/// What the router says it can do, as bits of one number in the discovery reply (a uint): one bit each.
/// </summary>
[Flags]
internal enum DeviceCapabilities : uint
{
    Hostname = 1u << 0,
    WebServerBinding = 1u << 1,
    TimeSynchronization = 1u << 2,
    ApnAutomaticConfiguration = 1u << 3,
    Modem = 1u << 4,
    WiFi = 1u << 5,
    VpnSupport = 1u << 6,
    VpnSupportV2 = 1u << 7,
    ExtendedFeature = 1u << 8,
    CapabilityA = 1u << 9,
    CapabilityB = 1u << 10,
    DeviceCanDoCellularTracking = 1u << 11,
    // The date-time section's daylight-saving setting (IsDstSettingSupported).
    DstSetting = 1u << 12
}

/// <summary>
/// How the router reaches the internet (a byte in the discovery reply); Wired when the reply names none.
/// </summary>
internal enum ConnectionType : byte
{
    Wired,
    Cellular,
    Direct
}
