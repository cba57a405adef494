/*
 * Holds the data known about one attached router, mostly as plain fields behind get/set pairs, and
 * derives display text and feature checks from them. MacSummary formats up to two MAC addresses.
 * The VPN checks combine FirmwareBuild, the capability flags and the protocol level, and the
 * capability queries each test one DeviceCapabilities flag.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This class contains the information about attached routers
/// </summary>
internal sealed class RouterInfo
{
    private Guid _routerId;
    public List<byte[]> MacAddresses;
    /// <summary>
    /// Left at 0 when never set, which sends SupportsVpn and HasVpnFeature down their older-build
    /// branches.
    /// </summary>
    public ushort FirmwareBuild;
    private uint _address;
    private string _hardwarename;
    private string _description;
    private uint _protocolLevel;
    private string _softwareID;
    private DeviceModel _model;
    private uint _counter;
    private string _label;
    private string _tag;
    private int _rank;
    private DeviceCapabilities _capabilities;
    private bool _isEnabled;
    private string _alias;
    private ConnectionType _connectionType;

    public RouterInfo()
    {
        // The list starts empty, so MacSummary returns empty text until addresses are added.
        MacAddresses = new List<byte[]>();
    }

    public Guid GetRouterId()
    {
        return _routerId;
    }

    public void SetRouterId(Guid newKey)
    {
        _routerId = newKey;
    }

    public string MacSummary
    {
        get
        {
            // Exactly two addresses give both with their labels, and one gives a single label;
            // none, or three or more, give empty text.
            if (MacAddresses.Count == 2)
            {
                // Labels come from StringTable and addresses from
                // RouterSettingsViewModel.FormatMacAddress, in list order.
                return StringTable.Get(-74259503) + RouterSettingsViewModel.FormatMacAddress(MacAddresses[0])
                    + StringTable.Get(-74259518) + RouterSettingsViewModel.FormatMacAddress(MacAddresses[1]);
            }
            if (MacAddresses.Count == 1)
            {
                return StringTable.Get(-74259464) + RouterSettingsViewModel.FormatMacAddress(MacAddresses[0]);
            }
            return string.Empty;
        }
    }

    public uint GetAddress()
    {
        return _address;
    }

    public void SetAddress(uint address)
    {
        _address = address;
    }

    public string HardwareName
    {
        get { return _hardwarename; }
        set { _hardwarename = value; }
    }

    public string Description
    {
        get { return _description; }
        set { _description = value; }
    }

    public uint GetProtocolLevel()
    {
        return _protocolLevel;
    }

    public void SetProtocolLevel(uint protocolLevel)
    {
        _protocolLevel = protocolLevel;
    }

    public string SoftwareID
    {
        get { return _softwareID; }
        set { _softwareID = value; }
    }

    public DeviceModel GetModel()
    {
        return _model;
    }

    public void SetModel(DeviceModel model)
    {
        _model = model;
    }

    public bool SupportsVpn
    {
        get
        {
            // From build 1009 on, the VpnSupport flag alone decides.
            if (FirmwareBuild >= 1009)
            {
                return (GetCapabilities() & DeviceCapabilities.VpnSupport) == DeviceCapabilities.VpnSupport;
            }
            // Before build 1009 the flag alone is enough; without it, the protocol level decides,
            // so a level below FirmwareLimits.LegacyVpnFirmwareRelease still counts as supporting
            // VPN.
            if ((GetCapabilities() & DeviceCapabilities.VpnSupport) == DeviceCapabilities.VpnSupport)
            {
                return true;
            }
            return GetProtocolLevel() < FirmwareLimits.LegacyVpnFirmwareRelease;
        }
    }

    /// <summary>
    /// Uses the same pre-1009 rule as SupportsVpn, but builds above 1011 test VpnSupportV2 instead.
    /// For example, build 1012 with only VpnSupport set gives true from SupportsVpn and false here.
    /// </summary>
    public bool HasVpnFeature()
    {
        if (FirmwareBuild < 1009)
        {
            if ((GetCapabilities() & DeviceCapabilities.VpnSupport) == DeviceCapabilities.VpnSupport)
            {
                return true;
            }
            return GetProtocolLevel() < FirmwareLimits.LegacyVpnFirmwareRelease;
        }
        // The lower bound always holds here after the branch above; builds 1009 to 1011 inclusive
        // still use the first flag.
        if (FirmwareBuild >= 1009 && FirmwareBuild <= 1011)
        {
            return (GetCapabilities() & DeviceCapabilities.VpnSupport) == DeviceCapabilities.VpnSupport;
        }
        return (GetCapabilities() & DeviceCapabilities.VpnSupportV2) == DeviceCapabilities.VpnSupportV2;
    }

    public bool HasExtendedFeature
    {
        get { return (GetCapabilities() & DeviceCapabilities.ExtendedFeature) == DeviceCapabilities.ExtendedFeature; }
    }

    public uint GetCounter()
    {
        return _counter;
    }

    public void SetCounter(uint counter)
    {
        _counter = counter;
    }

    public string Label
    {
        get { return _label; }
        set { _label = value; }
    }

    public bool HasCapabilityA()
    {
        // Each capability query is true only when every bit of its flag is set in the stored
        // capabilities.
        return (GetCapabilities() & DeviceCapabilities.CapabilityA) == DeviceCapabilities.CapabilityA;
    }

    public bool HasCapabilityB()
    {
        return (GetCapabilities() & DeviceCapabilities.CapabilityB) == DeviceCapabilities.CapabilityB;
    }

    public string Tag
    {
        get { return _tag; }
        set { _tag = value; }
    }

    public int GetRank()
    {
        return _rank;
    }

    public void SetRank(int rank)
    {
        _rank = rank;
    }

    public DeviceCapabilities GetCapabilities()
    {
        return _capabilities;
    }

    public void SetCapabilities(DeviceCapabilities capabilities)
    {
        _capabilities = capabilities;
    }

    public bool IsEnabled
    {
        get { return _isEnabled; }
        set { _isEnabled = value; }
    }

    public string Alias
    {
        get { return _alias; }
        set { _alias = value; }
    }

    public ConnectionType GetConnectionType()
    {
        return _connectionType;
    }

    public void SetConnectionType(ConnectionType connectionType)
    {
        _connectionType = connectionType;
    }

    public bool IsDirectConnection
    {
        get { return GetConnectionType() == ConnectionType.Direct; }
    }
}
