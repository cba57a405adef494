// Names the router configurator's files use for classes that other files hold, and the small records its
// callers use.

// LegacyRouterConfigurator.Login.JwtToken is 001's token wrapper (001_App/src/ControlCenter/ExternalAuthentication/JWTToken.cs).
global using JwtToken = ControlCenter.ExternalAuthentication.JWTToken;
// The VPN static pool entry (start, end, mask) is 001's RouteEntry (Destination, Source, Mask), which holds
// 003's NetworkRange's values as plain strings; both compare by value.
global using IpPoolEntry = RouteEntry;
// The keyed digest that AddFilterRule writes is 003's SaltedHasher.
global using ValueEncoder = SaltedHasher;
// AppConfig is 003's settings store, and SessionHost the application (AppDialogs).
global using AppConfig = SettingsStore;
// The host lookup AuthenticatedClient calls DnsResolver: 003's DnsHelper.
global using DnsResolver = DnsHelper;
global using SessionHost = AppDialogs;
// The router settings hub's transport is 001's UdpMessenger; the limits of the router's firmware are the
// version table the Control Center calls Limits (004's VersionCodes); a malformed chunk is a protocol error.
global using FirmwareLimits = VersionCodes;
global using InvalidChunkException = ProtocolException;
// The hub's sections that other files hold: the Wi-Fi section (App.Network.WiFiSettings), and 001's
// date-time, routing and modem-status sections.
global using WiFiConfigurationViewModel = App.Network.WiFiSettings;
global using DateTimeConfigurationViewModel = App.Firewall.DateTimeSettings;
global using RoutingModeModel = RoutingTableViewModel;
global using ModemMonitor = App.Views.ModemState;
// The sign-in's store of refresh tokens is 001's RefreshTokenStore.
global using TokenCache = RefreshTokenStore;
// The registration folder's picker is 001's folder-tree picker (001_App/src/App/Views/FolderPickerDialog.2.xaml),
// reading the session as AppHost.Manager: its folders are the session's ComponentInfo, and its node, 001's
// FolderNode, is this part's ComponentNode, which keeps the folders' Guid ids.
global using FolderPickerDialog = App.Views.FolderPickerDialog;
global using AppHost = AppDialogs;
global using DirectoryItem = ComponentInfo;
global using FolderNode = App.Network.ComponentNode;
// A route of the routing table is 001's RndisSettings (its LAN/WAN interface, address and mask), checked by the
// router configurator's IP helpers, which that class calls AddressHelper.
global using AdapterEntry = App.Firewall.RndisSettings;
global using AddressHelper = NetworkHelper;
// KeyStore keys a chunked message by its sender's id and its number: the identity IdentityComparer compares.
global using KeyComparer = IdentityComparer;
global using DeviceIdentity = ChunkedMessage;

/// <summary>
/// The base of the router configurator's pages (SettingsWindow): a page shown in the main window's frame,
/// as the Control Center's tab host ModernTabPage is a UserControl.
/// </summary>
internal class cy : System.Windows.Controls.UserControl
{
}

/// <summary>
/// A time zone the router knows, by its number: the number is sent to the router, compared with the
/// router's reply and written to the configuration file. The date-time section (DateTimeSettings) lists
/// them with whether the zone adjusts for daylight saving and their (hidden) names.
/// </summary>
internal sealed class RuleSettings
{
    public RuleSettings(int code, bool autoAdjustDst, string name)
    {
        Code = code;
        AutoAdjustDst = autoAdjustDst;
        Name = name;
    }

    public int Code { get; }

    public bool AutoAdjustDst { get; }

    public string Name { get; }
}

/// <summary>
/// One static address of the LAN interface.
/// </summary>
internal sealed class IpSubnetEntry
{
    public string IpAddress { get; set; }

    public string SubnetMask { get; set; }
}
