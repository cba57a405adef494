/*
 * Configures a router either over the LAN, through a UDP messenger, or for a USB-attached device,
 * by writing a configuration file built with ConfigXmlBuilder. A Discover broadcast fills the
 * router list. RequestConfiguration then sends Get requests, and HandlePacket, run on the
 * dispatcher, copies each response into the section sub-models while isUpdatingFromRouter stops
 * the Apply flags from being raised. Edits raise per-section Apply flags: a LAN apply sends one
 * Set message per raised flag, and a background thread waits for the matching Set responses to
 * clear them before it offers a reboot. Most visibility getters combine IsUSB, the login name and
 * the selected router's firmware build, protocol level and capability bits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using App.Network;
using ZENSATIA.Common;
using LegacyRouterConfigurator.APIClient;

/// <summary>
/// Incoming packets are handed to the dispatcher before they touch any state, so packet handlers
/// and property setters run on the UI thread. Outside the UI thread, the apply-wait thread only
/// reads HasApplyPending, and the folder request touches UI-bound flags only through BeginInvoke.
/// IDataErrorInfo is implemented only to validate the login name.
/// </summary>
internal sealed class RouterSettingsViewModel : INotifyPropertyChanged, IDataErrorInfo
{
    /// <summary>
    /// API client taken from the session at construction. It is passed to ServiceHolder for the
    /// folder tree and to ServiceHolder3 for LAN and USB device registration.
    /// </summary>
    private IEntityFactory entityFactory;
    /// <summary>
    /// Created once in the constructor. It is reset before discovery and before each configuration
    /// request. Its protocol version, set from the router's firmware build, decides the shape of
    /// every authenticated message built by CreateAuthMessage.
    /// </summary>
    private UdpMessenger transport;
    private Dispatcher dispatcher;
    /// <summary>
    /// Background thread started at the end of ApplyLanConfiguration that polls HasApplyPending.
    /// StopApplyThread aborts it when ResetState runs for another request.
    /// </summary>
    private Thread applyThread;
    /// <summary>
    /// Set to null at the start of each LAN apply. ShowApplyResult shows it in place of the
    /// no-change message when it is non-empty and nothing was sent.
    /// </summary>
    private string applyErrorMessage;
    private ObservableCollection<RouterInfo> allRoutersShortDescriptions;
    /// <summary>
    /// Target path for SaveUsbConfiguration. The setter raises no notification, so it must be
    /// assigned before a USB apply rather than bound for display.
    /// </summary>
    private string ubiquityRouterConfigFile;
    /// <summary>
    /// Almost every visibility getter starts with this flag: on USB, most router capability and
    /// firmware checks are skipped because no RouterInfo is needed.
    /// </summary>
    private bool isUsb;
    private RouterInfo selectedRouter;
    private Guid guid;
    private bool rebooted;
    /// <summary>
    /// Starts as the same table string that IsAdmin compares against and that heads the Users list,
    /// so a fresh instance reports IsAdmin as true until a different name is entered.
    /// </summary>
    private string username = StringTable.Get(-74259828);
    private string password;
    /// <summary>
    /// The two account names offered as targets of a password change. Its first entry is the
    /// default login name.
    /// </summary>
    private List<string> users = new List<string>() { StringTable.Get(-74259828), StringTable.Get(-74259840) };
    private string usernameToUpdate = StringTable.Get(-74259828);
    private string newPassword;
    private string confirmPassword;
    /// <summary>
    /// Read from application config at construction: a stored value of 1 means true, and a missing
    /// key defaults to 0. The NoEncryptionSupport setter writes the choice back and passes it to
    /// the transport.
    /// </summary>
    private bool noEncryptionSupport = AppConfig.Instance.GetInt(StringTable.Get(-74259785), 0) == 1;
    /// <summary>
    /// Registration token returned by the web API. It is sent to the router by SendAccessServers or
    /// embedded in the USB file by RegisterUsbDevice, and ResetConfiguration clears it so an
    /// earlier registration's token is not reused.
    /// </summary>
    private byte[] authBlob;
    /// <summary>
    /// Kept from the registration response until the SetCertificate acknowledgement arrives,
    /// because the list is sent in a second step after the certificate on private servers.
    /// </summary>
    private IReadOnlyList<string> accessServerAddresses;
    /// <summary>
    /// Each Apply flag below marks a section as edited and not yet confirmed. On the LAN path the
    /// matching Set response clears it; on the USB path it is cleared as soon as the section is
    /// added to the builder.
    /// </summary>
    private bool applyPassword;
    private bool applyLan;
    private bool applyVpn;
    private bool applyExportConnectionLog;
    private bool applyInternetSharing;
    private bool applyWan;
    private bool applyWiFi;
    private bool applyOptions;
    private bool applySerialPort;
    private bool applyRoutingMode;
    private bool applyDomain;
    private bool applyModem;
    private bool applyDnat;
    private bool applyDateTime;
    private RelayCommand lanLoginCommand;
    private RelayCommand applyLanConfigurationCommand;
    private RelayCommand applyUsbConfigurationCommand;
    private RelayCommand selectRegistrationInitialFolderCommand;
    public HostnameViewModel SystemSettingsHost;
    public BindingSettings WebServerHost;
    public WanSettings WanHost;
    public LanSettingsViewModel LanHost;
    public WiFiConfigurationViewModel WiFiHost;
    public StaticIpPoolViewModel VpnHost;
    public InternetSharingSettings InternetSharingHost;
    public ExportConnectionLogModel ExportLogHost;
    public RoutingModeModel RoutingHost;
    public PortForwardingViewModel DnatHost;
    public ModemSettingsViewModel ModemHost;
    public ModemMonitor ModemStatusHost;
    private ForcePortModel forcePortViewModel;
    private DateTimeConfigurationViewModel dateTimeConfiguration;
    /// <summary>
    /// Key into ConnectionModeOptions, which BuildModeOptions fills with keys 0 to 3 depending on
    /// modem support. It is sent to the router as a single byte.
    /// </summary>
    private int connectionMode;
    private Dictionary<int, string> connectionModeOptions;
    /// <summary>
    /// Starts at 1, and ResetConfiguration restores 1 rather than 0. Key 1 is always present in
    /// ConnectivityModeOptions.
    /// </summary>
    private int connectivityMode = 1;
    private Dictionary<int, string> connectivityModeOptions;
    private int serialPortMode;
    private int mpiAddress;
    private int maxFdl;
    /// <summary>
    /// 0 means no proxy: CanEditProxy is then false and a third table string is sent. The values 1
    /// and 2 map to two fixed proxy type strings in both directions of the protocol.
    /// </summary>
    private int comboProxyType;
    private string proxyAddress;
    private string proxyPort;
    private string proxyUsername;
    private string proxyPassword;
    /// <summary>
    /// Mirrors into ApplyDomain through its setter, so ticking it requests device registration on
    /// the next apply.
    /// </summary>
    private bool lanGenerateIdentity;
    private string registrationInitialName;
    private ComponentInfo registrationInitialFolder;
    private bool isDirectoryFoldersRequesting;
    /// <summary>
    /// True only while HandlePacket copies a Get response into properties. Setters such as
    /// ConnectionMode raise Apply flags as a side effect, and the guarded Apply setters ignore
    /// writes while this is set, so loaded values do not look like user edits. Each handler that
    /// sets it clears it in a finally block.
    /// </summary>
    private bool isUpdatingFromRouter;
    private RelayCommand requestConfigurationCommand;
    private RelayCommand rebootCommand;
    /// <summary>
    /// Created fresh at each USB apply. RegisterUsbDevice adds the certificate to it, and
    /// SaveUsbConfiguration writes it to UbiquityRouterConfigFile.
    /// </summary>
    private ConfigXmlBuilder configBuilder;

    /// <summary>
    /// Each sub-model is built with this object as its owner. The messenger is built with the
    /// encryption choice read from config and an empty Guid, and the packet handler is attached
    /// before any send can occur.
    /// </summary>
    public RouterSettingsViewModel(Dispatcher dispatcher)
    {
        this.SystemSettingsHost = new HostnameViewModel(this);
        this.WebServerHost = new BindingSettings(this);
        this.WanHost = new WanSettings(this);
        this.LanHost = new LanSettingsViewModel(this);
        this.WiFiHost = new WiFiConfigurationViewModel(this);
        // Re-raises one of this object's notifications, the same name that ApplyWiFi raises,
        // whenever the WiFi sub-model reports a particular property change, so bindings that
        // depend on the WiFi mode refresh.
        this.WiFiHost.PropertyChanged += this.OnWiFiConfigurationPropertyChanged;
        this.VpnHost = new StaticIpPoolViewModel(this);
        this.InternetSharingHost = new InternetSharingSettings(this);
        this.ExportLogHost = new ExportConnectionLogModel(this);
        this.RoutingHost = new RoutingModeModel(this);
        this.DnatHost = new PortForwardingViewModel(this);
        this.ModemHost = new ModemSettingsViewModel(this);
        this.ModemStatusHost = new ModemMonitor(this);
        this.forcePortViewModel = new ForcePortModel(this);
        this.dateTimeConfiguration = new DateTimeConfigurationViewModel(this);

        this.transport = new UdpMessenger(this.NoEncryptionSupport, default(Guid));
        // Responses to every request sent through SendCommand come back through this handler on
        // the messenger's thread.
        this.transport.AddMessageHandler(new PacketHandler(this.OnPacketReceived));

        // OnPacketReceived queues each packet through this dispatcher, so HandlePacket always runs
        // on its thread.
        this.dispatcher = dispatcher;
        this.entityFactory = AppDialogs.Session.GetApiClient();
    }

    private void OnWiFiConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only one property of the WiFi model is relayed. Other changes on it raise nothing here.
        if (e.PropertyName == StringTable.Get(-74283173))
        {
            this.NotifyPropertyChanged(StringTable.Get(-74259881));
        }
    }

    /// <summary>
    /// Resets every sub-model, then sets the scalar values through their properties so that
    /// bindings receive notifications. Several of those setters raise an Apply flag as a side
    /// effect, so each group ends by clearing its flag afterwards.
    /// </summary>
    private void ResetConfiguration()
    {
        this.SystemSettings.Reset();
        this.WebServerSettings.ResetBindings();
        this.WANConfiguration.ResetSettings();
        this.LANConfiguration.Reset();
        this.WiFiConfiguration.DisableAndReset();
        this.RoutingModeConfiguration.Reset();
        this.ModemConfiguration.ResetToDefaults();
        this.ModemStatus.Reset();
        this.ForcePortViewModel.Reset();
        this.VPNConfiguration.ResetState();
        this.DNATConfiguration.Reset();
        this.DateTimeConfiguration.Reset();
        this.InternetSharingConfiguration.Reset();

        // ConnectionMode, ConnectivityMode, ComboProxyType and the proxy setters each set
        // ApplyOptions to true. The ApplyOptions = false line must therefore stay after all of
        // them, or a fresh state would report changes pending.
        this.ConnectionMode = 0;
        this.ConnectivityMode = 1;
        this.ComboProxyType = 0;
        this.ProxyAddress = string.Empty;
        this.ProxyPort = string.Empty;
        this.ProxyUsername = string.Empty;
        this.ProxyPassword = string.Empty;
        this.ApplyOptions = false;

        // The three serial setters raise ApplySerialPort, which is cleared again at the end of
        // this group.
        this.SerialPortMode = 0;
        this.MPIAddress = 0;
        this.MaxFDL = 0;
        this.ApplySerialPort = false;

        // The password target returns to the logged-in account. Clearing NewPassword sets
        // ApplyPassword through its setter, so ApplyPassword = false has to come last.
        this.UsernameToUpdate = this.Username;
        this.NewPassword = string.Empty;
        this.ConfirmPassword = string.Empty;
        this.ApplyPassword = false;

        // Unticking LANGenerateIdentity already writes false to ApplyDomain. The explicit clear
        // below repeats it after the name and folder are emptied.
        this.LANGenerateIdentity = false;
        this.RegistrationInitialName = string.Empty;
        this.RegistrationInitialFolder = null;
        this.ApplyDomain = false;

        // Dropping the token ensures that a later SendAccessServers cannot reuse one issued for a
        // previously selected router.
        this.authBlob = null;
        this.ExportConnectionLogConfiguration.Reset();
    }

    /// <summary>
    /// Created on first access. The login command clears it before each broadcast, and
    /// DiscoverResponse removes and re-adds entries keyed by router id, so each router appears
    /// once.
    /// </summary>
    public ObservableCollection<RouterInfo> AllRoutersShortDescriptions
    {
        get
        {
            if (this.allRoutersShortDescriptions == null)
            {
                this.allRoutersShortDescriptions = new ObservableCollection<RouterInfo>();
            }
            return this.allRoutersShortDescriptions;
        }
    }

    public string UbiquityRouterConfigFile
    {
        get
        {
            return this.ubiquityRouterConfigFile;
        }
        set
        {
            this.ubiquityRouterConfigFile = value;
        }
    }

    /// <summary>
    /// Raises a long list of names because nearly every availability getter and visibility getter
    /// begins with IsUSB and has to be re-evaluated when the mode switches.
    /// </summary>
    public bool IsUSB
    {
        get
        {
            return this.isUsb;
        }
        set
        {
            this.isUsb = value;
            this.NotifyPropertyChanged(new string[]
            {
                StringTable.Get(-74284393),
                StringTable.Get(-74259845),
                StringTable.Get(-74259948),
                StringTable.Get(-74259920),
                StringTable.Get(-74260015),
                StringTable.Get(-74259982),
                StringTable.Get(-74260075),
                StringTable.Get(-74260043),
                StringTable.Get(-74260139),
                StringTable.Get(-74260118),
                StringTable.Get(-74260213),
                StringTable.Get(-74260187),
                StringTable.Get(-74260233),
                StringTable.Get(-74260344),
                StringTable.Get(-74260320),
                StringTable.Get(-74260357),
                StringTable.Get(-74260381),
                StringTable.Get(-74260438),
                StringTable.Get(-74259881),
                StringTable.Get(-74258494)
            });
        }
    }

    /// <summary>
    /// Example: on USB with ApplyWiFi false, WiFi can be shared. Once WiFi is being edited, or on
    /// the LAN, it can only be shared if the WiFi model is in access point mode. ApplyWiFi uses a
    /// false result here to switch sharing over WiFi off.
    /// </summary>
    public bool IsWiFiAvailableForICS
    {
        get
        {
            return (this.IsUSB && !this.ApplyWiFi) || this.WiFiConfiguration.IsModeAccessPoint;
        }
    }

    /// <summary>
    /// True for USB, when no router is selected, for firmware build 1009 or later, or at a protocol
    /// level of at least DataRoamingMinLevel. Example: build 1006 below that level gives false.
    /// </summary>
    public bool IsDataRoamingAvailable
    {
        get
        {
            return this.IsUSB || this.SelectedRouter == null || this.SelectedRouter.FirmwareBuild >= 1009 || this.SelectedRouter.GetProtocolLevel() >= FirmwareLimits.DataRoamingMinLevel;
        }
    }

    /// <summary>
    /// Uses build 1006 as its only threshold, with no protocol level alternative, so build 1005
    /// always gives false on the LAN.
    /// </summary>
    public bool IsServiceCenterAvailable
    {
        get
        {
            return this.IsUSB || this.SelectedRouter == null || this.SelectedRouter.FirmwareBuild >= 1006;
        }
    }

    /// <summary>
    /// Assigned by DiscoverResponse for the first router found and by the UI afterwards. The setter
    /// raises every visibility name that reads firmware, protocol level or capabilities from the
    /// router.
    /// </summary>
    public RouterInfo SelectedRouter
    {
        get
        {
            return this.selectedRouter;
        }
        set
        {
            this.selectedRouter = value;
            this.NotifyPropertyChanged(new string[]
            {
                StringTable.Get(-74284405),
                StringTable.Get(-74260015),
                StringTable.Get(-74259982),
                StringTable.Get(-74259845),
                StringTable.Get(-74259948),
                StringTable.Get(-74259920),
                StringTable.Get(-74260075),
                StringTable.Get(-74260043),
                StringTable.Get(-74260139),
                StringTable.Get(-74260118),
                StringTable.Get(-74260213),
                StringTable.Get(-74260187),
                StringTable.Get(-74260233),
                StringTable.Get(-74260344),
                StringTable.Get(-74260320),
                StringTable.Get(-74260357),
                StringTable.Get(-74260381),
                StringTable.Get(-74260438),
                StringTable.Get(-74258494),
                StringTable.Get(-74258533)
            });
        }
    }

    public Guid Guid
    {
        get
        {
            return this.guid;
        }
        set
        {
            this.guid = value;
            this.NotifyPropertyChanged(StringTable.Get(-74258525));
        }
    }

    /// <summary>
    /// In this class, only the RebootResponse handler sets it, after the router acknowledges a
    /// reboot.
    /// </summary>
    public bool Rebooted
    {
        get
        {
            return this.rebooted;
        }
        set
        {
            this.rebooted = value;
            this.NotifyPropertyChanged(StringTable.Get(-74276394));
        }
    }

    /// <summary>
    /// The login name is sent in clear in credentials messages. Changing it re-evaluates IsAdmin
    /// and all admin-dependent visibility, and the IDataErrorInfo indexer flags an empty value.
    /// </summary>
    public string Username
    {
        get
        {
            return this.username;
        }
        set
        {
            this.username = value;
            this.NotifyPropertyChanged(new string[]
            {
                StringTable.Get(-74257894),
                StringTable.Get(-74258602),
                StringTable.Get(-74259845),
                StringTable.Get(-74260075),
                StringTable.Get(-74260043),
                StringTable.Get(-74260139),
                StringTable.Get(-74260118),
                StringTable.Get(-74260213),
                StringTable.Get(-74260187),
                StringTable.Get(-74260233),
                StringTable.Get(-74260344),
                StringTable.Get(-74260320),
                StringTable.Get(-74260357),
                StringTable.Get(-74260381),
                StringTable.Get(-74260438),
                StringTable.Get(-74258533)
            });
        }
    }

    /// <summary>
    /// Compares against the same table string used as the default login and the first Users entry.
    /// Many visibility getters and RequestConfiguration's choice of requests depend on it.
    /// </summary>
    public bool IsAdmin
    {
        get
        {
            return this.Username == StringTable.Get(-74259828);
        }
    }

    /// <summary>
    /// Holds the entered value. CreateCredentialsMessage sends only its SHA-1 hash. A successful
    /// SetPasswordResponse for the logged-in account replaces it, so later credentials use the new
    /// password.
    /// </summary>
    public string Password
    {
        get
        {
            return this.password;
        }
        set
        {
            this.password = value;
            this.NotifyPropertyChanged(StringTable.Get(-74257907));
            this.NotifyPropertyChanged(StringTable.Get(-74258616));
        }
    }

    public bool PasswordNonEmpty
    {
        get
        {
            return !string.IsNullOrEmpty(this.Password);
        }
    }

    public List<string> Users
    {
        get
        {
            return this.users;
        }
    }

    public string UsernameToUpdate
    {
        get
        {
            return this.usernameToUpdate;
        }
        set
        {
            this.usernameToUpdate = value;
            this.NotifyPropertyChanged(StringTable.Get(-74258573));
        }
    }

    /// <summary>
    /// Any edit, including clearing the box, sets ApplyPassword. This activates the validation
    /// getters below, which all return false while ApplyPassword is unset, and the setter then
    /// raises each of them.
    /// </summary>
    public string NewPassword
    {
        get
        {
            return this.newPassword;
        }
        set
        {
            this.newPassword = value;
            this.ApplyPassword = true;
            this.NotifyPropertyChanged(StringTable.Get(-74258662));
            this.NotifyPropertyChanged(StringTable.Get(-74258680));
            this.NotifyPropertyChanged(StringTable.Get(-74258638));
            this.NotifyPropertyChanged(StringTable.Get(-74258721));
            this.NotifyPropertyChanged(StringTable.Get(-74258746));
            this.NotifyPropertyChanged(StringTable.Get(-74258708));
            this.NotifyPropertyChanged(StringTable.Get(-74258815));
        }
    }

    public string ConfirmPassword
    {
        get
        {
            return this.confirmPassword;
        }
        set
        {
            this.confirmPassword = value;
            this.NotifyPropertyChanged(StringTable.Get(-74258781));
            this.NotifyPropertyChanged(StringTable.Get(-74258680));
            this.NotifyPropertyChanged(StringTable.Get(-74258638));
        }
    }

    /// <summary>
    /// Null and empty count as equal here: NewPassword null with ConfirmPassword "" gives true,
    /// whereas the plain == comparison alone would give false.
    /// </summary>
    public bool PasswordsMatch
    {
        get
        {
            return (string.IsNullOrEmpty(this.ConfirmPassword) && string.IsNullOrEmpty(this.NewPassword)) || this.ConfirmPassword == this.NewPassword;
        }
    }

    public bool NewPasswordEmpty
    {
        get
        {
            return this.ApplyPassword && string.IsNullOrEmpty(this.NewPassword);
        }
    }

    /// <summary>
    /// Requires at least 8 characters while a password change is pending. Example: "abcdefg" (7)
    /// gives false, and "abcdefgh" gives true.
    /// </summary>
    public bool NewPasswordMinChars
    {
        get
        {
            return this.ApplyPassword && !string.IsNullOrEmpty(this.NewPassword) && this.NewPassword.Length >= 8;
        }
    }

    public bool NewPasswordCompliantWithStrengthPolicy
    {
        get
        {
            return this.ApplyPassword && !string.IsNullOrEmpty(this.NewPassword) && PasswordValidator.HasComplexity(this.NewPassword);
        }
    }

    /// <summary>
    /// Checks, in order, for an empty value, a length under 8, and complexity. Complexity failures
    /// are reported only on USB, on firmware build 1009 or later, or at PasswordPolicyMinLevel, so
    /// older routers accept a long weak password. With ApplyPassword unset this yields the length
    /// message, because NewPasswordMinChars is then false. ApplyLanConfiguration reads it only when
    /// ApplyPassword is set.
    /// </summary>
    public string NewPasswordErrorMessage
    {
        get
        {
            if (this.NewPasswordEmpty)
            {
                return StringTable.Get(-74258867);
            }
            if (!this.NewPasswordMinChars)
            {
                return StringTable.Get(-74258840);
            }
            if (!this.NewPasswordCompliantWithStrengthPolicy)
            {
                if (this.IsUSB || this.SelectedRouter.FirmwareBuild >= 1009 || this.SelectedRouter.GetProtocolLevel() >= FirmwareLimits.PasswordPolicyMinLevel)
                {
                    return StringTable.Get(-74258894);
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// The setter updates the live messenger at once and persists the choice as one of two table
    /// strings under the same config key the field initializer reads.
    /// </summary>
    public bool NoEncryptionSupport
    {
        get
        {
            return this.noEncryptionSupport;
        }
        set
        {
            this.noEncryptionSupport = value;
            this.NotifyPropertyChanged(StringTable.Get(-74259030));

            this.transport.SetNoEncryptionSupport(value);
            AppConfig.Instance.SetValue(StringTable.Get(-74259785), this.noEncryptionSupport ? StringTable.Get(-74259120) : StringTable.Get(-74281965));
        }
    }

    /// <summary>
    /// On the LAN this needs a selected router that reported itself enabled. Callers that
    /// dereference SelectedRouter after this check with &amp;&amp; only do so when it is non-null.
    /// </summary>
    public bool IsConfigurationVisibleForAdmin
    {
        get
        {
            return (this.IsUSB || (this.SelectedRouter != null && this.selectedRouter.IsEnabled)) && this.IsAdmin;
        }
    }

    /// <summary>
    /// Differs from IsRouterInitializedOrAdmin only for a disabled router. Example: with a disabled
    /// router and an admin login this is false, while the other property is true.
    /// </summary>
    public bool IsRouterInitializedOrNotAdmin
    {
        get
        {
            return this.IsUSB || (this.SelectedRouter != null && (this.selectedRouter.IsEnabled || !this.IsAdmin));
        }
    }

    public bool IsRouterInitializedOrAdmin
    {
        get
        {
            return this.IsUSB || (this.SelectedRouter != null && (this.selectedRouter.IsEnabled || this.IsAdmin));
        }
    }

    /// <summary>
    /// Never true on USB. It needs an enabled router with build 1009 or later or a protocol level
    /// of at least DateTimeMinLevel. For a non-admin login, the version parsed from Description
    /// must also be at least MinimumVersion, because the first clause then reduces to that
    /// comparison.
    /// </summary>
    public bool IsDateTimeVisibleViaLanDiscovery
    {
        get
        {
            return !this.IsUSB &&
                   (this.IsAdmin ||
                    this.SelectedRouter == null || !this.SelectedRouter.IsEnabled || !(ZENSATIAVersion.Parse(this.SelectedRouter.Description) < VersionInfo.MinimumVersion)) &&
                    this.SelectedRouter != null && this.SelectedRouter.IsEnabled && (this.SelectedRouter.FirmwareBuild >= 1009 || !(this.SelectedRouter.GetProtocolLevel() < FirmwareLimits.DateTimeMinLevel));
        }
    }

    public bool IsTimeZoneVisible
    {
        get
        {
            return this.IsUSB || this.IsDateTimeVisibleViaLanDiscovery;
        }
    }

    /// <summary>
    /// Needs an admin login, an enabled router reached directly, and a Description version at or
    /// above MaximumVersion. The comparison is against MaximumVersion, not MinimumVersion.
    /// </summary>
    public bool IsLocalNTPServerInterfacesVisibleViaLanDiscovery
    {
        get
        {
            return this.IsAdmin && this.SelectedRouter != null && this.SelectedRouter.IsEnabled && this.SelectedRouter.IsDirectConnection && ZENSATIAVersion.Parse(this.SelectedRouter.Description) >= VersionInfo.MaximumVersion;
        }
    }

    public bool IsLocalNTPServerInterfacesVisible
    {
        get
        {
            return (this.IsAdmin && this.IsUSB) || this.IsLocalNTPServerInterfacesVisibleViaLanDiscovery;
        }
    }

    /// <summary>
    /// Uses a strict greater-than against UserPasswordMinLevel, unlike the other protocol level
    /// checks, which use greater-or-equal. A router at exactly that level therefore needs build
    /// 1009 or later.
    /// </summary>
    public bool CanRouterUserPasswordBeSetByAdmin
    {
        get
        {
            return this.IsAdmin && (this.IsUSB || this.SelectedRouter != null && (this.SelectedRouter.FirmwareBuild >= 1009 || this.SelectedRouter.GetProtocolLevel() > FirmwareLimits.UserPasswordMinLevel));
        }
    }

    /// <summary>
    /// Unlike the other Apply setters, this one is not guarded by isUpdatingFromRouter. Like them,
    /// it raises the name that every Apply setter raises.
    /// </summary>
    public bool ApplyPassword
    {
        get
        {
            return this.applyPassword;
        }
        set
        {
            this.applyPassword = value;
            this.NotifyPropertyChanged(StringTable.Get(-74259128));
            this.NotifyPropertyChanged(StringTable.Get(-74258680));
        }
    }

    /// <summary>
    /// Writes made while a Get response is being copied are ignored, so loading the LAN interface
    /// cannot raise this flag. The same guard appears on each Apply setter below.
    /// </summary>
    public bool ApplyLan
    {
        get
        {
            return this.applyLan;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyLan = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259084));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    /// <summary>
    /// Gated on the router's SupportsVpn property, while ICS, routing and DNAT use HasVpnFeature().
    /// SelectedRouter is dereferenced only after IsConfigurationVisibleForAdmin has proved it
    /// non-null on the LAN.
    /// </summary>
    public bool IsVpnConfigurationVisible
    {
        get
        {
            return this.IsConfigurationVisibleForAdmin && (this.IsUSB || this.SelectedRouter.SupportsVpn);
        }
    }

    public bool ApplyVPN
    {
        get
        {
            return this.applyVpn;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyVpn = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259097));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool ApplyExportConnectionLog
    {
        get
        {
            return this.applyExportConnectionLog;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyExportConnectionLog = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259178));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool IsIcsConfigurationVisible
    {
        get
        {
            return this.IsConfigurationVisibleForAdmin && (this.IsUSB || this.SelectedRouter.HasVpnFeature());
        }
    }

    public bool ApplyInternetSharing
    {
        get
        {
            return this.applyInternetSharing;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyInternetSharing = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259143));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool ApplyWan
    {
        get
        {
            return this.applyWan;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyWan = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259236));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    /// <summary>
    /// After any change, sharing over WiFi is switched off when WiFi is no longer usable for
    /// sharing. Example: on USB, raising this flag while the WiFi model is not in access point mode
    /// makes IsWiFiAvailableForICS false, so WiFiEnabled becomes false.
    /// </summary>
    public bool ApplyWiFi
    {
        get
        {
            return this.applyWiFi;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyWiFi = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259249));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
                this.NotifyPropertyChanged(StringTable.Get(-74259881));

                if (!this.IsWiFiAvailableForICS)
                {
                    this.InternetSharingHost.WiFiEnabled = false;
                }
            }
        }
    }

    public bool IsAvailabilityModeConfigurationVisible
    {
        get
        {
            return this.IsConfigurationVisibleForAdmin && (this.IsUSB || this.SelectedRouter.SupportsVpn);
        }
    }

    /// <summary>
    /// Used by the USB apply, which writes options and date/time as one block. Reading it gives
    /// true if either flag is set, and writing it sets both.
    /// </summary>
    public bool ApplyOptionsAndDateTime
    {
        get
        {
            return this.ApplyOptions || this.ApplyDateTime;
        }
        set
        {
            this.ApplyOptions = value;
            this.ApplyDateTime = value;
        }
    }

    /// <summary>
    /// Also raises one name shared with ApplyDateTime, so bindings to the combined options and
    /// date/time state refresh.
    /// </summary>
    public bool ApplyOptions
    {
        get
        {
            return this.applyOptions;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyOptions = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259201));
                this.NotifyPropertyChanged(StringTable.Get(-74259222));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool ApplySerialPort
    {
        get
        {
            return this.applySerialPort;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applySerialPort = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259316));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool IsRoutingRulesConfigurationVisible
    {
        get
        {
            return this.IsConfigurationVisibleForAdmin && (this.IsUSB || this.SelectedRouter.HasVpnFeature());
        }
    }

    public bool ApplyRoutingMode
    {
        get
        {
            return this.applyRoutingMode;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyRoutingMode = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259274));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool ApplyDomain
    {
        get
        {
            return this.applyDomain;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyDomain = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259295));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool ApplyModem
    {
        get
        {
            return this.applyModem;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyModem = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259377));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool IsDNatConfigurationVisible
    {
        get
        {
            return this.IsConfigurationVisibleForAdmin && (this.IsUSB || this.SelectedRouter.HasVpnFeature());
        }
    }

    public bool IsHostnameConfigurationsVisible
    {
        get
        {
            // Tests a single capability bit. A router without the Hostname bit hides the section
            // even for an admin login.
            return this.IsConfigurationVisibleForAdmin && (this.IsUSB || (this.SelectedRouter.GetCapabilities() & DeviceCapabilities.Hostname) == DeviceCapabilities.Hostname);
        }
    }

    public bool IsWebServerBindingConfigurationsVisible
    {
        get
        {
            return this.IsConfigurationVisibleForAdmin && (this.IsUSB || (this.SelectedRouter.GetCapabilities() & DeviceCapabilities.WebServerBinding) == DeviceCapabilities.WebServerBinding);
        }
    }

    public bool IsSupportedTimeSynchronizationModeViaLanDiscovery
    {
        get
        {
            // Needs an enabled router with the TimeSynchronization bit. Non-admin logins also need
            // a Description version of at least MinimumVersion.
            return this.SelectedRouter != null && this.SelectedRouter.IsEnabled && (this.SelectedRouter.GetCapabilities() & DeviceCapabilities.TimeSynchronization) == DeviceCapabilities.TimeSynchronization &&
                   (this.IsAdmin || ZENSATIAVersion.Parse(this.SelectedRouter.Description) >= VersionInfo.MinimumVersion);
        }
    }

    public bool IsAPNAutomaticConfigurationVisible
    {
        get
        {
            // On the LAN, a null router hides the section. Otherwise the ApnAutomaticConfiguration
            // bit decides.
            return this.IsUSB ||
                    (this.SelectedRouter != null && (this.SelectedRouter.GetCapabilities() & DeviceCapabilities.ApnAutomaticConfiguration) == DeviceCapabilities.ApnAutomaticConfiguration);
        }
    }

    public bool ApplyDNAT
    {
        get
        {
            return this.applyDnat;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyDnat = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259332));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    public bool ApplyDateTime
    {
        get
        {
            return this.applyDateTime;
        }
        set
        {
            if (!this.isUpdatingFromRouter)
            {
                this.applyDateTime = value;
                this.NotifyPropertyChanged(StringTable.Get(-74259348));
                this.NotifyPropertyChanged(StringTable.Get(-74259222));
                this.NotifyPropertyChanged(StringTable.Get(-74258680));
            }
        }
    }

    /// <summary>
    /// Polled by WaitForApplyThenRun and checked at the start of ApplyLanConfiguration. A pending
    /// password counts only if it would pass validation: it must match, be non-empty, have at least
    /// 8 characters, and either be complex or target an old LAN router. Example: ApplyPassword set
    /// with NewPassword "abc" does not count as pending.
    /// </summary>
    public bool HasApplyPending
    {
        get
        {
            return this.ApplyLan || this.ApplyInternetSharing || this.ApplyWan || this.ApplyWiFi ||
                   this.ApplyOptions || this.ApplySerialPort || this.ApplyRoutingMode || this.ApplyDomain ||
                   this.ApplyModem || this.ApplyVPN || this.ApplyExportConnectionLog || this.ApplyDNAT || this.ApplyDateTime ||
                   (this.ApplyPassword && this.PasswordsMatch && !this.NewPasswordEmpty && this.NewPasswordMinChars &&
                    (this.NewPasswordCompliantWithStrengthPolicy || !this.IsUSB && this.SelectedRouter.FirmwareBuild < 1009 && this.SelectedRouter.GetProtocolLevel() < FirmwareLimits.PasswordPolicyMinLevel));
        }
    }

    public ICommand LanLoginCommand
    {
        get
        {
            if (this.lanLoginCommand == null)
            {
                // Resets the messenger and the router list, then broadcasts Discover with the
                // login name and password hash. Each router that answers arrives later as a
                // DiscoverResponse. Exceptions from the send are discarded.
                this.lanLoginCommand = new RelayCommand(delegate (object parameter)
                {
                    try
                    {
                        this.transport.Reset();
                        this.AllRoutersShortDescriptions.Clear();
                        this.SendCommand(UdpMessenger.GetBroadcastId(), MessageType.Discover, this.CreateCredentialsMessage());
                    }
                    catch
                    {
                    }
                }, delegate (object parameter)
                {
                    return true;
                });
            }

            return this.lanLoginCommand;
        }
    }

    public ICommand ApplyLANConfigurationCommand
    {
        get
        {
            if (this.applyLanConfigurationCommand == null)
            {
                this.applyLanConfigurationCommand = new RelayCommand(delegate (object parameter)
                {
                    this.ApplyLanConfiguration();
                }, delegate (object parameter)
                {
                    return true;
                });
            }

            return this.applyLanConfigurationCommand;
        }
    }

    public ICommand ApplyUSBConfigurationCommand
    {
        get
        {
            if (this.applyUsbConfigurationCommand == null)
            {
                this.applyUsbConfigurationCommand = new RelayCommand(delegate (object parameter)
                {
                    this.ApplyUsbConfiguration();
                }, delegate (object parameter)
                {
                    return true;
                });
            }

            return this.applyUsbConfigurationCommand;
        }
    }

    public RelayCommand SelectRegistrationInitialFolderCommand
    {
        get
        {
            if (this.selectRegistrationInitialFolderCommand == null)
            {
                this.selectRegistrationInitialFolderCommand = new RelayCommand(delegate (object parameter)
                {
                    // Runs on the thread pool because SelectRegistrationFolder makes a blocking
                    // API call. It marshals its own UI updates back through BeginInvoke.
                    Task.Run(new Action(this.SelectRegistrationFolder));
                }, delegate (object parameter)
                {
                    return true;
                });
            }

            return this.selectRegistrationInitialFolderCommand;
        }
    }

    /// <summary>
    /// The section accessors below return the same objects as the public host fields, so bindings
    /// may use either.
    /// </summary>
    public HostnameViewModel SystemSettings
    {
        get
        {
            return this.SystemSettingsHost;
        }
    }

    public BindingSettings WebServerSettings
    {
        get
        {
            return this.WebServerHost;
        }
    }

    public WanSettings WANConfiguration
    {
        get
        {
            return this.WanHost;
        }
    }

    public LanSettingsViewModel LANConfiguration
    {
        get
        {
            return this.LanHost;
        }
    }

    public WiFiConfigurationViewModel WiFiConfiguration
    {
        get
        {
            return this.WiFiHost;
        }
    }

    public StaticIpPoolViewModel VPNConfiguration
    {
        get
        {
            return this.VpnHost;
        }
    }

    public InternetSharingSettings InternetSharingConfiguration
    {
        get
        {
            return this.InternetSharingHost;
        }
    }

    public ExportConnectionLogModel ExportConnectionLogConfiguration
    {
        get
        {
            return this.ExportLogHost;
        }
    }

    public RoutingModeModel RoutingModeConfiguration
    {
        get
        {
            return this.RoutingHost;
        }
    }

    public PortForwardingViewModel DNATConfiguration
    {
        get
        {
            return this.DnatHost;
        }
    }

    public ModemSettingsViewModel ModemConfiguration
    {
        get
        {
            return this.ModemHost;
        }
    }

    public ModemMonitor ModemStatus
    {
        get
        {
            return this.ModemStatusHost;
        }
    }

    public ForcePortModel ForcePortViewModel
    {
        get
        {
            return this.forcePortViewModel;
        }
    }

    public DateTimeConfigurationViewModel DateTimeConfiguration
    {
        get
        {
            return this.dateTimeConfiguration;
        }
    }

    /// <summary>
    /// Setting the mode marks the options as edited. While a response is being loaded, the
    /// ApplyOptions write is ignored, so loading does not count as an edit.
    /// </summary>
    public int ConnectionMode
    {
        get
        {
            return this.connectionMode;
        }
        set
        {
            this.connectionMode = value;
            this.ApplyOptions = true;
            this.NotifyPropertyChanged(StringTable.Get(-74259432));
        }
    }

    /// <summary>
    /// Replaced as a whole by BuildModeOptions on each ResetState, and notified so bound combo
    /// boxes pick up the new keys.
    /// </summary>
    public Dictionary<int, string> ConnectionModeOptions
    {
        get
        {
            return this.connectionModeOptions;
        }
        set
        {
            this.connectionModeOptions = value;
            this.NotifyPropertyChanged(StringTable.Get(-74259451));
        }
    }

    public int ConnectivityMode
    {
        get
        {
            return this.connectivityMode;
        }
        set
        {
            this.connectivityMode = value;
            this.ApplyOptions = true;
            this.NotifyPropertyChanged(StringTable.Get(-74259415));
        }
    }

    public Dictionary<int, string> ConnectivityModeOptions
    {
        get
        {
            return this.connectivityModeOptions;
        }
        set
        {
            this.connectivityModeOptions = value;
            this.NotifyPropertyChanged(StringTable.Get(-74253360));
        }
    }

    public int SerialPortMode
    {
        get
        {
            return this.serialPortMode;
        }
        // Each serial setter raises ApplySerialPort. The second notification lets bindings that
        // depend on the mode, such as IsMPI, refresh.
        set
        {
            this.serialPortMode = value;
            this.ApplySerialPort = true;
            this.NotifyPropertyChanged(StringTable.Get(-74253326));
            this.NotifyPropertyChanged(StringTable.Get(-74253409));
        }
    }

    public int MPIAddress
    {
        get
        {
            return this.mpiAddress;
        }
        set
        {
            this.mpiAddress = value;
            this.ApplySerialPort = true;
            this.NotifyPropertyChanged(StringTable.Get(-74253421));
        }
    }

    public int MaxFDL
    {
        get
        {
            return this.maxFdl;
        }
        set
        {
            this.maxFdl = value;
            this.ApplySerialPort = true;
            this.NotifyPropertyChanged(StringTable.Get(-74253440));
        }
    }

    /// <summary>
    /// Mode 3 is the only value treated specially here.
    /// </summary>
    public bool IsMPI
    {
        get
        {
            return this.SerialPortMode == 3;
        }
    }

    public int ComboProxyType
    {
        get
        {
            return this.comboProxyType;
        }
        // Also raises a second name after the type changes, so bindings such as CanEditProxy
        // re-read their value.
        set
        {
            this.comboProxyType = value;
            this.ApplyOptions = true;
            this.NotifyPropertyChanged(StringTable.Get(-74253387));
            this.NotifyPropertyChanged(StringTable.Get(-74253474));
        }
    }

    public bool CanEditProxy
    {
        get
        {
            return this.comboProxyType != 0;
        }
    }

    public string ProxyAddress
    {
        get
        {
            return this.proxyAddress;
        }
        set
        {
            this.proxyAddress = value;
            this.ApplyOptions = true;
            this.NotifyPropertyChanged(StringTable.Get(-74282705));
        }
    }

    public string ProxyPort
    {
        get
        {
            return this.proxyPort;
        }
        set
        {
            this.proxyPort = value;
            this.ApplyOptions = true;
            this.NotifyPropertyChanged(StringTable.Get(-74282790));
        }
    }

    public string ProxyUsername
    {
        get
        {
            return this.proxyUsername;
        }
        set
        {
            this.proxyUsername = value;
            this.ApplyOptions = true;
            this.NotifyPropertyChanged(StringTable.Get(-74253491));
        }
    }

    public string ProxyPassword
    {
        get
        {
            return this.proxyPassword;
        }
        set
        {
            this.proxyPassword = value;
            this.ApplyOptions = true;
            this.NotifyPropertyChanged(StringTable.Get(-74282749));
        }
    }

    public bool LANGenerateIdentity
    {
        get
        {
            return this.lanGenerateIdentity;
        }
        // The checkbox drives ApplyDomain directly. Unticking it withdraws a pending registration,
        // and while a response is being loaded the ApplyDomain write is ignored.
        set
        {
            this.lanGenerateIdentity = value;
            this.ApplyDomain = this.lanGenerateIdentity;
            this.NotifyPropertyChanged(StringTable.Get(-74253447));
        }
    }

    public string RegistrationInitialName
    {
        get
        {
            return this.registrationInitialName;
        }
        set
        {
            this.registrationInitialName = value;
            this.NotifyPropertyChanged(StringTable.Get(-74253537));
        }
    }

    public ComponentInfo RegistrationInitialFolder
    {
        get
        {
            return this.registrationInitialFolder;
        }
        set
        {
            // Notifies only on change, and also raises the name behind
            // RegistrationInitialFolderPathDisplay so the shown path follows the selection.
            if (value != this.registrationInitialFolder)
            {
                this.registrationInitialFolder = value;
                this.NotifyPropertyChanged(StringTable.Get(-74253567));
                this.NotifyPropertyChanged(StringTable.Get(-74253535));
            }
        }
    }

    public string RegistrationInitialFolderPathDisplay
    {
        get
        {
            if (this.RegistrationInitialFolder == null)
            {
                return string.Empty;
            }
            // Starts from the session domain and appends a table separator and the folder path
            // only when the path is non-empty. Example: a root folder with an empty Path shows the
            // domain alone.
            return AppDialogs.Session.Domain + (!string.IsNullOrEmpty(this.RegistrationInitialFolder.Path) ? StringTable.Get(-74273691) + this.RegistrationInitialFolder.Path : string.Empty);
        }
    }

    public bool IsDirectoryFoldersRequesting
    {
        get
        {
            return this.isDirectoryFoldersRequesting;
        }
        set
        {
            // Notifies only on a real change. BeginFolderRequest and EndFolderRequest set it
            // through the dispatcher.
            if (this.isDirectoryFoldersRequesting != value)
            {
                this.isDirectoryFoldersRequesting = value;
                this.NotifyPropertyChanged(StringTable.Get(-74253580));
            }
        }
    }

    public string PremiumHMIVersionString
    {
        get
        {
            return LocalizationResources.AppResources.PremiumHMIName + StringTable.Get(-74253677);
        }
    }

    /// <summary>
    /// Runs on the messenger's thread. BeginInvoke queues the work without waiting, so packets are
    /// handled on the dispatcher in the order they were queued.
    /// </summary>
    private void OnPacketReceived(object sender, Packet packet)
    {
        this.dispatcher.BeginInvoke(new Action(delegate ()
        {
            this.HandlePacket(sender, packet);
        }), new object[0]);
    }

    /// <summary>
    /// Dispatches on the packet's Flags as a MessageType. Get responses check sizes, treat a status
    /// of 0 in Objects[0] as success, and copy fields under isUpdatingFromRouter. Set responses
    /// clear the matching Apply flag on status 0, which ends the apply wait. A non-zero status
    /// leaves the flag raised. Exceptions from casts or indexing are swallowed by each case.
    /// </summary>
    private void HandlePacket(object sender, Packet packet)
    {
        switch ((MessageType)packet.Flags)
        {
            case MessageType.GetSystemOptionsResponse:
                {
                    try
                    {
                        // Layout: Objects[0] is the status, [1] and [2] are the mode bytes, [3] is
                        // the forced port, [4] is the hostname and [5] to [7] are the web server
                        // bindings. Children[0] holds five proxy strings: type, address, port,
                        // user and password.
                        if (packet.Header.Objects.Count < 8 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if (packet.Header.Children[0].Objects.Count < 5)
                        {
                            return;
                        }
                        // A return inside the try still runs the finally block, so the loading
                        // flag never stays raised after an early exit.
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        this.isUpdatingFromRouter = true;
                        this.ConnectionMode = (byte)packet.Header.Objects[1];
                        this.ConnectivityMode = (byte)packet.Header.Objects[2];
                        this.ForcePortViewModel.ForcePort = (ushort)packet.Header.Objects[3];

                        // The reverse of the encoding in ApplyLanConfiguration: two known strings
                        // map to 1 and 2, and any other string, including the no-proxy string,
                        // maps to 0.
                        string proxyType = (string)packet.Header.Children[0].Objects[0];
                        if (proxyType == StringTable.Get(-74253694))
                        {
                            this.ComboProxyType = 1;
                        }
                        else if (proxyType == StringTable.Get(-74253638))
                        {
                            this.ComboProxyType = 2;
                        }
                        else
                        {
                            this.ComboProxyType = 0;
                        }
                        this.ProxyAddress = (string)packet.Header.Children[0].Objects[1];
                        this.ProxyPort = (string)packet.Header.Children[0].Objects[2];
                        this.ProxyUsername = (string)packet.Header.Children[0].Objects[3];
                        this.ProxyPassword = (string)packet.Header.Children[0].Objects[4];
                        // Only this system-options variant carries hostname and web server
                        // bindings. RequestConfiguration asks for it on firmware build 1011 or
                        // later.
                        this.SystemSettings.Hostname = (string)packet.Header.Objects[4];
                        this.WebServerSettings.BoundToWiFi = (bool)packet.Header.Objects[5];
                        this.WebServerSettings.BoundToWAN = (bool)packet.Header.Objects[6];
                        this.WebServerSettings.BoundToLAN = (bool)packet.Header.Objects[7];
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.GetSerialPortResponse:
                {
                    try
                    {
                        // Layout: Children[0].Children[0] is the port entry, its Objects[1] is the
                        // mode byte, and its first child holds the MPI address and maximum FDL, as
                        // ApplyLanConfiguration nests them.
                        if (packet.Header.Objects.Count < 1 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if (packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if (packet.Header.Children[0].Children.Count < 1)
                        {
                            return;
                        }
                        if (packet.Header.Children[0].Children[0].Objects.Count < 2)
                        {
                            return;
                        }
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        this.isUpdatingFromRouter = true;
                        RouterMessage serialPort = packet.Header.Children[0].Children[0];
                        this.SerialPortMode = (byte)serialPort.Objects[1];
                        // Without the parameter child, MPIAddress and MaxFDL keep their values,
                        // which ResetState has zeroed before the request was sent.
                        if (serialPort.Children.Count != 0 && serialPort.Children[0].Objects.Count != 0)
                        {
                            this.MPIAddress = (byte)serialPort.Children[0].Objects[0];
                            this.MaxFDL = (byte)serialPort.Children[0].Objects[1];
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.GetOptionsResponse:
                {
                    try
                    {
                        // The older options reply for builds before 1011. The connectivity mode
                        // and forced port are optional trailing objects, and the port is taken
                        // only when the ForcePort model says it is supported.
                        if (packet.Header.Objects.Count < 2 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if (packet.Header.Children[0].Objects.Count < 5)
                        {
                            return;
                        }
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        this.isUpdatingFromRouter = true;
                        this.ConnectionMode = (byte)packet.Header.Objects[1];
                        if (packet.Header.Objects.Count >= 3)
                        {
                            this.ConnectivityMode = (byte)packet.Header.Objects[2];
                        }
                        if (this.ForcePortViewModel.IsSupported && packet.Header.Objects.Count >= 4)
                        {
                            this.ForcePortViewModel.ForcePort = (ushort)packet.Header.Objects[3];
                        }
                        string proxyType = (string)packet.Header.Children[0].Objects[0];
                        if (proxyType == StringTable.Get(-74253694))
                        {
                            this.ComboProxyType = 1;
                        }
                        else if (proxyType == StringTable.Get(-74253638))
                        {
                            this.ComboProxyType = 2;
                        }
                        else
                        {
                            this.ComboProxyType = 0;
                        }
                        this.ProxyAddress = (string)packet.Header.Children[0].Objects[1];
                        this.ProxyPort = (string)packet.Header.Children[0].Objects[2];
                        this.ProxyUsername = (string)packet.Header.Children[0].Objects[3];
                        this.ProxyPassword = (string)packet.Header.Children[0].Objects[4];
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.GetInterfaceResponse:
                {
                    try
                    {
                        // Objects[1] names the interface, and Children[0] holds address and mask
                        // pairs, so an odd count is rejected. Example: 4 objects give two
                        // addresses, while 3 objects drop the whole packet.
                        if (packet.Header.Objects.Count < 7 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if (packet.Header.Children[0].Objects.Count / 2 * 2 != packet.Header.Children[0].Objects.Count)
                        {
                            return;
                        }
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        this.isUpdatingFromRouter = true;
                        // The address list is cleared before DHCP is checked, so a LAN interface
                        // on DHCP ends with an empty list.
                        if ((string)packet.Header.Objects[1] == StringTable.Get(-74281690))
                        {
                            this.LANConfiguration.MacAddress = FormatMacAddress((byte[])packet.Header.Objects[2]);
                            this.LANConfiguration.EnableDHCP = (bool)packet.Header.Objects[3];
                            this.LANConfiguration.Addresses.Clear();
                            if (!this.LANConfiguration.EnableDHCP)
                            {
                                for (int index = 0; index < packet.Header.Children[0].Objects.Count; index += 2)
                                {
                                    this.LANConfiguration.Addresses.Add(new IpSubnetEntry
                                    {
                                        IpAddress = (string)packet.Header.Children[0].Objects[index],
                                        SubnetMask = (string)packet.Header.Children[0].Objects[index + 1]
                                    });
                                }
                            }
                        }
                        else if ((string)packet.Header.Objects[1] == StringTable.Get(-74281764))
                        {
                            this.WANConfiguration.MacAddress = FormatMacAddress((byte[])packet.Header.Objects[2]);
                            this.WANConfiguration.EnableDHCP = (bool)packet.Header.Objects[3];
                            this.WANConfiguration.Gateway = (string)packet.Header.Objects[4];
                            this.WANConfiguration.Dns1 = (string)packet.Header.Objects[5];
                            this.WANConfiguration.Dns2 = (string)packet.Header.Objects[6];
                            if (packet.Header.Children[0].Objects.Count >= 2)
                            {
                                this.WANConfiguration.IpAddress = (string)packet.Header.Children[0].Objects[0];
                                this.WANConfiguration.SubnetMask = (string)packet.Header.Children[0].Objects[1];
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.GetWiFiResponse:
                {
                    try
                    {
                        if (packet.Header.Objects.Count < 9 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if (packet.Header.Children[0].Objects.Count / 2 * 2 != packet.Header.Children[0].Objects.Count)
                        {
                            return;
                        }
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        this.isUpdatingFromRouter = true;
                        // Objects[1] to [10] arrive in the same order in which
                        // ApplyLanConfiguration sends them. The optional Objects[11] carries the
                        // NAT flag from WiFi to LAN.
                        this.WiFiConfiguration.Mode = (WiFiConfigurationViewModel.WiFiMode)(byte)packet.Header.Objects[1];
                        this.WiFiConfiguration.SSID = (string)packet.Header.Objects[2];
                        this.WiFiConfiguration.EnableDHCP = (bool)packet.Header.Objects[3];
                        this.WiFiConfiguration.Gateway = (string)packet.Header.Objects[4];
                        this.WiFiConfiguration.Dns1 = (string)packet.Header.Objects[5];
                        this.WiFiConfiguration.Dns2 = (string)packet.Header.Objects[6];
                        if (packet.Header.Children[0].Objects.Count >= 2)
                        {
                            this.WiFiConfiguration.IpAddress = (string)packet.Header.Children[0].Objects[0];
                            this.WiFiConfiguration.SubnetMask = (string)packet.Header.Children[0].Objects[1];
                        }
                        this.WiFiConfiguration.SecurityMode = (WiFiConfigurationViewModel.WiFiSecurityMode)(byte)packet.Header.Objects[7];
                        this.WiFiConfiguration.SecurityKey = (string)packet.Header.Objects[8];
                        this.WiFiConfiguration.SecurityUsername = (string)packet.Header.Objects[9];
                        this.WiFiConfiguration.AccessPointPassword = (string)packet.Header.Objects[10];
                        if (packet.Header.Objects.Count >= 12)
                        {
                            this.WiFiConfiguration.IsEnableNatWiFiToLan = (bool)packet.Header.Objects[11];
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.GetInternetSharingResponse:
                {
                    try
                    {
                        if (packet.Header.Objects.Count < 2 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        this.isUpdatingFromRouter = true;
                        // Whitelist mode and any-host mode are kept as complements. Objects[3],
                        // sharing over WiFi, is present only in longer replies and otherwise
                        // defaults to false.
                        this.InternetSharingConfiguration.LanEnabled = (bool)packet.Header.Objects[1];
                        this.InternetSharingConfiguration.SharingModeWhiteList = (bool)packet.Header.Objects[2];
                        this.InternetSharingConfiguration.SharingModeAny = !this.InternetSharingConfiguration.SharingModeWhiteList;
                        this.InternetSharingConfiguration.WhiteList.Clear();
                        foreach (object entry in packet.Header.Children.First<RouterMessage>().Objects)
                        {
                            this.InternetSharingConfiguration.WhiteList.Add((string)entry);
                        }
                        if (packet.Header.Objects.Count > 3)
                        {
                            this.InternetSharingConfiguration.WiFiEnabled = (bool)packet.Header.Objects[3];
                        }
                        else
                        {
                            this.InternetSharingConfiguration.WiFiEnabled = false;
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.GetVpnResponse:
                {
                    try
                    {
                        if (packet.Header.Objects.Count < 2 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        this.isUpdatingFromRouter = true;
                        this.VPNConfiguration.VPNStaticIpPoolEnabled = (bool)packet.Header.Objects[1];
                        this.VPNConfiguration.IPPools.Clear();
                        RouterMessage pools = packet.Header.Children.First<RouterMessage>();
                        // Pools arrive as flat triples of destination, source and mask, the order
                        // SetVpn sends. A count that is not a multiple of 3 leaves the pool list
                        // empty.
                        if (pools.Objects.Count % 3 == 0)
                        {
                            for (int index = 0; index < pools.Objects.Count; index += 3)
                            {
                                IpPoolEntry pool = new IpPoolEntry((string)pools.Objects[index], (string)pools.Objects[index + 1], (string)pools.Objects[index + 2]);
                                this.VPNConfiguration.IPPools.Add(pool);
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.DiscoverResponse:
                {
                    // Decided before the old entry is removed. A repeat answer from the only
                    // listed router therefore replaces its list entry but does not reassign
                    // SelectedRouter.
                    bool isFirst = false;
                    if (this.AllRoutersShortDescriptions.Count == 0)
                    {
                        isFirst = true;
                    }
                    try
                    {
                        // Removing the previous entry for the same router id keeps one entry per
                        // router, and the refreshed entry is appended at the end.
                        RouterInfo existing = this.AllRoutersShortDescriptions.FirstOrDefault(delegate (RouterInfo router)
                        {
                            return router.GetRouterId() == packet.SourceId;
                        });
                        if (existing != null)
                        {
                            this.AllRoutersShortDescriptions.Remove(existing);
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        RouterInfo router = new RouterInfo();
                        // The firmware build comes from the packet header, not the body. If the
                        // checks below fail, the entry removed above is not put back.
                        router.FirmwareBuild = packet.Version;
                        if (packet.Header.Objects == null || packet.Header.Objects.Count < 3 || packet.Header.Children.Count < 1)
                        {
                            return;
                        }
                        if ((ushort)packet.Header.Objects[0] != 0)
                        {
                            return;
                        }
                        // Layout: [1] protocol level, [2] address, [3] tag and [4] rank. Fields
                        // from [5] on are optional with fallbacks: enabled defaults to true,
                        // connection type to wired, and description, hardware name and label are
                        // formatted from protocol level, address and counter.
                        router.SetProtocolLevel((uint)packet.Header.Objects[1]);
                        router.SetAddress((uint)packet.Header.Objects[2]);
                        router.Tag = (string)packet.Header.Objects[3];
                        router.SetRank((byte)packet.Header.Objects[4]);
                        if (packet.Header.Objects.Count >= 6)
                        {
                            router.SetCapabilities((DeviceCapabilities)packet.Header.Objects[5]);
                        }
                        if (packet.Header.Objects.Count >= 7)
                        {
                            router.SetCounter((uint)packet.Header.Objects[6]);
                        }
                        if (packet.Header.Objects.Count >= 8)
                        {
                            router.IsEnabled = (bool)packet.Header.Objects[7];
                        }
                        else
                        {
                            router.IsEnabled = true;
                        }
                        if (packet.Header.Objects.Count >= 9)
                        {
                            router.Alias = (string)packet.Header.Objects[8];
                        }
                        if (packet.Header.Objects.Count >= 10)
                        {
                            router.SetConnectionType((ConnectionType)(byte)packet.Header.Objects[9]);
                        }
                        else
                        {
                            router.SetConnectionType(ConnectionType.Wired);
                        }
                        if (packet.Header.Objects.Count >= 11)
                        {
                            router.Description = (string)packet.Header.Objects[10];
                        }
                        else
                        {
                            // Version comparisons elsewhere parse Description, so routers without
                            // field [10] are compared by their formatted protocol level.
                            router.Description = FirmwareLimits.FormatVersion(router.GetProtocolLevel());
                        }
                        if (packet.Header.Objects.Count >= 12)
                        {
                            router.HardwareName = (string)packet.Header.Objects[11];
                        }
                        else
                        {
                            router.HardwareName = FirmwareLimits.FormatVersion(router.GetAddress());
                        }
                        if (packet.Header.Objects.Count >= 13)
                        {
                            router.Label = (string)packet.Header.Objects[12];
                        }
                        else
                        {
                            router.Label = FirmwareLimits.FormatVersion(router.GetCounter());
                        }
                        if (packet.Header.Objects.Count >= 14)
                        {
                            router.SoftwareID = (string)packet.Header.Objects[13];
                        }
                        if (packet.Header.Objects.Count >= 15)
                        {
                            router.SetModel((DeviceModel)(ushort)packet.Header.Objects[14]);
                        }
                        // This id is the destination of every later SendCommand and the key used
                        // when replacing list entries.
                        router.SetRouterId(packet.SourceId);
                        // Only byte arrays in Children[0] count as MAC addresses.
                        // ConcatMacAddresses later copies 6 bytes from each one for registration.
                        foreach (object item in packet.Header.Children[0].Objects)
                        {
                            if (item is byte[])
                            {
                                router.MacAddresses.Add((byte[])item);
                            }
                        }
                        this.AllRoutersShortDescriptions.Add(router);
                        // Only the answer that arrives while the list is empty selects a router
                        // automatically.
                        if (isFirst)
                        {
                            this.SelectedRouter = router;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetSystemOptionsResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            // SetSystemOptions and SetOptions both clear the same ApplyOptions
                            // flag. ApplyDateTime is cleared only by its own response.
                            this.ApplyOptions = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetSerialPortResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            // A successful serial port write clears the flag that the apply-wait
                            // thread is watching.
                            this.ApplySerialPort = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetOptionsResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyOptions = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetPasswordResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            // When the logged-in account changed its own password, the stored
                            // password is updated so that later credentials messages hash the new
                            // value.
                            if (this.UsernameToUpdate == this.Username)
                            {
                                this.Password = this.NewPassword;
                            }
                            this.ApplyPassword = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetAccessServersResponse:
                {
                    try
                    {
                        // The final step of LAN registration: ApplyDomain clears only after the
                        // router accepts the access server list.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyDomain = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetCertificateResponse:
                {
                    try
                    {
                        // On private servers, RegisterLanDevice sends the certificate first. The
                        // access server list follows only after the router accepts it, using the
                        // addresses saved from the registration response.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0 && AppDialogs.Session.IsServerPrivate)
                        {
                            this.SendAccessServers(this.accessServerAddresses);
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetInterfaceResponse:
                {
                    try
                    {
                        // LAN and WAN writes share one message type, so Objects[1] names the
                        // interface whose flag is cleared.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 2)
                        {
                            ushort status = (ushort)packet.Header.Objects[0];
                            string interfaceName = (string)packet.Header.Objects[1];
                            if (status == 0)
                            {
                                if (interfaceName == StringTable.Get(-74281764))
                                {
                                    this.ApplyWan = false;
                                }
                                else if (interfaceName == StringTable.Get(-74281690))
                                {
                                    this.ApplyLan = false;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetWiFiResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyWiFi = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetInternetSharingResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyInternetSharing = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.SetVpnResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyVPN = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.GetRoutingResponse:
                {
                    try
                    {
                        // Requires exactly one child, whose children are routes of three objects:
                        // interface name, address bytes and mask bytes. Names are upper-cased
                        // before the lookup, and routes naming an unknown interface are dropped.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 2 && packet.Header.Children.Count == 1)
                        {
                            if ((ushort)packet.Header.Objects[0] != 0)
                            {
                                return;
                            }
                            this.isUpdatingFromRouter = true;
                            this.RoutingModeConfiguration.IsEnabled = (bool)packet.Header.Objects[1];
                            this.RoutingModeConfiguration.RoutingTableEntries.Clear();
                            foreach (RouterMessage entry in packet.Header.Children.First<RouterMessage>().Children)
                            {
                                if (entry.Objects.Count == 3)
                                {
                                    string interfaceName = ((string)entry.Objects[0]).ToUpper();
                                    // The IPAddress constructor takes the raw bytes, so a 4-byte
                                    // array yields an IPv4 address string such as 192.168.0.0.
                                    IPAddress ipAddress = new IPAddress((byte[])entry.Objects[1]);
                                    IPAddress subnetMask = new IPAddress((byte[])entry.Objects[2]);
                                    if (AdapterEntry.InterfacesByName.ContainsKey(interfaceName))
                                    {
                                        AdapterEntry route = new AdapterEntry();
                                        route.NetworkInterface = AdapterEntry.InterfacesByName[interfaceName.ToUpper()];
                                        route.IpAddress = ipAddress.ToString();
                                        route.SubnetMask = subnetMask.ToString();
                                        this.RoutingModeConfiguration.RoutingTableEntries.Add(route);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.SetRoutingResponse:
                {
                    try
                    {
                        // Unlike the other Set responses, this one requires exactly one object.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count == 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyRoutingMode = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.GetModemResponse:
                {
                    try
                    {
                        // Objects[1] to [6] are PIN, user, password, domain, phone number and APN.
                        // Roaming at [7] is a string, and any value other than one table string
                        // counts as enabled.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 7)
                        {
                            if ((ushort)packet.Header.Objects[0] != 0)
                            {
                                return;
                            }
                            this.isUpdatingFromRouter = true;
                            this.ModemConfiguration.PIN = (string)packet.Header.Objects[1];
                            this.ModemConfiguration.Username = (string)packet.Header.Objects[2];
                            this.ModemConfiguration.Password = (string)packet.Header.Objects[3];
                            this.ModemConfiguration.Domain = (string)packet.Header.Objects[4];
                            this.ModemConfiguration.PhoneNumber = (string)packet.Header.Objects[5];
                            this.ModemConfiguration.APN = (string)packet.Header.Objects[6];
                            if (packet.Header.Objects.Count >= 8)
                            {
                                this.ModemConfiguration.DataRoaming = !((string)packet.Header.Objects[7] == StringTable.Get(-74281965));
                            }
                            // The service center fields come as a pair and are read only when both
                            // [8] and [9] exist. Automatic APN configuration needs [10].
                            if (packet.Header.Objects.Count >= 10)
                            {
                                this.ModemConfiguration.UseServiceCenter = (bool)packet.Header.Objects[8];
                                this.ModemConfiguration.ServiceCenter = (string)packet.Header.Objects[9];
                            }
                            if (packet.Header.Objects.Count >= 11)
                            {
                                this.ModemConfiguration.AutomaticAPNConfiguration = (bool)packet.Header.Objects[10];
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.SetModemResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyModem = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.GetModemStatusResponse:
                {
                    try
                    {
                        // Status values are copied without setting isUpdatingFromRouter. The
                        // operator and roaming state are read only when both [6] and [7] are
                        // present.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 5)
                        {
                            if ((ushort)packet.Header.Objects[0] != 0)
                            {
                                return;
                            }
                            this.ModemStatus.Status = (ModemMonitor.ConnectionStatus)(uint)packet.Header.Objects[1];
                            this.ModemStatus.Error = (ModemMonitor.ModemError)(uint)packet.Header.Objects[2];
                            this.ModemStatus.CarrierMode = (ModemMonitor.CarrierKind)(uint)packet.Header.Objects[3];
                            this.ModemStatus.SignalStrength = (ModemMonitor.SignalLevel)(byte)packet.Header.Objects[4];
                            this.ModemStatus.Imei = (string)packet.Header.Objects[5];
                            if (packet.Header.Objects.Count >= 8)
                            {
                                this.ModemStatus.OperatorName = (string)packet.Header.Objects[6];
                                this.ModemStatus.RoamingStatus = (ModemMonitor.RoamingState)(byte)packet.Header.Objects[7];
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.GetDnatResponse:
                {
                    try
                    {
                        // Each rule needs at least nine objects. Adapter names are upper-cased and
                        // mapped through GetStatusText before the lookup. A rule whose adapter or
                        // protocol is unknown is skipped, not reported.
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && packet.Header.Children.Count == 1)
                        {
                            if ((ushort)packet.Header.Objects[0] != 0)
                            {
                                return;
                            }
                            this.isUpdatingFromRouter = true;
                            this.DNATConfiguration.TableEntries.Clear();
                            foreach (RouterMessage entry in packet.Header.Children.First<RouterMessage>().Children)
                            {
                                if (entry.Objects.Count >= 9)
                                {
                                    string externalAdapter = PortMappingRule.GetStatusText(((string)entry.Objects[1]).ToUpper());
                                    string internalAdapter = PortMappingRule.GetStatusText(((string)entry.Objects[3]).ToUpper());
                                    string internalIp = (string)entry.Objects[4];
                                    string protocol = ((string)entry.Objects[6]).ToUpper();
                                    if (PortMappingRule.interfaceTypesByName.ContainsKey(externalAdapter) && PortMappingRule.interfaceTypesByName.ContainsKey(internalAdapter) && PortMappingRule.protocolsByName.ContainsKey(protocol))
                                    {
                                        PortMappingRule rule = new PortMappingRule();
                                        rule.Name = (string)entry.Objects[0];
                                        rule.ExternalAdapter = PortMappingRule.interfaceTypesByName[externalAdapter];
                                        rule.ExternalPort = (string)entry.Objects[2];
                                        rule.InternalAdapter = PortMappingRule.interfaceTypesByName[internalAdapter];
                                        rule.InternalIp = internalIp;
                                        rule.InternalPort = (string)entry.Objects[5];
                                        rule.Protocol = PortMappingRule.protocolsByName[protocol];
                                        // Both flags arrive as strings: only one table string
                                        // means off, and any other value means on.
                                        rule.TranslateSource = !((string)entry.Objects[7] == StringTable.Get(-74281965));
                                        rule.Enable = !((string)entry.Objects[8] == StringTable.Get(-74281965));
                                        this.DNATConfiguration.AddEntry(rule);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.SetDnatResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyDNAT = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.GetDateTimeResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 9)
                        {
                            if ((ushort)packet.Header.Objects[0] != 0)
                            {
                                return;
                            }
                            this.isUpdatingFromRouter = true;
                            // Objects[1] is a ushort year and [2] to [6] are bytes for month
                            // through second. An out-of-range value throws and ends the handler.
                            DateTime routerTime = new DateTime((ushort)packet.Header.Objects[1], (byte)packet.Header.Objects[2], (byte)packet.Header.Objects[3], (byte)packet.Header.Objects[4], (byte)packet.Header.Objects[5], (byte)packet.Header.Objects[6]);
                            // The clock timer is stopped while the router time is set and
                            // restarted afterwards, so the shown time advances from the router's
                            // value.
                            this.DateTimeConfiguration.Timer.Stop();
                            this.DateTimeConfiguration.DateTime = routerTime;
                            ushort timeZoneCode = (ushort)packet.Header.Objects[7];
                            // Matches by numeric code. An unknown code leaves SelectedTimeZone
                            // null.
                            this.DateTimeConfiguration.SelectedTimeZone = this.DateTimeConfiguration.TimeZones.FirstOrDefault(delegate (RuleSettings timeZone)
                            {
                                return timeZone.Code == timeZoneCode;
                            });
                            this.DateTimeConfiguration.AutoAdjustDst = !((string)packet.Header.Objects[8] == StringTable.Get(-74281965));
                            // The NTP mode and server need [9] and [10]. The three local NTP
                            // interface flags need [11] to [13].
                            if (packet.Header.Objects.Count >= 11)
                            {
                                this.DateTimeConfiguration.Mode = (DateTimeConfigurationViewModel.TimeSyncMode)(int)packet.Header.Objects[9];
                                this.DateTimeConfiguration.NTPServerAddress = (string)packet.Header.Objects[10];
                            }
                            if (packet.Header.Objects.Count >= 14)
                            {
                                this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWiFi = (bool)packet.Header.Objects[11];
                                this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWAN = (bool)packet.Header.Objects[12];
                                this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToLAN = (bool)packet.Header.Objects[13];
                            }
                            this.DateTimeConfiguration.Timer.Start();
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isUpdatingFromRouter = false;
                    }
                    break;
                }
            case MessageType.SetDateTimeResponse:
                {
                    try
                    {
                        if (packet.Header.Objects != null && packet.Header.Objects.Count >= 1 && (ushort)packet.Header.Objects[0] == 0)
                        {
                            this.ApplyDateTime = false;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            case MessageType.RebootResponse:
                {
                    // Does not check any status: any reboot reply shows the notification and sets
                    // Rebooted.
                    AppDialogs.MainWindow.ShowNotification(LocalizationResources.AppResources.RouterDisplayName + StringTable.Get(-74253646));
                    this.Rebooted = true;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// The login name followed by the SHA-1 of the password. Discover always uses it, and every
    /// request uses it on protocol versions below 1004.
    /// </summary>
    private RouterMessage CreateCredentialsMessage()
    {
        return new RouterMessage
        {
            Objects = new List<object>
            {
                this.Username,
                NetworkHelper.ComputeSha1(this.Password)
            }
        };
    }

    /// <summary>
    /// On protocol versions below 1004, every body starts with credentials, so fields appended by
    /// callers follow the name and hash. From 1004 on, withBody gives an empty body and false gives
    /// null. Example: a firmware build of 1003, set as the protocol version in
    /// RequestConfiguration, prepends credentials.
    /// </summary>
    private RouterMessage CreateAuthMessage(bool withBody)
    {
        if (this.transport.GetProtocolVersion() < 1004)
        {
            return this.CreateCredentialsMessage();
        }
        if (withBody)
        {
            return new RouterMessage
            {
                Objects = new List<object>()
            };
        }
        return null;
    }

    public static string FormatMacAddress(byte[] address)
    {
        // BitConverter gives hyphen-separated upper-case hex pairs: bytes 0x00 0x1A 0x2B become
        // "00-1A-2B".
        return BitConverter.ToString(address);
    }

    /// <summary>
    /// Aborts a running apply wait and waits up to 3000 ms for it to end. Any exception here is
    /// ignored.
    /// </summary>
    private void StopApplyThread()
    {
        try
        {
            if (this.applyThread == null || !this.applyThread.IsAlive)
            {
                return;
            }
            this.applyThread.Abort();
            this.applyThread.Join(3000);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Connection modes 0 and 1 are always offered, and modes 2 and 3 only with the Modem
    /// capability or on USB. Connectivity key 1 gets one of two labels depending on WiFi support.
    /// Example: a LAN router without the Modem bit gets two entries in each list.
    /// </summary>
    private void BuildModeOptions()
    {
        Dictionary<int, string> dictionary = new Dictionary<int, string>();
        dictionary.Add(0, StringTable.Get(-74253742));
        dictionary.Add(1, StringTable.Get(-74253758));
        if (this.IsUSB || (this.SelectedRouter.GetCapabilities() & DeviceCapabilities.Modem) == DeviceCapabilities.Modem)
        {
            dictionary.Add(2, StringTable.Get(-74253714));
            dictionary.Add(3, StringTable.Get(-74253724));
        }
        this.ConnectionModeOptions = dictionary;
        Dictionary<int, string> dictionary2 = new Dictionary<int, string>();
        dictionary2.Add(0, StringTable.Get(-74257470));
        if (this.WiFiConfiguration.IsSupported)
        {
            dictionary2.Add(1, StringTable.Get(-74253816));
        }
        else
        {
            dictionary2.Add(1, StringTable.Get(-74281764));
        }
        if (this.IsUSB || (this.SelectedRouter.GetCapabilities() & DeviceCapabilities.Modem) == DeviceCapabilities.Modem)
        {
            dictionary2.Add(2, StringTable.Get(-74253768));
        }
        this.ConnectivityModeOptions = dictionary2;
    }

    /// <summary>
    /// Stops a pending apply wait first, then rebuilds the option lists, then clears values, so the
    /// modes are reset against lists that match the current router.
    /// </summary>
    public void ResetState()
    {
        this.StopApplyThread();
        this.BuildModeOptions();
        this.ResetConfiguration();
    }

    public void RequestConfiguration()
    {
        try
        {
            // Routers with firmware build above 1012 are not configured: the user is sent to the
            // home page with a message, and the messenger is left untouched.
            if (this.SelectedRouter.FirmwareBuild > 1012)
            {
                AppDialogs.MainWindow.Navigation.Navigate(AppDialogs.MainWindow.Navigation.HomePage);
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74253780), MessageBoxImage.Asterisk);
                return;
            }

            // The messenger adopts the router's firmware build as its protocol version before any
            // message is built, because CreateAuthMessage depends on it.
            this.transport.Reset();
            this.transport.SetProtocolVersion(this.SelectedRouter.FirmwareBuild);
            this.ResetState();

            // A disabled router gets only a reset view and no requests.
            if (!this.SelectedRouter.IsEnabled)
            {
                return;
            }

            // For protocol 1004 and later this is an empty body, and the interface name appended
            // below becomes its first object.
            RouterMessage interfaceRequest = this.CreateAuthMessage(true);
            // The admin login also reads the LAN interface, VPN, sharing and serial settings, plus
            // routing, DNAT and date/time when the router's version values allow them.
            if (this.Username == StringTable.Get(-74259828))
            {
                interfaceRequest.Objects.Add(StringTable.Get(-74281690));
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetInterface, interfaceRequest);
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetVpn, this.CreateAuthMessage(false));
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetInternetSharing, this.CreateAuthMessage(false));
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetSerialPort, this.CreateAuthMessage(false));
                // GetAddress is compared with fixed minimums here. Routers below RoutingMinAddress
                // or DnatMinAddress are not asked for those tables.
                if (this.SelectedRouter.GetAddress() >= FirmwareLimits.RoutingMinAddress)
                {
                    this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetRouting, this.CreateAuthMessage(false));
                }
                if (this.SelectedRouter.GetAddress() >= FirmwareLimits.DnatMinAddress)
                {
                    this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetDnat, this.CreateAuthMessage(false));
                }
                // Skipped only when both the build is below 1009 and the protocol level is below
                // DateTimeMinLevel, the same firmware test that IsDateTimeVisibleViaLanDiscovery
                // uses.
                if (!(this.SelectedRouter.FirmwareBuild < 1009 && this.SelectedRouter.GetProtocolLevel() < FirmwareLimits.DateTimeMinLevel))
                {
                    this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetDateTime, this.CreateAuthMessage(false));
                }
            }
            else
            {
                // Non-admin logins read only date/time, and only from routers whose Description
                // version is at least MinimumVersion.
                if (ZENSATIAVersion.Parse(this.SelectedRouter.Description) >= VersionInfo.MinimumVersion)
                {
                    this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetDateTime, this.CreateAuthMessage(false));
                }
            }

            // A new body is built because the previous one has already been handed to SendCommand
            // with the LAN interface name.
            interfaceRequest = this.CreateAuthMessage(true);
            // Builds 1011 and later use the system-options pair of messages, which also carry
            // hostname and web bindings. ApplyLanConfiguration uses the same threshold when
            // writing.
            if (this.SelectedRouter.FirmwareBuild >= 1011)
            {
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetSystemOptions, this.CreateAuthMessage(false));
            }
            else
            {
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetOptions, this.CreateAuthMessage(false));
            }
            interfaceRequest.Objects.Add(StringTable.Get(-74281764));
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetInterface, interfaceRequest);
            // Modem and WiFi settings are requested only when the router advertises the matching
            // capability bit.
            if ((this.SelectedRouter.GetCapabilities() & DeviceCapabilities.Modem) == DeviceCapabilities.Modem)
            {
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetModem, this.CreateAuthMessage(false));
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetModemStatus, this.CreateAuthMessage(false));
            }
            if ((this.SelectedRouter.GetCapabilities() & DeviceCapabilities.WiFi) == DeviceCapabilities.WiFi)
            {
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.GetWiFi, this.CreateAuthMessage(false));
            }
        }
        catch
        {
        }
    }

    public ICommand RequestConfigurationCommand
    {
        get
        {
            if (this.requestConfigurationCommand == null)
            {
                this.requestConfigurationCommand = new RelayCommand(delegate (object parameter)
                {
                    this.RequestConfiguration();
                }, delegate (object parameter)
                {
                    return true;
                });
            }

            return this.requestConfigurationCommand;
        }
    }

    /// <summary>
    /// Sends one Set message per raised flag, then starts a thread that waits for the replies.
    /// Validation failures in the password or domain sections return at once. A return skips the
    /// later sections and the wait thread, while messages already sent still get replies that clear
    /// their flags.
    /// </summary>
    private void ApplyLanConfiguration()
    {
        if (!this.HasApplyPending)
        {
            return;
        }
        this.applyErrorMessage = null;
        bool hasChanges = false;
        if (this.ApplyPassword)
        {
            // A non-empty error means the new password fails the empty, length or complexity
            // check. ApplyPassword is cleared, so the edit is dropped rather than retried.
            if (!string.IsNullOrEmpty(this.NewPasswordErrorMessage))
            {
                AppDialogs.MainWindow.ShowMessage(this.NewPasswordErrorMessage, MessageBoxImage.Asterisk);
                this.ApplyPassword = false;
                return;
            }
            if (this.NewPassword != this.ConfirmPassword)
            {
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74276527), MessageBoxImage.Asterisk);
                this.ApplyPassword = false;
                return;
            }
            // The body carries the SHA-1 of the new password, followed by the account to change,
            // which may differ from the logged-in one.
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(NetworkHelper.ComputeSha1(this.NewPassword));
            message.Objects.Add(this.UsernameToUpdate);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetPassword, message);
            hasChanges = true;
        }
        // The nesting mirrors GetSerialPortResponse: container, then a settings entry with a table
        // string and the mode byte, then a child with the MPI address and maximum FDL.
        if (this.ApplySerialPort)
        {
            RouterMessage settings = new RouterMessage();
            settings.Objects.Add(StringTable.Get(-74253855));
            settings.Objects.Add((byte)this.SerialPortMode);
            RouterMessage parameters = new RouterMessage();
            // The int values are narrowed to byte without a check: an MPIAddress of 300 is sent as
            // 44.
            parameters.Objects.Add((byte)this.MPIAddress);
            parameters.Objects.Add((byte)this.MaxFDL);
            settings.Children.Add(parameters);
            RouterMessage container = new RouterMessage();
            container.Children.Add(settings);
            RouterMessage message = this.CreateAuthMessage(true);
            message.Children.Add(container);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetSerialPort, message);
            hasChanges = true;
        }
        if (this.ApplyOptions)
        {
            // Objects carry the connection mode, the connectivity mode, an optional forced port
            // and, on build 1011 or later, hostname and three bindings. Proxy fields go in a
            // child, matching the reply layout.
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add((byte)this.ConnectionMode);
            RouterMessage proxy = new RouterMessage();
            if (this.ComboProxyType == 1)
            {
                proxy.Objects.Add(StringTable.Get(-74253694));
            }
            else if (this.ComboProxyType == 2)
            {
                proxy.Objects.Add(StringTable.Get(-74253638));
            }
            else
            {
                // Type 0 sends a third string. On the read side, anything but the two proxy
                // strings maps back to 0.
                proxy.Objects.Add(StringTable.Get(-74259120));
            }
            proxy.Objects.Add(this.ProxyAddress);
            proxy.Objects.Add(this.ProxyPort);
            proxy.Objects.Add(this.ProxyUsername);
            proxy.Objects.Add(this.ProxyPassword);
            message.Children.Add(proxy);
            message.Objects.Add((byte)this.ConnectivityMode);
            if (this.ForcePortViewModel.IsSupported)
            {
                message.Objects.Add(this.ForcePortViewModel.ForcePort);
            }
            if (this.selectedRouter.FirmwareBuild >= 1011)
            {
                message.Objects.Add(this.SystemSettings.Hostname);
                message.Objects.Add(this.WebServerSettings.BoundToWiFi);
                message.Objects.Add(this.WebServerSettings.BoundToWAN);
                message.Objects.Add(this.WebServerSettings.BoundToLAN);
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetSystemOptions, message);
            }
            else
            {
                this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetOptions, message);
            }
            hasChanges = true;
        }
        // The three empty strings fill the gateway and DNS positions that the WAN message uses, so
        // both interface messages share one layout.
        if (this.ApplyLan)
        {
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(StringTable.Get(-74281690));
            message.Objects.Add(this.LANConfiguration.EnableDHCP);
            message.Objects.Add(string.Empty);
            message.Objects.Add(string.Empty);
            message.Objects.Add(string.Empty);
            RouterMessage addresses = new RouterMessage();
            foreach (IpSubnetEntry address in this.LANConfiguration.Addresses)
            {
                addresses.Objects.Add(address.IpAddress);
                addresses.Objects.Add(address.SubnetMask);
            }
            message.Children.Add(addresses);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetInterface, message);
            hasChanges = true;
        }
        if (this.ApplyWan)
        {
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(StringTable.Get(-74281764));
            message.Objects.Add(this.WANConfiguration.EnableDHCP);
            message.Objects.Add(this.WANConfiguration.Gateway);
            message.Objects.Add(this.WANConfiguration.Dns1);
            message.Objects.Add(this.WANConfiguration.Dns2);
            RouterMessage address = new RouterMessage();
            address.Objects.Add(this.WANConfiguration.IpAddress);
            address.Objects.Add(this.WANConfiguration.SubnetMask);
            message.Children.Add(address);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetInterface, message);
            hasChanges = true;
        }
        if (this.ApplyWiFi)
        {
            // Field order matches GetWiFiResponse objects 1 to 11. The NAT flag goes last, after
            // the address child is attached.
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add((byte)this.WiFiConfiguration.Mode);
            message.Objects.Add(this.WiFiConfiguration.SSID);
            message.Objects.Add(this.WiFiConfiguration.EnableDHCP);
            message.Objects.Add(this.WiFiConfiguration.Gateway);
            message.Objects.Add(this.WiFiConfiguration.Dns1);
            message.Objects.Add(this.WiFiConfiguration.Dns2);
            message.Objects.Add((byte)this.WiFiConfiguration.SecurityMode);
            message.Objects.Add(this.WiFiConfiguration.SecurityKey);
            message.Objects.Add(this.WiFiConfiguration.SecurityUsername);
            message.Objects.Add(this.WiFiConfiguration.AccessPointPassword);
            RouterMessage address = new RouterMessage();
            address.Objects.Add(this.WiFiConfiguration.IpAddress);
            address.Objects.Add(this.WiFiConfiguration.SubnetMask);
            message.Children.Add(address);
            message.Objects.Add(this.WiFiConfiguration.IsEnableNatWiFiToLan);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetWiFi, message);
            hasChanges = true;
        }
        // Only entries passing IsValid are sent, and parse failures are skipped. The enabled flag
        // and the route list are sent even when no entry survives.
        if (this.ApplyRoutingMode)
        {
            RouterMessage routes = new RouterMessage();
            foreach (AdapterEntry entry in this.RoutingModeConfiguration.RoutingTableEntries)
            {
                if (entry.IsValid())
                {
                    try
                    {
                        IPAddress ipAddress = IPAddress.Parse(entry.IpAddress);
                        IPAddress subnetMask = IPAddress.Parse(entry.SubnetMask);
                        RouterMessage route = new RouterMessage();
                        route.Objects.Add(AdapterEntry.InterfaceNames[entry.NetworkInterface]);
                        route.Objects.Add(ipAddress.GetAddressBytes());
                        route.Objects.Add(subnetMask.GetAddressBytes());
                        routes.Children.Add(route);
                    }
                    catch
                    {
                    }
                }
            }
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(this.RoutingModeConfiguration.IsEnabled);
            message.Children.Add(routes);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetRouting, message);
            hasChanges = true;
        }
        if (this.ApplyModem)
        {
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(this.ModemConfiguration.PIN);
            message.Objects.Add(this.ModemConfiguration.Username);
            message.Objects.Add(this.ModemConfiguration.Password);
            message.Objects.Add(this.ModemConfiguration.Domain);
            message.Objects.Add(this.ModemConfiguration.PhoneNumber);
            message.Objects.Add(this.ModemConfiguration.APN);
            // Roaming is sent as a bool, although the reply carries it as a string. Automatic APN
            // configuration is appended only when the router passes HasCapabilityB.
            message.Objects.Add(this.ModemConfiguration.DataRoaming);
            message.Objects.Add(this.ModemConfiguration.UseServiceCenter);
            message.Objects.Add(this.ModemConfiguration.ServiceCenter);
            if (this.selectedRouter.HasCapabilityB())
            {
                message.Objects.Add(this.ModemConfiguration.AutomaticAPNConfiguration);
            }
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetModem, message);
            hasChanges = true;
        }
        if (this.ApplyInternetSharing)
        {
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(this.InternetSharingConfiguration.LanEnabled);
            message.Objects.Add(this.InternetSharingConfiguration.SharingModeWhiteList);
            RouterMessage whiteList = new RouterMessage();
            foreach (string entry in this.InternetSharingConfiguration.WhiteList)
            {
                whiteList.Objects.Add(entry);
            }
            message.Children.Add(whiteList);
            message.Objects.Add(this.InternetSharingConfiguration.WiFiEnabled);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetInternetSharing, message);
            hasChanges = true;
        }
        if (this.ApplyVPN)
        {
            // Pools are flattened to destination, source and mask triples, the order
            // GetVpnResponse expects.
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(this.VPNConfiguration.VPNStaticIpPoolEnabled);
            RouterMessage pools = new RouterMessage();
            foreach (IpPoolEntry pool in this.VPNConfiguration.IPPools)
            {
                pools.Objects.Add(pool.Destination);
                pools.Objects.Add(pool.Source);
                pools.Objects.Add(pool.Mask);
            }
            message.Children.Add(pools);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetVpn, message);
        }
        if (this.ApplyDomain)
        {
            // Registration needs a signed-in session, a non-blank name and a chosen folder. Each
            // failure shows a message, clears ApplyDomain and returns before the DNAT and
            // date/time sections.
            if (!AppDialogs.Session.SignedIn)
            {
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74253932), MessageBoxImage.Asterisk);
                this.ApplyDomain = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(this.RegistrationInitialName))
            {
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74253955), MessageBoxImage.Asterisk);
                this.ApplyDomain = false;
                return;
            }
            if (this.RegistrationInitialFolder == null)
            {
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74276468), MessageBoxImage.Asterisk);
                this.ApplyDomain = false;
                return;
            }
            string error;
            // Success means the requests to the router were sent. ApplyDomain stays raised until
            // SetAccessServersResponse confirms them.
            if (!this.RegisterLanDevice(out error))
            {
                AppDialogs.MainWindow.ShowMessage(error, MessageBoxImage.Hand);
                this.ApplyDomain = false;
                return;
            }
        }
        if (this.ApplyDNAT)
        {
            // Each rule becomes a child of nine objects, the order GetDnatResponse reads. A rule
            // that throws during conversion, for example on an unmapped protocol, is left out.
            RouterMessage rules = new RouterMessage();
            foreach (PortMappingRule rule in this.DNATConfiguration.TableEntries)
            {
                try
                {
                    RouterMessage entry = new RouterMessage();
                    entry.Objects.Add(rule.Name);
                    entry.Objects.Add(PortMappingRule.GetAdapterLabel(rule.ExternalAdapter));
                    entry.Objects.Add(rule.ExternalPort);
                    entry.Objects.Add(PortMappingRule.GetAdapterLabel(rule.InternalAdapter));
                    entry.Objects.Add(rule.InternalIp);
                    entry.Objects.Add(rule.InternalPort);
                    entry.Objects.Add(PortMappingRule.protocolNames[rule.Protocol]);
                    entry.Objects.Add(rule.TranslateSource);
                    entry.Objects.Add(rule.Enable);
                    rules.Children.Add(entry);
                }
                catch
                {
                }
            }
            RouterMessage message = this.CreateAuthMessage(true);
            message.Children.Add(rules);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetDnat, message);
            hasChanges = true;
        }
        if (this.ApplyDateTime)
        {
            // Date parts, hour, minute and time zone code are sent as strings, though the reply
            // carries them as numbers. Seconds are not sent.
            RouterMessage message = this.CreateAuthMessage(true);
            message.Objects.Add(this.DateTimeConfiguration.Date.Year.ToString());
            message.Objects.Add(this.DateTimeConfiguration.Date.Month.ToString());
            message.Objects.Add(this.DateTimeConfiguration.Date.Day.ToString());
            message.Objects.Add(this.DateTimeConfiguration.Hour.ToString());
            message.Objects.Add(this.DateTimeConfiguration.Minute.ToString());
            message.Objects.Add(this.DateTimeConfiguration.SelectedTimeZone.Code.ToString());
            message.Objects.Add(this.DateTimeConfiguration.AutoAdjustDst);
            message.Objects.Add((int)this.DateTimeConfiguration.Mode);
            message.Objects.Add(this.DateTimeConfiguration.NTPServerAddress);
            message.Objects.Add(this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWiFi);
            message.Objects.Add(this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWAN);
            message.Objects.Add(this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToLAN);
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetDateTime, message);
            hasChanges = true;
        }
        // A background thread, so it never keeps the process alive. It captures whether any Set
        // message was sent.
        this.applyThread = new Thread(new ThreadStart(delegate ()
        {
            this.WaitForApplyThenRun(hasChanges);
        }));
        this.applyThread.IsBackground = true;
        this.applyThread.Start();
    }

    /// <summary>
    /// Polls every 100 ms until every Apply flag has cleared or the tick count has advanced by more
    /// than 40000, then posts ShowApplyResult to the main window's dispatcher.
    /// </summary>
    private void WaitForApplyThenRun(bool hasChanges)
    {
        try
        {
            int start = NetworkHelper.GetTickCount();
            while (this.HasApplyPending && NetworkHelper.GetTickCount() - start <= 40000)
            {
                Thread.Sleep(100);
            }
            AppDialogs.MainWindow.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                this.ShowApplyResult(hasChanges);
            }), new object[0]);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Flags still raised mean a timeout or a refusal, which is logged and shown. Otherwise a
    /// successful write asks whether to reboot. When nothing was sent, a stored error is shown, or
    /// else an informational message.
    /// </summary>
    private void ShowApplyResult(bool hasChanges)
    {
        if (this.HasApplyPending)
        {
            Logger.Error(string.Concat(StringTable.Get(-74259476), LocalizationResources.AppResources.RouterDisplayName, StringTable.Get(-74259567)));
            AppDialogs.MainWindow.ShowMessage(string.Concat(StringTable.Get(-74259476), LocalizationResources.AppResources.RouterDisplayName, StringTable.Get(-74274101)), MessageBoxImage.Asterisk);
            return;
        }
        if (hasChanges)
        {
            if (AppDialogs.MainWindow.AskQuestion(StringTable.Get(-74259618), string.Concat(StringTable.Get(-74259632), LocalizationResources.AppResources.RouterDisplayName, StringTable.Get(-74259686)), MessageBoxImage.Question))
            {
                Logger.Info(string.Concat(StringTable.Get(-74259649), LocalizationResources.AppResources.RouterDisplayName));
                this.Reboot();
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(this.applyErrorMessage))
            {
                AppDialogs.MainWindow.ShowMessage(this.applyErrorMessage, MessageBoxImage.Asterisk);
                return;
            }
            Logger.Info(StringTable.Get(-74259671));
            AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74259722), MessageBoxImage.Asterisk);
        }
    }

    private bool RegisterLanDevice(out string error)
    {
        error = string.Empty;

        // An unknown model is filled in from the connection type: cellular links register as
        // cellular routers, and all others as wired ones. The model is stored on the RouterInfo
        // itself.
        if (this.SelectedRouter.GetModel() == DeviceModel.Unknown)
        {
            if (this.SelectedRouter.GetConnectionType() == ConnectionType.Cellular)
            {
                this.SelectedRouter.SetModel(DeviceModel.CellularRouter);
            }
            else
            {
                this.SelectedRouter.SetModel(DeviceModel.WiredRouter);
            }
        }

        ServiceHolder3 service = new ServiceHolder3(this.entityFactory);
        string name = this.RegistrationInitialName;
        Guid? folderId = new Guid?(this.RegistrationInitialFolder.Id);
        Guid routerId = this.SelectedRouter.GetRouterId();
        // The request sends the SHA-1 of the router id's 16 bytes, rather than the id itself,
        // together with the MAC addresses joined into one array and the model.
        LanRegistrationDeviceRequest request = new LanRegistrationDeviceRequest(name, folderId, NetworkHelper.ComputeSha1(routerId.ToByteArray()), this.ConcatMacAddresses(this.SelectedRouter.MacAddresses), this.SelectedRouter.GetModel());
        ApiErrorKind errorKind;
        LanRegisteredDeviceResponse response = service.Register(request, out errorKind);
        if (response == null)
        {
            // A null response fails the step. The message distinguishes a not-signed-in error from
            // any other error.
            error = (errorKind == ApiErrorKind.NotSignedIn) ? StringTable.Get(-74254109) : StringTable.Get(-74254065);
            return false;
        }
        this.authBlob = response.GetAuthBlob();
        this.accessServerAddresses = response.AccessServerAddresses ?? new List<string>();
        // Private servers with a certificate file on disk send it first, and
        // SetCertificateResponse then sends the access servers. Otherwise the list goes out
        // directly.
        if (AppDialogs.Session.IsServerPrivate && this.HasPrivateCertificate())
        {
            this.SendPrivateCertificate();
        }
        else
        {
            this.SendAccessServers(this.accessServerAddresses);
        }
        return true;
    }

    public ICommand RebootCommand
    {
        get
        {
            if (this.rebootCommand == null)
            {
                this.rebootCommand = new RelayCommand(delegate (object parameter)
                {
                    this.Reboot();
                }, delegate (object parameter)
                {
                    return true;
                });
            }

            return this.rebootCommand;
        }
    }

    private void Reboot()
    {
        // Without a selected router nothing is sent. Newer protocols send a Reboot with no body.
        if (this.SelectedRouter != null)
        {
            this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.Reboot, this.CreateAuthMessage(false));
        }
    }

    /// <summary>
    /// Builds a fresh configuration file from each raised flag and clears the flag at once, since
    /// no router replies on this path. Options and date/time are written as one block, and hostname
    /// and bindings only for the admin login.
    /// </summary>
    private void ApplyUsbConfiguration()
    {
        this.configBuilder = new ConfigXmlBuilder(this.Username, this.Password);
        if (this.ApplyOptionsAndDateTime)
        {
            ushort forcePort = this.ForcePortViewModel.ForcePort;
            this.configBuilder.AddSchedule(this.ConnectionMode, forcePort.ToString(), this.ComboProxyType, this.ProxyAddress, this.ProxyPort, this.ProxyUsername, this.ProxyPassword, this.ConnectivityMode);
            this.configBuilder.AddRule(this.DateTimeConfiguration.UseRemoteNTPServer, this.DateTimeConfiguration.NTPServerAddress, this.DateTimeConfiguration.SelectedTimeZone, this.DateTimeConfiguration.UseLocalNTPServer, this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWiFi, this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWAN, this.DateTimeConfiguration.LocalNTPServerInterfaceEnabledToLAN);
            if (this.IsAdmin)
            {
                this.configBuilder.AddValue(this.SystemSettings.Hostname);
                this.configBuilder.AddFlags(this.WebServerSettings.BoundToWiFi, this.WebServerSettings.BoundToWAN, this.WebServerSettings.BoundToLAN);
            }
            this.ApplyOptions = false;
            this.ApplyDateTime = false;
        }
        if (this.ApplyLan)
        {
            this.configBuilder.AddIpRanges(this.LANConfiguration.EnableDHCP, this.LANConfiguration.Addresses.ToList<IpSubnetEntry>());
            this.ApplyLan = false;
        }
        if (this.ApplyWan)
        {
            this.configBuilder.AddIpRange(this.WANConfiguration.EnableDHCP, this.WANConfiguration.Gateway, this.WANConfiguration.Dns1, this.WANConfiguration.Dns2, this.WANConfiguration.IpAddress, this.WANConfiguration.SubnetMask);
            this.ApplyWan = false;
        }
        if (this.ApplyWiFi)
        {
            this.configBuilder.AddFilterRule((ConfigXmlBuilder.AccessMode)this.WiFiConfiguration.Mode, this.WiFiConfiguration.SSID, (ConfigXmlBuilder.FilterScope)this.WiFiConfiguration.SecurityMode, this.WiFiConfiguration.SecurityKey, this.WiFiConfiguration.SecurityUsername, this.WiFiConfiguration.AccessPointPassword, this.WiFiConfiguration.EnableDHCP, this.WiFiConfiguration.Gateway, this.WiFiConfiguration.Dns1, this.WiFiConfiguration.Dns2, this.WiFiConfiguration.IpAddress, this.WiFiConfiguration.SubnetMask, this.WiFiConfiguration.IsEnableNatWiFiToLan);
            this.ApplyWiFi = false;
        }
        if (this.ApplyExportConnectionLog)
        {
            this.configBuilder.AddDateRange(this.ExportConnectionLogConfiguration.DateFrom, this.ExportConnectionLogConfiguration.DateTo);
            this.ApplyExportConnectionLog = false;
        }
        if (this.ApplyVPN)
        {
            this.configBuilder.AddTripleList(this.VPNConfiguration.VPNStaticIpPoolEnabled, this.VPNConfiguration.IPPools.ToList<IpPoolEntry>());
            this.ApplyVPN = false;
        }
        if (this.ApplyInternetSharing)
        {
            this.configBuilder.AddStringList(this.InternetSharingConfiguration.LanEnabled, this.InternetSharingConfiguration.WiFiEnabled, this.InternetSharingConfiguration.SharingModeWhiteList, this.InternetSharingConfiguration.WhiteList.ToList<string>());
            this.ApplyInternetSharing = false;
        }
        if (this.ApplyRoutingMode)
        {
            this.configBuilder.AddAdapterList(this.RoutingModeConfiguration.IsEnabled, this.RoutingModeConfiguration.RoutingTableEntries.ToList<AdapterEntry>());
            this.ApplyRoutingMode = false;
        }
        if (this.ApplyDNAT)
        {
            this.configBuilder.AddPortMappings(this.DNATConfiguration.TableEntries.ToList<PortMappingRule>());
            this.ApplyDNAT = false;
        }
        if (this.ApplyModem)
        {
            this.configBuilder.AddService(this.ModemConfiguration.PIN, this.ModemConfiguration.AutomaticAPNConfiguration, this.ModemConfiguration.Username, this.ModemConfiguration.Password, this.ModemConfiguration.Domain, this.ModemConfiguration.PhoneNumber, this.ModemConfiguration.APN, this.ModemConfiguration.DataRoaming, this.ModemConfiguration.UseServiceCenter, this.ModemConfiguration.ServiceCenter);
            this.ApplyModem = false;
        }
        if (this.ApplySerialPort)
        {
            this.configBuilder.AddAuthMethod(this.SerialPortMode, this.MPIAddress.ToString(), this.MaxFDL.ToString());
            this.ApplySerialPort = false;
        }
        if (this.ApplyPassword)
        {
            // An empty new password adds nothing to the file, but the flag is still cleared.
            if (!string.IsNullOrEmpty(this.NewPassword))
            {
                this.configBuilder.AddPasswordEntry(this.UsernameToUpdate, this.NewPassword);
            }
            this.ApplyPassword = false;
        }
        // A failed check or a failed registration leaves ApplyDomain raised, which stops the file
        // from being saved below. Success clears it, and the certificate is already in the
        // builder.
        if (this.ApplyDomain)
        {
            if (!AppDialogs.Session.SignedIn)
            {
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74253932), MessageBoxImage.Asterisk);
            }
            else if (string.IsNullOrWhiteSpace(this.RegistrationInitialName))
            {
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74253955), MessageBoxImage.Asterisk);
            }
            else if (this.RegistrationInitialFolder == null)
            {
                AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74276468), MessageBoxImage.Asterisk);
            }
            else
            {
                string error;
                if (!this.RegisterUsbDevice(out error))
                {
                    AppDialogs.MainWindow.ShowMessage(error, MessageBoxImage.Hand);
                }
                else
                {
                    this.ApplyDomain = false;
                }
            }
        }
        if (!this.ApplyDomain)
        {
            this.SaveUsbConfigurationOnUiThread();
        }
    }

    private bool RegisterUsbDevice(out string error)
    {
        error = string.Empty;
        ServiceHolder3 service = new ServiceHolder3(this.entityFactory);
        UsbRegistrationDeviceRequest request = new UsbRegistrationDeviceRequest(new Guid?(this.RegistrationInitialFolder.Id));
        ApiErrorKind errorKind;
        UsbRegisteredDeviceResponse response = service.Register(request, out errorKind);
        if (response == null)
        {
            error = StringTable.Get(-74254065);
            return false;
        }
        this.authBlob = response.GetAuthBlob();
        this.accessServerAddresses = response.AccessServerAddresses ?? new List<string>();
        // The first address is used as IP. The second, or the first again if there is only one, is
        // used as Port. Example: a one-entry list gives the same string for both, and an empty
        // list gives empty strings.
        string IP = this.accessServerAddresses.ElementAtOrDefault(0) ?? string.Empty;
        string Port = this.accessServerAddresses.ElementAtOrDefault(1) ?? IP;

        this.configBuilder.AddCertificate(this.authBlob, this.RegistrationInitialName, IP, Port, AppDialogs.Session.IsServerPrivate);
        return true;
    }

    private void SaveUsbConfigurationOnUiThread()
    {
        // Invoke blocks the caller until the file has been written on the main window's thread.
        AppDialogs.MainWindow.Dispatcher.Invoke(new Action(this.SaveUsbConfiguration));
    }

    private void SaveUsbConfiguration()
    {
        try
        {
            // Any write failure is logged and shown with the exception text, and it does not
            // propagate.
            this.configBuilder.SaveToFile(this.UbiquityRouterConfigFile);
            Logger.Info(StringTable.Get(-74252448));
        }
        catch (Exception exception)
        {
            Logger.Error(StringTable.Get(-74252498) + exception.Message);
            AppDialogs.MainWindow.ShowMessage(StringTable.Get(-74252498) + exception.Message, MessageBoxImage.Hand);
        }
    }

    /// <summary>
    /// Runs on a pool thread. When not signed in, it asks the user and, on consent, re-runs itself
    /// after sign-in. Otherwise it loads the folder tree, links each folder to its parent, stores
    /// the result in the session and opens the picker on the UI thread.
    /// </summary>
    private void SelectRegistrationFolder()
    {
        if (!AppDialogs.Session.SignedIn)
        {
            if (!AppDialogs.MainWindow.AskQuestion(StringTable.Get(-74252302), StringTable.Get(-74252387), MessageBoxImage.Question))
            {
                return;
            }
            AppDialogs.Navigator.SignInAndRun(new Action(this.SelectRegistrationFolder));
            return;
        }

        this.BeginFolderRequest();
        ServiceHolder service = new ServiceHolder(this.entityFactory);
        DirectoryFolderResponse root = service.GetDirectoryFolders();
        // A null response only clears the busy flag. No picker is shown.
        if (root == null)
        {
            this.EndFolderRequest();
            return;
        }

        ComponentInfo rootFolder = new ComponentInfo(root, AppDialogs.Session.Domain);
        // Folder ids must be unique, because ToDictionary throws on duplicates. The root is added
        // afterwards under its own id.
        Dictionary<Guid, ComponentInfo> folders = root.Folders
            .Select(folder => new ComponentInfo(folder, null))
            .ToDictionary(folder => folder.Id);
        folders.Add(rootFolder.Id, rootFolder);
        AppDialogs.Session.DirectoryViewModel = new ObservableCollection<ComponentInfo>();
        ObservableCollection<ComponentInfo> directory = AppDialogs.Session.DirectoryViewModel;
        directory.Add(rootFolder);
        // Folders without a parent id, or whose parent is not in the lookup, are left out of
        // DirectoryViewModel.
        foreach (DirectoryFolderResponse folder in root.Folders)
        {
            ComponentInfo child;
            if (folder.ParentFolderID.HasValue && folders.TryGetValue(folder.Id, out child))
            {
                ComponentInfo parent;
                if (folders.TryGetValue(folder.ParentFolderID.Value, out parent))
                {
                    child.SetParent(parent);
                    directory.Add(child);
                }
            }
        }
        this.EndFolderRequest();
        AppDialogs.MainWindow.Dispatcher.BeginInvoke(new Action(this.ShowFolderPicker), new object[0]);
    }

    private void ShowFolderPicker()
    {
        FolderPickerDialog dialog = new FolderPickerDialog();
        dialog.ShowDialog();
        // FinalResult is nullable: a closed dialog without a result counts as cancelled.
        if (!dialog.FinalResult.GetValueOrDefault() || dialog.GetSelectedFolder() == null)
        {
            return;
        }
        ComponentInfo root = AppDialogs.Session.DirectoryViewModel.ElementAtOrDefault(0);
        if (root == null)
        {
            return;
        }
        // The picked id is looked up from the first entry of DirectoryViewModel, the root, so only
        // folders linked under it can be chosen.
        ComponentInfo folder = root.FindById(dialog.GetSelectedFolder().ID);
        if (folder == null)
        {
            return;
        }
        this.RegistrationInitialFolder = folder;
    }

    private void BeginFolderRequest()
    {
        // Queued through the main window's dispatcher because the caller runs on a pool thread.
        AppDialogs.MainWindow.Dispatcher.BeginInvoke(new Action(delegate ()
        {
            this.IsDirectoryFoldersRequesting = true;
        }), new object[0]);
    }

    private void EndFolderRequest()
    {
        AppDialogs.MainWindow.Dispatcher.BeginInvoke(new Action(delegate ()
        {
            this.IsDirectoryFoldersRequesting = false;
        }), new object[0]);
    }

    private void SendAccessServers(IReadOnlyList<string> addresses)
    {
        // The body is the registration token followed by a child list of server addresses.
        // SetAccessServersResponse clears ApplyDomain when the router accepts it.
        RouterMessage message = this.CreateAuthMessage(true);
        message.Objects.Add(this.authBlob);
        RouterMessage servers = new RouterMessage();
        foreach (string address in addresses)
        {
            servers.Objects.Add(address);
        }
        message.Children.Add(servers);
        this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetAccessServers, message);
    }

    private bool HasPrivateCertificate()
    {
        // Looks for one fixed file name in the session's certificate directory. Both the
        // private-server choice in RegisterLanDevice and SendPrivateCertificate use it.
        return File.Exists(Path.Combine(AppDialogs.Session.CertificateDir, StringTable.Get(-74283007)));
    }

    private void SendPrivateCertificate()
    {
        if (!this.HasPrivateCertificate())
        {
            return;
        }
        // The message nests a files child holding one file entry made of the file name and its
        // bytes.
        string path = Path.Combine(AppDialogs.Session.CertificateDir, StringTable.Get(-74283007));
        byte[] data = File.ReadAllBytes(path);
        RouterMessage message = this.CreateAuthMessage(true);
        RouterMessage files = new RouterMessage();
        message.Children.Add(files);
        RouterMessage file = new RouterMessage();
        files.Children.Add(file);
        file.Objects.Add(Path.GetFileName(path));
        file.Objects.Add(data);
        this.SendCommand(this.SelectedRouter.GetRouterId(), MessageType.SetCertificate, message);
    }

    private byte[] ConcatMacAddresses(List<byte[]> addresses)
    {
        // Each address contributes exactly 6 bytes at offset i * 6. Two addresses give 12 bytes,
        // with the second starting at index 6. An array shorter than 6 bytes makes BlockCopy
        // throw, and extra bytes are ignored.
        byte[] array = new byte[addresses.Count * 6];
        for (int i = 0; i < addresses.Count; i++)
        {
            Buffer.BlockCopy(addresses[i], 0, array, i * 6, 6);
        }
        return array;
    }

    private void SendCommand(Guid routerId, MessageType type, RouterMessage message)
    {
        // Every outgoing message passes through here, with the router id taken from discovery or
        // the broadcast id.
        this.transport.Send(routerId, type, message);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises each name in order through the single-name overload.
    /// </summary>
    protected void NotifyPropertyChanged(string[] propertyNames)
    {
        foreach (string propertyName in propertyNames)
        {
            this.NotifyPropertyChanged(propertyName);
        }
    }

    protected void NotifyPropertyChanged(string propertyName)
    {
        // The handler is copied to a local first, so a subscriber removed between the null check
        // and the call cannot cause a null call.
        PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public string Error
    {
        get
        {
            // Always empty. Per-field checks happen in the indexer.
            return string.Empty;
        }
    }

    public string this[string columnName]
    {
        get
        {
            // Only the login name is validated, and an empty value gives a table message. Every
            // query also asks WPF to re-evaluate command CanExecute states.
            string result = string.Empty;
            if (columnName == StringTable.Get(-74257894))
            {
                if (this.Username.Length == 0)
                {
                    result = StringTable.Get(-74252477);
                }
            }
            CommandManager.InvalidateRequerySuggested();
            return result;
        }
    }
}
