// Names the router configurator's files use for classes that other files hold (joined here), and the
// small records that no part holds, written from their callers.

// LegacyRouterConfigurator.Login.JwtToken is 001's token wrapper (001_App/src/ControlCenter/ExternalAuthentication/JWTToken.cs).
global using JwtToken = ControlCenter.ExternalAuthentication.JWTToken;
// The VPN static pool entry (start, end, mask) is 001's RouteEntry (Destination, Source, Mask), the
// copy of 003's NetworkRange with plain strings; both compare by value.
global using IpPoolEntry = RouteEntry;
// The keyed digest that AddFilterRule writes is 003's SaltedHasher.
global using ValueEncoder = SaltedHasher;
// AppConfig is 003's settings store, and SessionHost the application (AppDialogs).
global using AppConfig = SettingsStore;
global using SessionHost = AppDialogs;

using System;
using System.Collections.Generic;

/// <summary>
/// A time zone the router knows, by its number: the number is sent to the router, compared with the
/// router's reply and written to the configuration file.
/// </summary>
internal sealed class RuleSettings
{
    public RuleSettings(int code)
    {
        Code = code;
    }

    public int Code { get; }
}

/// <summary>
/// One static address of the LAN interface.
/// </summary>
internal sealed class IpSubnetEntry
{
    public string IpAddress { get; set; }

    public string SubnetMask { get; set; }
}

/// <summary>
/// One entry of the routing table: the interface (by the name the router sends, upper case) with an
/// address and mask. The interface names come from the enum, as PortMappingRule's do; no part names
/// the interfaces the router reports.
/// </summary>
internal sealed class AdapterEntry
{
    public static readonly Dictionary<InterfaceKind, string> InterfaceNames = new Dictionary<InterfaceKind, string>();
    public static readonly Dictionary<string, InterfaceKind> InterfacesByName = new Dictionary<string, InterfaceKind>();

    static AdapterEntry()
    {
        foreach (InterfaceKind kind in (InterfaceKind[])Enum.GetValues(typeof(InterfaceKind)))
        {
            InterfaceNames.Add(kind, kind.ToString());
            InterfacesByName.Add(kind.ToString().ToUpper(), kind);
        }
    }

    public InterfaceKind NetworkInterface { get; set; }

    public string IpAddress { get; set; }

    public string SubnetMask { get; set; }

    public enum InterfaceKind
    {
    }
}
