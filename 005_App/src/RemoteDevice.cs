using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using ZENSATIA.Common;

/// <summary>
/// Implements INotifyPropertyChanged by hand, and every notification goes through
/// RaisePropertyChanged, so a binding only refreshes for the names that some setter raises.
/// </summary>
internal sealed class RemoteDevice : INotifyPropertyChanged
{
    private int _id;
    private byte[]? _guid;
    private string? _name;
    private string? _anonymousID;
    private string? _anonymousPassword;
    private string? _path;
    /// <summary>
    /// The private constructor fills this with the two firewall defaults a device can take, keyed
    /// by AddressFamily2 with localized labels, for a picker bound to DefaultFirewallActionOptions.
    /// </summary>
    private readonly Dictionary<AddressFamily2, string> _defaultFirewallActionOptions = new();
    private AddressFamily2 _defaultFirewallAction = AddressFamily2.PRIVATE;
    private bool _dontInheritFirewallPolicies;
    private PermissionFlags _positivePermissionMask;
    private string? _notes;
    private int _osPlatformID;
    private int _osMajor;
    private int _osMinor;
    private int _osServicePack;
    private int _osSuiteMask;
    private int _osBuild;
    private SystemFamily _systemFamily;
    private int _oemID;
    private uint _clientVersion;
    private ZENSATIAVersion? _firmwareVersion;
    private uint _protocolVersion;
    private uint _protocolFlags;
    private byte[]? _macAddress;
    /// <summary>
    /// The MacAddress setter keeps this in step with _macAddress; it starts empty so a display
    /// binding never reads null.
    /// </summary>
    private string _macAddressDisplay = string.Empty;
    private DateTime _dateConnected;
    private int _clientBrandID;
    private int _tagSoftwareLicense;
    /// <summary>
    /// Starts as an empty collection so Count, the Linq queries and the formatted license strings
    /// work before any source has been applied.
    /// </summary>
    private ObservableCollection<DeviceLicense> _licenses = [];
    private bool _isOnline;
    private DateTimeOffset? _requestAssistanceDateOpen;
    private string? _requestAssistanceName;
    private string? _requestAssistanceContactInformation;
    private string? _requestAssistanceDescription;
    private string? _privateIP;
    private string? _privateBridgeIP;
    private string? _privateWanIP;
    private string? _publicIP;
    private TimePoint? _domainRegistrationTime;
    private TimePoint? _lastLoginTime;
    private TimePoint? _lastLogoffTime;
    private bool _isOwn;
    private int _tap;
    private GeoLocation? _devLocation;
    private bool _runtimeRequireUserAuthorization;
    private bool _canRequestAssistance;
    private DateTime? _currentRequestAssistanceExpirationDate;
    private DateTime? _requestAssistanceExpirationDate;
    private UpdateInfo.CpuArchitecture _cpuArchitecture;
    private UpdateInfo.UpdateStatus _updateStatus;
    private readonly ObservableCollection<DesktopSession> _desktopSessions = [];
    private ObservableCollection<string> _displays = [];
    /// <summary>
    /// Index into Displays, where position 0 is always the header entry written first by
    /// RefreshDisplays.
    /// </summary>
    private int _selectedDisplay = 0;
    /// <summary>
    /// Null for devices built from an announcement. EditableName, the Edit* setters and
    /// SetDeviceName dereference it with the null-forgiving operator, so they need a device built
    /// from the ClientIdentity constructor; Status, StatusColor, IsBehindSameLAN and the peer
    /// timing properties check it for null.
    /// </summary>
    private ClientIdentity? _clientIdentity;
    /// <summary>
    /// Only the announcement constructor sets these two; PeerToPeerKeepAliveTime and
    /// PeerResponseTimeout fall back to them when no ClientIdentity is attached, and they stay zero
    /// otherwise.
    /// </summary>
    private readonly int _peerToPeerKeepAliveTime;
    private readonly int _peerResponseTimeout;

    /// <summary>
    /// Builds a device from a local announcement: announced values go through the setters, identity
    /// fields (GUID, ID, public IP, anonymous credentials, licenses) are reset to empty values, and
    /// the device starts online.
    /// </summary>
    public RemoteDevice(DeviceAnnouncementObject a, int keepAliveTime, int peerResponseTimeout, string name) : this()
    {
        _peerToPeerKeepAliveTime = keepAliveTime;
        _peerResponseTimeout = peerResponseTimeout;

        // No handler can be attached to PropertyChanged during construction, so the notifications
        // these setters raise reach nobody and the calls only store values.
        PositivePermissionMask = a.Flags;
        ProtocolVersion = a.ProtocolVersion;
        ProtocolFlags = a.ProtocolFlags;
        ClientVersion = a.ClientVersion;
        // The number is cast to SystemFamily with no range check; an unlisted value is not a
        // router and falls into the default branch of SystemFamilyDisplay.
        SystemFamily = (SystemFamily)a.SystemFamily;
        OSPlatformID = a.OSPlatformID;
        PrivateIP = a.PrivateIP;
        PrivateBridgeIP = a.PrivateBridgeIP;
        PrivateWANIP = a.PrivateWANIP;
        TAP = a.TAP;
        // Gives announcement-built devices a non-null FirmwareVersion, which
        // FirmwareVersionDisplay depends on.
        FirmwareVersion = new ZENSATIAVersion(a.FirmwareVersion);

        IsOwn = false;
        GUID = [];
        ID = 0;

        Name = name;
        PublicIP = string.Empty;
        AnonymousID = string.Empty;
        AnonymousPassword = string.Empty;
        Licenses = [];

        IsOnline = true;
    }

    /// <summary>
    /// Ties the device to a ClientIdentity and leaves everything else at its default until an
    /// Apply* method runs, so FirmwareVersion stays null and IsOnline false until then.
    /// </summary>
    public RemoteDevice(ClientIdentity identity) : this()
    {
        _clientIdentity = identity;
    }

    /// <summary>
    /// Shared by both public constructors; it registers the PRIVATE and ALLOW firewall choices, and
    /// PRIVATE is also the initial DefaultFirewallAction.
    /// </summary>
    private RemoteDevice()
    {
        _defaultFirewallActionOptions.Add(AddressFamily2.PRIVATE, LocalizationResources.AppResources.PrivateNetwork);
        _defaultFirewallActionOptions.Add(AddressFamily2.ALLOW, LocalizationResources.AppResources.AllowInternet);

        _desktopSessions = [];
        _displays = [];
    }

    /// <summary>
    /// Green and grey brushes, the same colours StatusColor uses for a connected online device and
    /// for any other state.
    /// </summary>
    private static readonly System.Windows.Media.SolidColorBrush ONLINE = new(Color.FromRgb(0, 153, 0));
    private static readonly System.Windows.Media.SolidColorBrush OFFLINE = new(Color.FromRgb(85, 85, 85));

    /// <summary>
    /// Copies a ClientStatus onto the device. Unlike ApplyDeviceDetails and ApplyDeviceRecord, it
    /// leaves OS data, system family, firmware and online state unchanged.
    /// </summary>
    public void ApplyDeviceInfo(ClientStatus info)
    {
        GUID = info.DeviceGUID;
        Name = info.Name;
        PrivateIP = info.PrivateIP;
        PrivateBridgeIP = info.PrivateBridgeIP;
        PrivateWANIP = info.PrivateWANIP;
        PublicIP = info.PublicIP;
        TAP = info.TAPDevice;
        IsOwn = info.IsOwned;
        ProtocolFlags = info.ProtocolFlags;
        ClientVersion = info.ClientVersion;
        ProtocolVersion = info.ProtocolVersion;
        PositivePermissionMask = info.AuthorizationMask;

        // Licenses already present win: once the list has any entry, from an earlier call or a
        // full details update, a status update never adds to it.
        if (Licenses.Count != 0)
        {
            return;
        }
        
        // Seeds one license that carries only the reported type, with an empty key and zero
        // numeric fields; the types NONE and NOT_AVAILABLE add nothing.
        if (info.LicenseType != PayloadData.NONE && info.LicenseType != PayloadData.NOT_AVAILABLE)
        {
            Licenses.Add(new DeviceLicense(info.LicenseType, string.Empty, 0, 0, 0u, false));
        }
    }

    /// <summary>
    /// Full refresh from a list node. OSPlatformID, ProtocolFlags and SystemFamily, which drives
    /// IsRouter, are assigned before ProcessLicenseList, because each new DeviceLicense is built
    /// from those current values.
    /// </summary>
    public void ApplyDeviceDetails(EhomeListNode info)
    {
        Name = info.StationName;
        ID = info.StationId;
        Name = info.StationName;
        PublicIP = info.StationPublicIP;
        PrivateIP = info.StationLocalIP;
        PrivateBridgeIP = info.StationLocalBridgeIP;
        PrivateWANIP = info.StationLocalWanIP;
        ProtocolVersion = (uint)info.ProtocolVersion;
        ProtocolFlags = (uint)info.ProtocolFlags;
        ClientVersion = (uint)info.ClientVersion;
        OEMID = info.StationOemId;
        OSPlatformID = info.StationOsPlatformId;
        OSMajor = info.StationOsMajor;
        OSMinor = info.StationOsMinor;
        OSBuild = info.StationOsBuild;
        OSServicePack = info.StationOsServicePack;
        OSSuiteMask = info.StationOsSuiteMask;
        SystemFamily = (SystemFamily)info.StationPlatformId;
        // Replaces the whole license list with licenses built from the node, so a license added
        // earlier by ApplyDeviceInfo does not survive.
        ProcessLicenseList(info.StationLicenseList, OSPlatformID, ProtocolFlags);
        MacAddress = info.StationTapMacAddress;
        DomainRegistrationTime = info.StationRegistrationTime;
        LastLoginTime = info.StationUserLoginTimeObject;
        LastLogOffTime = info.StationLastLogOffObject;
        Path = Path;
        GUID = info.StationGUID;
        PositivePermissionMask = (PermissionFlags)info.StationAuthorizationMask;
        DontInheritFirewallPolicies = info.StationDontInheritFirewall;
        // This method and ApplyDeviceRecord are where the firewall fields take new values;
        // EditDefaultFirewallAction and EditDontInheritFirewallPolicies only send a request and
        // leave the fields as they are.
        DefaultFirewallAction = info.StationDefaultFirewall;
        ClientBrandID = info.StationClientBrandID;
        TagSoftwareLicense = info.StationTagSoftwareLicense;
        Notes = info.StationNotes;
        UpdateStatus = (UpdateInfo.UpdateStatus)info.StationUpdateStatus;
        CPUArchitecture = (UpdateInfo.CpuArchitecture)info.StationCPUArchitecture;
        IsOnline = info.StationIsOnline;
        
        // An open time that is null or equal to DateValues.Minimum means no open request and is
        // stored as null. Otherwise Moment and Offset are combined into a DateTimeOffset, which
        // makes IsAssistanceRequested true.
        RequestAssistanceDateOpen = info.StationRequestAssistanceOpen == null || info.StationRequestAssistanceOpen.Moment == DateValues.Minimum
            ? null
            : new DateTimeOffset(info.StationRequestAssistanceOpen.Moment,
                info.StationRequestAssistanceOpen.Offset);

        FirmwareVersion = new ZENSATIAVersion(info.StationFirmwareVersion);
    }

    /// <summary>
    /// Same flow as ApplyDeviceDetails for a DeviceRecord, with the same ordering before
    /// ProcessLicenseList, and it also carries location, runtime authorization and assistance
    /// request fields.
    /// </summary>
    public void ApplyDeviceRecord(DeviceRecord info)
    {
        Name = info.Name;
        ID = info.Id;
        Name = info.Name;
        PublicIP = info.PublicIP;
        PrivateIP = info.LocalIP;
        PrivateBridgeIP = info.LocalBridgeIP;
        PrivateWANIP = info.LocalWanIP;
        ProtocolVersion = (uint)info.ProtocolVersion;
        ProtocolFlags = (uint)info.ProtocolFlags;
        ClientVersion = (uint)info.ClientVersion;
        OEMID = info.OemId;
        OSPlatformID = info.OsPlatformId;
        OSMajor = info.OsMajor;
        OSMinor = info.OsMinor;
        OSBuild = info.OsBuild;
        OSServicePack = info.OsServicePack;
        OSSuiteMask = info.OsSuiteMask;
        SystemFamily = (SystemFamily)info.PlatformId;
        ProcessLicenseList(info.LicenseList, OSPlatformID, ProtocolFlags);

        MacAddress = info.TapMacAddress;
        DomainRegistrationTime = info.RegistrationTime;
        LastLoginTime = info.UserLoginTime;
        LastLogOffTime = info.LastLogOffTime;
        Path = Path;
        GUID = info.GUID;
        PositivePermissionMask = (PermissionFlags)info.AuthorizationMask;
        DontInheritFirewallPolicies = info.DontInheritFirewall;
        DefaultFirewallAction = info.DefaultFirewall;
        ClientBrandID = info.ClientBrandID;
        TagSoftwareLicense = info.TagSoftwareLicense;
        Notes = info.Notes;
        UpdateStatus = (UpdateInfo.UpdateStatus)info.UpdateStatus;
        CPUArchitecture = (UpdateInfo.CpuArchitecture)info.CPUArchitecture;
        IsOnline = info.IsOnline;
        // The coordinates arrive as integers scaled by 10^7 and are divided back to degrees, so
        // 473977420 becomes 47.397742. A record with either value 0 later makes HasGeoLocation
        // false.
        DevLocation = new GeoLocation(info.Latitude / 10000000d, info.Longitude / 10000000d, info.Accuracy);
        FirmwareVersion = new ZENSATIAVersion(info.FirmwareVersion);
        RuntimeRequireUserAuthorization = info.RequireUserAuthorization;           
        // Order matters here. Setting CanRequestAssistance to false clears the current expiration,
        // and through it RequestAssistanceExpirationDate; the next assignment then writes the
        // record's expiration, so the record value always ends up stored.
        CanRequestAssistance = info.CanRequestAssistance;
        // DateValues.Minimum means no expiration and is stored as null.
        CurrentRequestAssistanceExpirationDate = info.RequestAssistanceExpiration == DateValues.Minimum ? null : info.RequestAssistanceExpiration;
        // Unlike ApplyDeviceDetails, this reads RequestAssistanceOpen without a null check, so a
        // DeviceRecord must always carry it.
        RequestAssistanceDateOpen = info.RequestAssistanceOpen.Moment == DateValues.Minimum
            ? null
            : new DateTimeOffset(info.RequestAssistanceOpen.Moment, info.RequestAssistanceOpen.Offset);
        RequestAssistanceName = info.RequestAssistanceName;
        RequestAssistanceContactInformation = info.RequestAssistanceContact;
        RequestAssistanceDescription = info.RequestAssistanceDescription;
    }

    /// <summary>
    /// Partial update from an assistance lookup item: only identity, versions, addresses, online
    /// state and login times change, while permissions, OS data, firmware and licenses keep their
    /// current values.
    /// </summary>
    public void ApplyAssistanceRequest(LogLoopupItemObject info)
    {
        Name = info.lloStationName;
        ID = info.lloStationID;
        GUID = info.lloStationGUID;
        ProtocolVersion = info.lloStationProtocolVersion;
        ProtocolFlags = info.lloStationProtocolFlags;
        ClientVersion = info.lloStationClientVersion;
        PublicIP = info.lloStationPublicIP;
        PrivateIP = info.lloStationLocalIP;
        PrivateBridgeIP = info.lloStationLocalBridgeIP;
        PrivateWANIP = info.lloStationLocalWanIP;
        IsOnline = info.lloStationIsOnline;
        LastLoginTime = info.lloStationUserLoginTimeObject;
        LastLogOffTime = info.lloStationLastLogOffObject;
    }

    /// <summary>
    /// Only the mask changes; the setter's notifications refresh every property derived from it.
    /// </summary>
    public void ApplyPermissions(StationNLM update)
    {
        PositivePermissionMask = update.AuthorizationMask;
    }


    /// <summary>
    /// Plain field with no change notification, so bindings to ID do not refresh when it is
    /// reassigned.
    /// </summary>
    public int ID
    {
        get => _id;
        set => _id = value;
    }

    public byte[]? GUID
    {
        get => _guid;

        set
        {
            // == compares array references, so a new array with the same bytes still counts as a
            // change and raises both notifications.
            if (_guid == value)
            {
                return;
            }

            _guid = value;
            RaisePropertyChanged(nameof(GUID));
            RaisePropertyChanged(nameof(DisplayedGUID));
        }
    }

    /// <summary>
    /// Formatted again on each read from the current GUID bytes; the GUID setter raises its name.
    /// </summary>
    public string DisplayedGUID => AddressMatcher.FormatGuid(this.GUID);

    public string Name
    {
        // The null-forgiving getter can still return null before any name is set, for example on a
        // device built from a ClientIdentity.
        get => _name!;

        set
        {
            if (_name == value)
            {
                return;
            }

            _name = value;
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(EditableName));
        }
    }

    public string EditableName
    {
        get
        {
            // The localized NoName text stands in for a null or empty name, and the setter maps
            // that same text back to an empty string before comparing.
            if (string.IsNullOrEmpty(Name))
            {
                return LocalizationResources.AppResources.NoName;
            }

            return Name;
        }

        set
        {
            var tmp = value == LocalizationResources.AppResources.NoName ? string.Empty : value;
            if (tmp == Name)
            {
                return;
            }

            // Sends the new name through ClientIdentity only. Name is not changed by this setter,
            // so the shown value changes only when Name itself is later assigned.
            this.SetDeviceName(tmp);
        }
    }

    public string? AnonymousID
    {
        // AnonymousID and AnonymousPassword are plain fields with no change notification.
        get => _anonymousID!;
        set => _anonymousID = value;
    }

    public string? AnonymousPassword
    {
        get => _anonymousPassword!;
        set => _anonymousPassword = value;
    }

    public string? Path
    {
        get => _path;
        set
        {
            if (_path == value)
            {
                return;
            }

            _path = value;
            RaisePropertyChanged(nameof(Path));
        }
    }

    /// <summary>
    /// Returns the dictionary built in the private constructor itself, not a copy, so any change
    /// made through it is seen by every later read.
    /// </summary>
    public Dictionary<AddressFamily2, string> DefaultFirewallActionOptions => _defaultFirewallActionOptions;

    public AddressFamily2 DefaultFirewallAction
    {
        get => _defaultFirewallAction;

        set
        {
            if (_defaultFirewallAction == value)
            {
                return;
            }

            _defaultFirewallAction = value;
            this.RaisePropertyChanged(nameof(DefaultFirewallAction));
            // EditDefaultFirewallAction reads the same field, so this setter raises its name as
            // well.
            this.RaisePropertyChanged(nameof(EditDefaultFirewallAction));
        }
    }

    // The same as above, but for editing this value.
    public AddressFamily2 EditDefaultFirewallAction
    {
        // Reads the stored default; writing through the setter below does not change it.
        get => _defaultFirewallAction;
        // Sends the chosen action through ClientIdentity, with the boolean arguments set
        // differently from SetDeviceName and EditDontInheritFirewallPolicies.
        // _defaultFirewallAction keeps its old value until DefaultFirewallAction is assigned.
        set => _clientIdentity!.SetDeviceProperties(this.GUID, string.Empty, false, false, true, value);
    }

    public bool DontInheritFirewallPolicies
    {
        get => _dontInheritFirewallPolicies;
        set
        {
            if (_dontInheritFirewallPolicies == value)
            {
                return;
            }

            _dontInheritFirewallPolicies = value;
            this.RaisePropertyChanged(nameof(DontInheritFirewallPolicies));
            this.RaisePropertyChanged(nameof(EditDontInheritFirewallPolicies));
        }
    }

    public bool EditDontInheritFirewallPolicies
    {
        get => _dontInheritFirewallPolicies;
        set
        {
            // Sends the new flag through ClientIdentity and leaves _dontInheritFirewallPolicies
            // unchanged. For a device whose mask includes the network security permission, this
            // device's firewall rules are then refreshed by ID.
            _clientIdentity!.SetDeviceProperties(this.GUID, string.Empty, true, value, false, AddressFamily2.PRIVATE);
            if (this.IsNetworkSecurity)
            {
                _clientIdentity.RefreshFirewallRules(0, this.ID);
            }
        }
    }

    public PermissionFlags PositivePermissionMask
    {
        get => _positivePermissionMask;
        set
        {
            if (value == _positivePermissionMask)
            {
                return;
            }

            _positivePermissionMask = value;
            // One mask change fans out to all of these resolved property names. A new property
            // that reads _positivePermissionMask only refreshes in bindings if its name is raised
            // here too.
            RaisePropertyChanged(StringResolver.Get(1213856201));
            RaisePropertyChanged(StringResolver.Get(1213856236));
            RaisePropertyChanged(StringResolver.Get(1213856012));
            RaisePropertyChanged(StringResolver.Get(1213856045));
            RaisePropertyChanged(StringResolver.Get(1213856078));
            RaisePropertyChanged(StringResolver.Get(1213856106));
            RaisePropertyChanged(StringResolver.Get(1213855380));
            RaisePropertyChanged(StringResolver.Get(1213855362));
            RaisePropertyChanged(StringResolver.Get(1213855394));
            RaisePropertyChanged(StringResolver.Get(1213855485));
            RaisePropertyChanged(StringResolver.Get(1213855456));
            RaisePropertyChanged(StringResolver.Get(1213855238));
            RaisePropertyChanged(StringResolver.Get(1213855278));
            RaisePropertyChanged(StringResolver.Get(1213855315));
            RaisePropertyChanged(StringResolver.Get(1213855354));
            RaisePropertyChanged(StringResolver.Get(1213855647));
            RaisePropertyChanged(StringResolver.Get(1213855623));
            RaisePropertyChanged(StringResolver.Get(1213855663));
            RaisePropertyChanged(StringResolver.Get(1213857718));
            RaisePropertyChanged(StringResolver.Get(1213855689));
            RaisePropertyChanged(StringResolver.Get(1213855725));
            RaisePropertyChanged(StringResolver.Get(1213855501));
            RaisePropertyChanged(StringResolver.Get(1213855536));
            RaisePropertyChanged(StringResolver.Get(1213855571));
            RaisePropertyChanged(StringResolver.Get(1213855605));
            RaisePropertyChanged(StringResolver.Get(1213854865));
            RaisePropertyChanged(StringResolver.Get(1213854896));
            RaisePropertyChanged(StringResolver.Get(1213854934));
            RaisePropertyChanged(StringResolver.Get(1213854964));
            RaisePropertyChanged(StringResolver.Get(1213854743));
            RaisePropertyChanged(StringResolver.Get(1213854782));
        }
    }

    /// <summary>
    /// Builds a comma-separated list of permission labels from a mask. When every bit of
    /// GRANT_ADMIN_ALL is set, one combined label replaces the single admin labels, and
    /// GRANT_ALL_RAS does the same for the remote access labels. Network security and installer are
    /// checked separately, and labels come out in the order admin, network security, installer,
    /// remote access.
    /// </summary>
    public static string FormatPermissions(PermissionFlags mask)
    {
        List<string> perms = [];

        // Every bit of GRANT_ADMIN_ALL must be present; a mask with only some of them takes the
        // else branch and lists those bits one by one.
        if ((mask & PermissionFlags.GRANT_ADMIN_ALL) == PermissionFlags.GRANT_ADMIN_ALL)
        {
            perms.Add(StringResolver.Get(1213854760));
        }
        else
        {
            if ((mask & PermissionFlags.GRANT_ADMIN_READ_USERS) == PermissionFlags.GRANT_ADMIN_READ_USERS)
            {
                perms.Add(StringResolver.Get(1213854807));
            }

            if ((mask & PermissionFlags.GRANT_ADMIN_WRITE_USERS) == PermissionFlags.GRANT_ADMIN_WRITE_USERS)
            {
                perms.Add(StringResolver.Get(1213854784));
            }

            if ((mask & PermissionFlags.GRANT_ADMIN_MANAGE_FOLDERS) == PermissionFlags.GRANT_ADMIN_MANAGE_FOLDERS)
            {
                perms.Add(StringResolver.Get(1213854829));
            }

            if ((mask & PermissionFlags.GRANT_ADMIN_VIEW_STATISTICS) == PermissionFlags.GRANT_ADMIN_VIEW_STATISTICS)
            {
                perms.Add(StringResolver.Get(1213855128));
            }

            if ((mask & PermissionFlags.GRANT_ADMIN_MANAGE_DEVICES) == PermissionFlags.GRANT_ADMIN_MANAGE_DEVICES)
            {
                perms.Add(StringResolver.Get(1213855164));
            }
        }

        // Tested outside both groups, so this label appears whether or not a combined label was
        // used.
        if ((mask & PermissionFlags.GRANT_NETWORK_SECURITY) == PermissionFlags.GRANT_NETWORK_SECURITY)
        {
            perms.Add(StringResolver.Get(1213855137));
        }

        if ((mask & PermissionFlags.GRANT_INSTALLER) == PermissionFlags.GRANT_INSTALLER)
        {
            perms.Add(StringResolver.Get(1213855182));
        }

        if ((mask & PermissionFlags.GRANT_ALL_RAS) == PermissionFlags.GRANT_ALL_RAS)
        {
            perms.Add(StringResolver.Get(1213855223));
        }
        else
        {
            if ((mask & PermissionFlags.GRANT_RAS_DESKTOP_READ) == PermissionFlags.GRANT_RAS_DESKTOP_READ)
            {
                perms.Add(StringResolver.Get(1213855203));
            }

            if ((mask & PermissionFlags.GRANT_RAS_DESKTOP_WRITE) == PermissionFlags.GRANT_RAS_DESKTOP_WRITE)
            {
                perms.Add(StringResolver.Get(1213854984));
            }

            if ((mask & PermissionFlags.GRANT_RAS_VPN) == PermissionFlags.GRANT_RAS_VPN)
            {
                perms.Add(StringResolver.Get(1213855016));
            }

            if ((mask & PermissionFlags.GRANT_RAS_SERIAL) == PermissionFlags.GRANT_RAS_SERIAL)
            {
                perms.Add(StringResolver.Get(1213855053));
            }

            if ((mask & PermissionFlags.GRANT_RAS_FILE_READ) == PermissionFlags.GRANT_RAS_FILE_READ)
            {
                perms.Add(StringResolver.Get(1213855085));
            }

            if ((mask & PermissionFlags.GRANT_RAS_FILE_WRITE) == PermissionFlags.GRANT_RAS_FILE_WRITE)
            {
                perms.Add(StringResolver.Get(1213854357));
            }

            if ((mask & PermissionFlags.GRANT_RAS_CHAT) == PermissionFlags.GRANT_RAS_CHAT)
            {
                perms.Add(StringResolver.Get(1213854396));
            }

            if ((mask & PermissionFlags.GRANT_RAS_SYSTEM) == PermissionFlags.GRANT_RAS_SYSTEM)
            {
                perms.Add(StringResolver.Get(1213854385));
            }
        }

        // Example: a mask with only GRANT_ADMIN_READ_USERS and GRANT_RAS_CHAT gives the read-users
        // label, then ", ", then the chat label.
        string commaSegment = string.Empty;
        foreach (var p in perms)
        {
            commaSegment +=
                // Prepend a ", " if not first string in list.
                (p == perms.First() ? string.Empty : ", ") + p;
        }

        // The list is empty only when none of the tested bits is set, as with mask 0, and then the
        // localized NoPermission text is returned.
        if (!string.IsNullOrWhiteSpace(commaSegment))
        {
            return commaSegment;
        }

        return LocalizationResources.AppResources.NoPermission;
    }

    public string PositivePermissionMaskDisplay => FormatPermissions(this.PositivePermissionMask);

    /// <summary>
    /// This equality test needs all bits of the flag. The Is* properties from IsInstaller on use
    /// "&gt; 0" instead, which is true when any bit of the flag is set.
    /// </summary>
    public bool IsAdministratorWriteUsers => (_positivePermissionMask & PermissionFlags.GRANT_ADMIN_WRITE_USERS) == PermissionFlags.GRANT_ADMIN_WRITE_USERS;

    public bool IsAdministratorReadUsers => (_positivePermissionMask & PermissionFlags.GRANT_ADMIN_READ_USERS) == PermissionFlags.GRANT_ADMIN_READ_USERS;

    public bool IsAdministratorManageFolders => (_positivePermissionMask & PermissionFlags.GRANT_ADMIN_MANAGE_FOLDERS) == PermissionFlags.GRANT_ADMIN_MANAGE_FOLDERS;

    public bool IsAdministratorViewStatistics => (_positivePermissionMask & PermissionFlags.GRANT_ADMIN_VIEW_STATISTICS) == PermissionFlags.GRANT_ADMIN_VIEW_STATISTICS;

    public bool IsInstaller => ((int)_positivePermissionMask & (int)PermissionFlags.GRANT_INSTALLER) > 0;

    /// <summary>
    /// FormatPermissions needs every bit of GRANT_ALL_RAS for its combined label, but this is true
    /// as soon as any of those bits is set.
    /// </summary>
    public bool IsRemoteDesktop => ((int)this._positivePermissionMask & (int)PermissionFlags.GRANT_ALL_RAS) > 0;

    public bool IsRemoteAccessDesktopRead => ((int)this._positivePermissionMask & (int)PermissionFlags.GRANT_RAS_DESKTOP_READ) > 0;

    public bool IsRemoteAccessDesktopWrite => ((int)this._positivePermissionMask & (int)PermissionFlags.GRANT_RAS_DESKTOP_WRITE) > 0;

    public bool IsRemoteAccessFileRead => ((int)this._positivePermissionMask & (int)PermissionFlags.GRANT_RAS_FILE_READ) > 0;

    public bool IsRemoteAccessFileWrite => ((int)_positivePermissionMask & (int)PermissionFlags.GRANT_RAS_FILE_WRITE) > 0;

    public bool IsRemoteAccessVPN => ((int)_positivePermissionMask & (int)PermissionFlags.GRANT_RAS_VPN) > 0;

    public bool IsRemoteAccessSerial => ((int)_positivePermissionMask & (int)PermissionFlags.GRANT_RAS_SERIAL) > 0;

    public bool IsRemoteAccessChat => ((int)_positivePermissionMask & (int)PermissionFlags.GRANT_RAS_CHAT) > 0;

    public bool IsRemoteAccessSystem => ((int)_positivePermissionMask & (int)PermissionFlags.GRANT_RAS_SYSTEM) > 0;

    public bool IsNetworkSecurity => ((int)_positivePermissionMask & (int)PermissionFlags.GRANT_NETWORK_SECURITY) > 0;

    /// <summary>
    /// True for a user who may remote-control or install but may neither write users nor manage
    /// network security.
    /// </summary>
    public bool ShowOnlyDevicePanel => !IsAdministratorWriteUsers && !IsNetworkSecurity && (IsRemoteDesktop || IsInstaller);

    public bool IsRemoteDesktopOrInstaller => IsRemoteDesktop || IsInstaller;

    /// <summary>
    /// Reads bit 0x80000 of ProtocolFlags. The next property reads 0x100000, the bit
    /// SystemCapabilities names SUPPORTS_RAS_SNAPSHOT and labels as augmented reality support.
    /// </summary>
    public bool IsMobileRuntime => (ProtocolFlags & 0x80000u) != 0;

    public bool SupportsAugmentedReality => (ProtocolFlags & 0x100000u) != 0;

    /// <summary>
    /// Needs desktop write permission and a platform other than Unix.
    /// </summary>
    public bool IsCADEnable => this.IsRemoteAccessDesktopWrite && !this.IsLinux;

    public string? Notes
    {
        get => _notes!;
        set
        {
            if (_notes == value)
            {
                return;
            }

            _notes = value;
            RaisePropertyChanged(nameof(Notes));
        }
    }

    public int OSPlatformID
    {
        get => _osPlatformID;
        set
        {
            if (_osPlatformID == value)
            {
                return;
            }

            _osPlatformID = value;
            // Raises resolved names for the properties that depend on the platform ID; OSDisplay
            // also reads the version parts, which the setters below raise.
            RaisePropertyChanged(StringResolver.Get(1213854400));
            RaisePropertyChanged(StringResolver.Get(1213854445));
            RaisePropertyChanged(StringResolver.Get(1213854237));
            RaisePropertyChanged(StringResolver.Get(1213854227));
            RaisePropertyChanged(StringResolver.Get(1213854268));
            RaisePropertyChanged(StringResolver.Get(1213854293));
        }
    }

    public int OSMajor
    {
        get => _osMajor;
        set
        {
            if (_osMajor == value)
            {
                return;
            }

            _osMajor = value;
            RaisePropertyChanged(nameof(OSMajor));
            RaisePropertyChanged(nameof(OSDisplay));
        }
    }

    public int OSMinor
    {
        get => _osMinor;
        set
        {
            if (_osMinor == value)
            {
                return;
            }

            _osMinor = value;
            RaisePropertyChanged(nameof(OSMinor));
            RaisePropertyChanged(nameof(OSDisplay));
        }
    }

    public int OSServicePack
    {
        get => _osServicePack;
        set
        {
            if (_osServicePack == value)
            {
                return;
            }

            _osServicePack = value;
            RaisePropertyChanged(nameof(OSServicePack));
            RaisePropertyChanged(nameof(OSDisplay));
        }
    }

    public int OSSuiteMask
    {
        get => _osSuiteMask;
        set
        {
            if (_osSuiteMask == value)
            {
                return;
            }

            _osSuiteMask = value;
            RaisePropertyChanged(nameof(OSSuiteMask));
            RaisePropertyChanged(nameof(OSDisplay));
        }
    }

    public int OSBuild
    {
        get => _osBuild;
        set
        {
            if (_osBuild == value)
            {
                return;
            }

            _osBuild = value;
            RaisePropertyChanged(nameof(OSBuild));
            RaisePropertyChanged(nameof(OSDisplay));
        }
    }

    public string OSDisplay
    {
        get
        {
            // Zero or a negative platform ID means none was reported and gives an empty string.
            if (this.OSPlatformID <= 0)
            {
                return string.Empty;
            }

            WindowsVersion os_windows;
            
            switch (this.OSPlatformID)
            {
                case (int)PlatformID.Win32NT:
                case (int)PlatformID.WinCE:
                    // Windows platforms are formatted by WindowsVersion, and a positive service
                    // pack adds " SP" and its number; service pack 2 ends the text with " SP2".
                    os_windows = new WindowsVersion((PlatformID)this.OSPlatformID, this.OSMajor, this.OSMinor, this.OSBuild, this.OSSuiteMask);
                    if (this.OSServicePack > 0)
                    {
                        return os_windows.ToString() + " SP" + this.OSServicePack.ToString();
                    }

                    return os_windows.ToString();
                case (int)PlatformID.Unix:
                    // Example: OSMajor 5, OSMinor 15 and OSBuild 0 give "Unix 5.15.0". Service
                    // pack and suite mask are only used in the Windows case.
                    return "Unix " + this.OSMajor + "." + this.OSMinor + "." + this.OSBuild;
                // 101 and 102 are outside the PlatformID values handled above and each gets its
                // own resolved prefix before the version.
                case 101:
                    return StringResolver.Get(1213854671) + this.OSMajor + "." + this.OSMinor + "." + this.OSBuild;
                case 102:
                    return StringResolver.Get(1213854716) + this.OSMajor + "." + this.OSMinor + "." + this.OSBuild;
                // Any other platform number still shows its version after "Unknown ".
                default:
                    return "Unknown " + this.OSMajor + "." + this.OSMinor + "." + this.OSBuild;
            }
        }
    }

    public SystemFamily SystemFamily
    {
        get => _systemFamily;
        set
        {
            if (_systemFamily == value)
            {
                return;
            }

            _systemFamily = value;
            RaisePropertyChanged(StringResolver.Get(1213854694));
            RaisePropertyChanged(StringResolver.Get(1213854483));
            RaisePropertyChanged(StringResolver.Get(1213854464));
            RaisePropertyChanged(StringResolver.Get(1213855725));
            RaisePropertyChanged(StringResolver.Get(1213855501));
            RaisePropertyChanged(StringResolver.Get(1213855689));
            RaisePropertyChanged(StringResolver.Get(1213855623));
            RaisePropertyChanged(StringResolver.Get(1213854506));
            RaisePropertyChanged(StringResolver.Get(1213854293));
        }
    }

    public string SystemFamilyDisplay
    {
        get
        {
            switch (SystemFamily)
            {
                case SystemFamily.PocketPC:
                    return StringResolver.Get(1213853942);
                case SystemFamily.SmartPhone:
                    return StringResolver.Get(1213853737);
                case SystemFamily.Router:
                    return LocalizationResources.AppResources.RouterDisplayName;
                case SystemFamily.Mac:
                    return StringResolver.Get(1213853699);
                case SystemFamily.MobileAndroid:
                    return StringResolver.Get(1213853925);
                case SystemFamily.MobileOther:
                    return StringResolver.Get(1213853710);
                case SystemFamily.Server:
                    return StringResolver.Get(1213853748);
                case SystemFamily.VirtualServerWindows:
                    return StringResolver.Get(1213853789);
                case SystemFamily.VirtualWifi:
                    return StringResolver.Get(1213853767);
                case SystemFamily.VirtualServer:
                    return StringResolver.Get(1213853798);
                case SystemFamily.UsbRouter:
                    // For a USB router the label depends on ClientBrandID: 2 picks one resolved
                    // text and any other value picks the other. ClientBrandID's setter raises only
                    // its own name, so a brand change alone does not refresh this label.
                    return this.ClientBrandID != 2 ? StringResolver.Get(1213854529) : StringResolver.Get(1213854570);
                case SystemFamily.WifiRouter:
                    return StringResolver.Get(1213853847);
                case SystemFamily.VirtualRouter:
                    return StringResolver.Get(1213853887);
                case SystemFamily.MobileWindows:
                    return StringResolver.Get(1213853863);
                case SystemFamily.MobileApple:
                    return StringResolver.Get(1213853915);
                case SystemFamily.VirtualLAN:
                    return StringResolver.Get(1213853903);
                default:
                    // Families not listed above, including numbers outside the enum, end here, and
                    // IsRouter is checked again for them.
                    return this.IsRouter ? LocalizationResources.AppResources.RouterDisplayName : StringResolver.Get(1213854087);
            }
        }
    }

    public int OEMID
    {
        get => _oemID;
        set
        {
            if (_oemID == value)
            {
                return;
            }

            _oemID = value;
            RaisePropertyChanged(nameof(OEMID));
            RaisePropertyChanged(nameof(OEMIDDisplay));
        }
    }

    public string OEMIDDisplay
    {
        get
        {
            // Only OEM ID 1 maps to a label; every other value shows an empty string.
            if (this._oemID == 1)
            {
                return LocalizationResources.AppResources.CompanyName;
            }

            return string.Empty;
        }
    }

    public uint ClientVersion
    {
        get => _clientVersion;
        set
        {
            if (_clientVersion == value)
            {
                return;
            }

            _clientVersion = value;
            RaisePropertyChanged(StringResolver.Get(1213846080));
            RaisePropertyChanged(StringResolver.Get(1213854163));
            RaisePropertyChanged(StringResolver.Get(1213855623));
            RaisePropertyChanged(StringResolver.Get(1213855689));
            RaisePropertyChanged(StringResolver.Get(1213854196));
            RaisePropertyChanged(StringResolver.Get(1213857718));
            RaisePropertyChanged(StringResolver.Get(1213854293));
        }
    }

    public ZENSATIAVersion FirmwareVersion
    {
        get => _firmwareVersion!;
        set
        {
            // Besides its own label, the setter refreshes IsFirmwareZero and
            // IsAvailableForExportDeviceLogs, which both read the version.
            if (_firmwareVersion != value)
            {
                _firmwareVersion = value;
                RaisePropertyChanged(nameof(FirmwareVersion));
                RaisePropertyChanged(nameof(FirmwareVersionDisplay));
                RaisePropertyChanged(nameof(IsFirmwareZero));
                RaisePropertyChanged(nameof(IsAvailableForExportDeviceLogs));
            }
        }
    }

    /// <summary>
    /// Uses the null-forgiving operator. A device built from a ClientIdentity has no firmware
    /// version until ApplyDeviceDetails or ApplyDeviceRecord sets one.
    /// </summary>
    public string FirmwareVersionDisplay => this._firmwareVersion!.ToString();

    /// <summary>
    /// Formats the packed client version number through VersionCodes.Format.
    /// </summary>
    public string ClientVersionDisplay => VersionCodes.Format(_clientVersion);

    public uint ProtocolVersion
    {
        get => _protocolVersion;
        set
        {
            if (_protocolVersion == value)
            {
                return;
            }

            _protocolVersion = value;
            // Only one resolved name is raised here, while several capability properties below
            // compare ProtocolVersion.
            RaisePropertyChanged(StringResolver.Get(1213854293));
        }
    }

    public uint ProtocolFlags
    {
        get => _protocolFlags;
        set
        {
            if (_protocolFlags == value)
            {
                return;
            }

            _protocolFlags = value;
            RaisePropertyChanged(StringResolver.Get(1213846124));
            RaisePropertyChanged(StringResolver.Get(1213855623));
            RaisePropertyChanged(StringResolver.Get(1213855689));
            RaisePropertyChanged(StringResolver.Get(1213855725));
            RaisePropertyChanged(StringResolver.Get(1213855501));
            RaisePropertyChanged(StringResolver.Get(1213854063));
            RaisePropertyChanged(StringResolver.Get(1213854196));
            RaisePropertyChanged(StringResolver.Get(1213854227));
            RaisePropertyChanged(StringResolver.Get(1213857718));
            RaisePropertyChanged(StringResolver.Get(1213853334));
            RaisePropertyChanged(StringResolver.Get(1213854506));
            RaisePropertyChanged(StringResolver.Get(1213854293));
            RaisePropertyChanged(StringResolver.Get(1213853312));
            RaisePropertyChanged(StringResolver.Get(1213854865));
            RaisePropertyChanged(StringResolver.Get(1213854896));
            RaisePropertyChanged(StringResolver.Get(1213854934));
            RaisePropertyChanged(StringResolver.Get(1213854964));
            RaisePropertyChanged(StringResolver.Get(1213854743));
            RaisePropertyChanged(StringResolver.Get(1213853358));
            RaisePropertyChanged(StringResolver.Get(1213853384));
        }
    }

    /// <summary>
    /// Lists localized labels for six ProtocolFlags bits, joined with the localized comma and
    /// space, and returns an empty string when none of them is set.
    /// </summary>
    public string SystemCapabilities
    {
        get
        {
            List<string> caps = [];

            const uint SUPPORTS_PPC = 0x00000001;
            const uint SUPPORTS_P2P = 0x00000002;
            const uint SUPPORTS_RAS_OWN_DESKTOP = 0x00000008;
            const uint SUPPORTS_RAS_USB_SERIAL_BRIDGE = 0x00000100;
            const uint SUPPORTS_RAS_CHAT = 0x00000400;
            const uint SUPPORTS_RAS_SNAPSHOT = 0x00100000;

            // Example: flags 0x00000403 give the VPN, P2P and chat labels, in that order.
            if ((_protocolFlags & SUPPORTS_PPC) > 0)
            {
                caps.Add(LocalizationResources.AppResources.SupportsVPN);
            }

            if ((_protocolFlags & SUPPORTS_P2P) > 0)
            {
                caps.Add(LocalizationResources.AppResources.SupportsP2P);
            }

            if ((_protocolFlags & SUPPORTS_RAS_OWN_DESKTOP) > 0)
            {
                caps.Add(LocalizationResources.AppResources.SupportsRemoteDesktop);
            }

            if ((_protocolFlags & SUPPORTS_RAS_USB_SERIAL_BRIDGE) > 0)
            {
                caps.Add(LocalizationResources.AppResources.SupportsRemoteSerial);
            }

            if ((_protocolFlags & SUPPORTS_RAS_CHAT) > 0)
            {
                caps.Add(LocalizationResources.AppResources.SupportsChat);
            }

            if ((_protocolFlags & SUPPORTS_RAS_SNAPSHOT) > 0)
            {
                caps.Add(LocalizationResources.AppResources.SupportsAugmentedReality);
            }

            string comma_segment = string.Empty;
            foreach (var p in caps)
            {
                // Compares by string value with the first label, so the separator goes before
                // every label after it.
                if (p != caps[0])
                {
                    comma_segment += LocalizationResources.AppResources.Comma + LocalizationResources.AppResources.Space;
                }

                comma_segment += p;
            }

            return comma_segment;
        }
    }

    public byte[]? MacAddress
    {
        get => _macAddress!;
        set
        {
            if (_macAddress == value)
            {
                return;
            }

            _macAddress = value;
            RaisePropertyChanged(nameof(MacAddress));
            // MacAddressDisplay is recomputed here through PacketDecoder.FormatMacAddress, and its
            // private setter raises its own notification. As with GUID, a new array with the same
            // bytes counts as a change.
            MacAddressDisplay = PacketDecoder.FormatMacAddress(_macAddress);
        }
    }

    public string MacAddressDisplay
    {
        get => _macAddressDisplay;
        // Only the MacAddress setter writes this, and it raises every time without comparing.
        private set
        {
            _macAddressDisplay = value;
            RaisePropertyChanged(nameof(MacAddressDisplay));
        }
    }

    private void SetDeviceName(string name)
    {
        // Sends only the name through ClientIdentity; EditDefaultFirewallAction and
        // EditDontInheritFirewallPolicies call the same method with different boolean and firewall
        // arguments.
        _clientIdentity!.SetDeviceProperties(this.GUID, name, false, false, false, AddressFamily2.PRIVATE);
    }

    public DateTime DateConnected
    {
        get => _dateConnected;
        set
        {
            if (_dateConnected == value)
            {
                return;
            }

            _dateConnected = value;
            this.RaisePropertyChanged(nameof(DateConnected));
            // FormattedDateConnected is built from this value, so it is raised here as well.
            this.RaisePropertyChanged(nameof(FormattedDateConnected));
        }
    }

    public int ClientBrandID
    {
        get => _clientBrandID;
        private set
        {
            if (_clientBrandID == value)
            {
                return;
            }

            _clientBrandID = value;
            RaisePropertyChanged(nameof(ClientBrandID));
        }
    }

    public int TagSoftwareLicense
    {
        get => _tagSoftwareLicense;
        private set
        {
            if (_tagSoftwareLicense == value)
            {
                return;
            }

            _tagSoftwareLicense = value;
            RaisePropertyChanged(nameof(TagSoftwareLicense));
        }
    }

    public string FormattedSerialNumbers
    {
        get
        {
            // Joins the displayed serial number of each license and skips blank ones. The
            // separator is added only once text is present, so a blank never leaves a leading
            // comma; serials "A", "" and "B" give "A", the separator, then "B".
            string formatted_numbers = string.Empty;

            foreach (DeviceLicense l in this.Licenses)
            {
                if (string.IsNullOrWhiteSpace(l.GetDisplayedSerialNumber()))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(formatted_numbers))
                {
                    formatted_numbers += LocalizationResources.AppResources.Comma + LocalizationResources.AppResources.Space;
                }

                formatted_numbers += l.GetDisplayedSerialNumber();
            }

            return formatted_numbers;
        }
    }

    public string FormattedLicensesTypes
    {
        get
        {
            // Unlike the serial list, every license is included here, so a license with an empty
            // description still adds a separator.
            string formatted_licenseypes = string.Empty;
            for (int i = 0; i < Licenses.Count; i++)
            {
                if (i != 0)
                {
                    formatted_licenseypes += LocalizationResources.AppResources.Comma + LocalizationResources.AppResources.Space;
                }

                formatted_licenseypes += this.Licenses[i].GetLicenseTypeDescription();
            }

            return formatted_licenseypes;
        }
    }

    public ObservableCollection<DeviceLicense> Licenses
    {
        get => _licenses;
        set
        {
            // There is no equality check: any assignment, even of the same collection, raises
            // these four resolved names. RemoveLicenseBySerial and AddLicense reassign after
            // editing the list in place for this reason. Changes inside the collection raise only
            // its CollectionChanged event.
            _licenses = value;
            RaisePropertyChanged(StringResolver.Get(1213853686));
            RaisePropertyChanged(StringResolver.Get(1213853671));
            RaisePropertyChanged(StringResolver.Get(1213853445));
            RaisePropertyChanged(StringResolver.Get(1213853480));
        }
    }

    public bool HasValidUbiquityLicense
    {
        // True when at least one license's type passes LicenseBoxRules.IsUbiquityType.
        get { return Licenses.Count(license => LicenseBoxRules.IsUbiquityType(license.GetLicenseType())) != 0; }
    }

    /// <summary>
    /// Compares the two public IP strings exactly as reported, and is false when no ClientIdentity
    /// is attached.
    /// </summary>
    public bool IsBehindSameLAN => _clientIdentity != null && _clientIdentity.PublicIP == this.PublicIP;

    public bool HasSoftwareLicense
    {
        // Needs a non-router device, TagSoftwareLicense equal to 0, and at least one FULL_SOFTWARE
        // or UPGRADED_SOFTWARE_DEMO license.
        get { return !this.IsRouter && this.TagSoftwareLicense == 0 && Licenses.Count(license => license.GetLicenseType() == PayloadData.FULL_SOFTWARE || license.GetLicenseType() == PayloadData.UPGRADED_SOFTWARE_DEMO) != 0; }
    }

    public bool IsOnline
    {
        get => _isOnline;
        set
        {
            if (_isOnline == value)
            {
                return;
            }

            _isOnline = value;
            RaisePropertyChanged(StringResolver.Get(1213853519));
            RaisePropertyChanged(StringResolver.Get(1213856730));
            RaisePropertyChanged(StringResolver.Get(1213853564));
            RaisePropertyChanged(StringResolver.Get(1213855623));
            RaisePropertyChanged(StringResolver.Get(1213855689));
            RaisePropertyChanged(StringResolver.Get(1213855663));
            RaisePropertyChanged(StringResolver.Get(1213855725));
            RaisePropertyChanged(StringResolver.Get(1213855501));
            RaisePropertyChanged(StringResolver.Get(1213853550));
            RaisePropertyChanged(StringResolver.Get(1213852818));
        }
    }

    /// <summary>
    /// Needs online state, VPN permission and the bit-0 VPN protocol flag.
    /// </summary>
    public bool IsAvailableForVPN => this.IsOnline && this.IsRemoteAccessVPN && this.SupportsVPN;

    /// <summary>
    /// Reads bit 0x1, the same bit SystemCapabilities calls SUPPORTS_PPC and labels as VPN support.
    /// </summary>
    public bool SupportsVPN => (ProtocolFlags & 1u) == 1u;

    public bool SupportsRemoteDesktop
    {
        get
        {
            // Devices below protocol version 1010 are taken to support remote desktop; from 1010
            // on, bit 0x4 decides. SystemCapabilities lists remote desktop under bit 0x8, which is
            // a different bit.
            if (ProtocolVersion >= 1010)
            {
                return (ProtocolFlags & 0x4u) == 0x4u;
            }
            else
            {
                return true;
            }
        }
    }

    public bool SupportsChat
    {
        get
        {
            // Chat also needs remote desktop support and is excluded for Unix platforms and
            // routers.
            return this.SupportsRemoteDesktop && !this.IsLinux && !IsRouter;
        }
    }

    /// <summary>
    /// Needs protocol 1020 or later, and either a Win32NT platform or one of the three virtual
    /// families.
    /// </summary>
    public bool SupportsRuntimeUserAuthorization => ProtocolVersion >= 1020 && (OSPlatformID == (int)PlatformID.Win32NT || SystemFamily == SystemFamily.VirtualLAN || SystemFamily == SystemFamily.VirtualServer || SystemFamily == SystemFamily.VirtualServerWindows);

    public bool SupportsCanRequestAssistance
    {
        get
        {
            // The tests run in order: mobile or Win32NT devices by protocol version, then
            // non-router WinCE devices by client version 11.9.0, then non-router Unix devices by
            // 11.10.0. A WinCE router skips the second test and fails the third because its
            // platform is not Unix, so the result is false.
            if (IsMobileRuntime || OSPlatformID == (int)PlatformID.Win32NT)
            {
                return ProtocolVersion >= 1023;
            }

            if (OSPlatformID == (int)PlatformID.WinCE && !IsRouter)
            {
                return ClientVersion >= VersionCodes.Pack(11u, 9u, 0u);
            }

            return OSPlatformID == (int)PlatformID.Unix && !IsRouter && ClientVersion >= VersionCodes.Pack(11u, 10u, 0u);
        }
    }

    public bool CanRemoteDesktop => (IsRemoteAccessDesktopRead || IsRemoteAccessDesktopWrite) && SupportsRemoteDesktop;

    /// <summary>
    /// All of these must hold: the device is not a router that is available for VPN; it is online;
    /// it has at least one of desktop, file, serial, system or chat access; and either
    /// ClientVersion is at least 1020000 or the bit-0 VPN flag is clear.
    /// </summary>
    public bool IsAvailableForDesktop => !(IsRouter && IsAvailableForVPN) && IsOnline &&
                                         (CanRemoteDesktop || IsRemoteAccessFileRead || IsRemoteAccessFileWrite || IsRemoteAccessSerial || IsRemoteAccessSystem || IsRemoteAccessChat) &&
                                         (ClientVersion >= 1020000 || (ProtocolFlags & 0x1) != 0x1);

    /// <summary>
    /// Allowed for installers while the status is Available, Scheduled, Failed or Unknown; UpToDate
    /// and Running exclude it.
    /// </summary>
    public bool IsAvailableForUpdateActions => IsInstaller && (this.UpdateStatus == UpdateInfo.UpdateStatus.Available || this.UpdateStatus == UpdateInfo.UpdateStatus.Scheduled || this.UpdateStatus == UpdateInfo.UpdateStatus.Unknown || this.UpdateStatus == UpdateInfo.UpdateStatus.Failed);

    /// <summary>
    /// Displays always starts with a header entry, so a count above 2 means at least two numbered
    /// displays. RefreshDisplays with one display leaves only the header, count 1.
    /// </summary>
    public bool IsAvailableForMultiMonitor => ClientVersion >= VersionCodes.Ver7_9_0A && (Displays.Count > 2);

    /// <summary>
    /// Bit 0x100 is the one SystemCapabilities names SUPPORTS_RAS_USB_SERIAL_BRIDGE. This router
    /// feature and the next both need online state and VPN access; data logging also needs file
    /// read and write, while web pages need desktop read or write.
    /// </summary>
    public bool IsAvailableForDataLogging => IsRouter && (ProtocolFlags & 0x100) == 0x100 && IsOnline && IsRemoteAccessVPN && IsRemoteAccessFileRead && IsRemoteAccessFileWrite;

    public bool IsAvailableForWebpages => IsRouter && (ProtocolFlags & 0x100) == 0x100 && IsOnline && IsRemoteAccessVPN && (IsRemoteAccessDesktopRead || IsRemoteAccessDesktopWrite);

    /// <summary>
    /// Remote serial and remote USB use the same test.
    /// </summary>
    public bool IsAvailableForRemoteSerial => this.IsRemoteAccessSerial && !this.IsMobileRuntime;

    public bool IsAvailableForRemoteUSB => this.IsRemoteAccessSerial && !this.IsMobileRuntime;

    public bool IsAvailableForProcesses => this.IsRemoteAccessSystem && !this.IsMobileRuntime;

    public bool IsAvailableForFileExplorer => (this.IsRemoteAccessFileRead || this.IsRemoteAccessFileWrite) && !this.IsMobileRuntime;

    public bool IsAvailableForChat => IsRemoteAccessChat;

    public bool IsAvailableForRemoteDesktop => this.IsRemoteAccessDesktopRead || this.IsRemoteAccessDesktopWrite;

    /// <summary>
    /// Four families count as routers. IsRouter feeds license construction, SystemFamilyDisplay,
    /// chat support and several availability checks.
    /// </summary>
    public bool IsRouter => SystemFamily == SystemFamily.Router || SystemFamily == SystemFamily.UsbRouter || SystemFamily == SystemFamily.WifiRouter || SystemFamily == SystemFamily.VirtualRouter;

    public bool IsLinux => OSPlatformID == (int)PlatformID.Unix;

    /// <summary>
    /// A missing version counts as zero here, so this property is null-safe, unlike
    /// FirmwareVersionDisplay.
    /// </summary>
    public bool IsFirmwareZero => this.FirmwareVersion == null || this.FirmwareVersion.ToNumber() == 0;

    public bool IsRouterWithRemoteDesktopOrVPN => IsRouter && (SupportsRemoteDesktop || SupportsVPN);

    /// <summary>
    /// Needs protocol 1027 or later and a firmware version other than zero.
    /// </summary>
    public bool IsAvailableForExportDeviceLogs => _protocolVersion >= 1027 && !IsFirmwareZero;

    /// <summary>
    /// Relative asset paths chosen from online state alone; unlike Status, this ignores whether the
    /// ClientIdentity is connected.
    /// </summary>
    public string ImagePath => IsOnline
            ? "Assets/devicestatus-online-128x128.png"
            : "Assets/devicestatus-offline-128x128.png";

    public string Status
    {
        get
        {
            // Without a connected ClientIdentity the state is reported as Unknown, even when
            // IsOnline is true.
            if (_clientIdentity == null || !_clientIdentity.IsConnected)
            {
                return LocalizationResources.AppResources.Unknown;
            }

            if (IsOnline)
            {
                return LocalizationResources.AppResources.Online;
            }

            return LocalizationResources.AppResources.NotConnected;
        }
    }

    public bool IsAssistanceRequested
    {
        get
        {
            // The RequestAssistanceDateOpen setter raises this name along with its own.
            return RequestAssistanceDateOpen.HasValue;
        }
    }

    public DateTimeOffset? RequestAssistanceDateOpen
    {
        get
        {
            return this._requestAssistanceDateOpen;
        }
        set
        {
            if (this._requestAssistanceDateOpen != value)
            {
                this._requestAssistanceDateOpen = value;
                RaisePropertyChanged(nameof(this.RequestAssistanceDateOpen));
                RaisePropertyChanged(nameof(this.IsAssistanceRequested));
            }
        }
    }

    public string? RequestAssistanceName
    {
        get => _requestAssistanceName!;
        set
        {
            if (this._requestAssistanceName == value)
            {
                return;
            }

            this._requestAssistanceName = value;
            RaisePropertyChanged(nameof(this.RequestAssistanceName));
        }
    }

    public string? RequestAssistanceContactInformation
    {
        get => _requestAssistanceContactInformation!;
        set
        {
            if (this._requestAssistanceContactInformation == value)
            {
                return;
            }

            this._requestAssistanceContactInformation = value;
            RaisePropertyChanged(nameof(this.RequestAssistanceContactInformation));
        }
    }

    public string? RequestAssistanceDescription
    {
        get => _requestAssistanceDescription!;
        set
        {
            if (this._requestAssistanceDescription == value)
            {
                return;
            }

            this._requestAssistanceDescription = value;
            RaisePropertyChanged(nameof(this.RequestAssistanceDescription));
        }
    }

    /// <summary>
    /// Green only when a ClientIdentity is attached and connected and the device is online; a new
    /// brush is created on each read.
    /// </summary>
    public SolidColorBrush StatusColor => _clientIdentity != null && _clientIdentity.IsConnected && IsOnline
        ? new SolidColorBrush(Color.FromRgb(0, 153, 0))
        : new SolidColorBrush(Color.FromRgb(85, 85, 85));

    public string? PrivateIP
    {
        get => _privateIP;
        set
        {
            if (_privateIP == value)
            {
                return;
            }

            _privateIP = value;
            this.RaisePropertyChanged(nameof(PrivateIP));
            this.RaisePropertyChanged(nameof(PrivateIPDisplay));
            this.RaisePropertyChanged(nameof(NonReachableIP));
            this.RaisePropertyChanged(nameof(NonReachableIPDisplay));
        }
    }

    /// <summary>
    /// Runs the string through Helpers.StripPipeSuffixes and shows each ';'-separated entry on its
    /// own line.
    /// </summary>
    public string PrivateIPDisplay => Helpers.StripPipeSuffixes(PrivateIP).Replace(';', '\n');

    public string? PrivateBridgeIP
    {
        get => _privateBridgeIP;
        set
        {
            if (_privateBridgeIP == value)
            {
                return;
            }

            _privateBridgeIP = value;
            this.RaisePropertyChanged(nameof(PrivateBridgeIP));
            this.RaisePropertyChanged(nameof(PrivateBridgeIPDisplay));
            // ReachableIP returns this bridge string, so it is raised here, and the unreachable
            // list depends on it as well.
            this.RaisePropertyChanged(nameof(ReachableIP));
            this.RaisePropertyChanged(nameof(NonReachableIP));
            this.RaisePropertyChanged(nameof(NonReachableIPDisplay));
        }
    }

    public string PrivateBridgeIPDisplay => Helpers.StripPipeSuffixes(_privateBridgeIP).Replace(';', '\n');

    public string? PrivateWANIP
    {
        get => _privateWanIP;
        set
        {
            if (_privateWanIP == value)
            {
                return;
            }

            _privateWanIP = value;
            this.RaisePropertyChanged(nameof(PrivateWANIP));
            this.RaisePropertyChanged(nameof(PrivateWANIPDisplay));
            this.RaisePropertyChanged(nameof(NonReachableIP));
            this.RaisePropertyChanged(nameof(NonReachableIPDisplay));
        }
    }

    public string PrivateWANIPDisplay => Helpers.StripPipeSuffixes(_privateWanIP).Replace(';', '\n');

    public string NonReachableIP
    {
        get
        {
            IEnumerable<IpAddressRange> reachable = IpAddressRange.Parse(PrivateBridgeIP);
            IEnumerable<IpAddressRange> privateAddresses = IpAddressRange.Parse(PrivateIP);
            IEnumerable<IpAddressRange> candidates = IpAddressRange.Merge(IpAddressRange.Parse(PrivateWANIP), privateAddresses);
            return GetUnreachablePeerAddresses(reachable, candidates);
        }
    }

    /// <summary>
    /// Raw bridge string, neither filtered nor formatted.
    /// </summary>
    public string ReachableIP => _privateBridgeIP!;

    /// <summary>
    /// Replaces each ';' with "; " so the list reads on one line.
    /// </summary>
    public string NonReachableIPDisplay => Helpers.StripPipeSuffixes(NonReachableIP).Replace(";", "; ");

    public string? PublicIP
    {
        get => _publicIP;
        set
        {
            if (value == _publicIP)
            {
                return;
            }

            _publicIP = value;
            this.RaisePropertyChanged(nameof(PublicIP));
        }
    }

    public TimePoint? DomainRegistrationTime
    {
        get => _domainRegistrationTime;
        set
        {
            if (_domainRegistrationTime == value)
            {
                return;
            }

            _domainRegistrationTime = value;
            RaisePropertyChanged(nameof(DomainRegistrationTime));
            RaisePropertyChanged(nameof(DomainRegistrationTimeDisplay));
        }
    }

    public string DomainRegistrationTimeDisplay
    {
        get
        {
            // DateValues.Minimum and DateValues.Maximum count as unset and, like null, show an
            // empty string.
            if (this.DomainRegistrationTime == null || this.DomainRegistrationTime.Moment == DateValues.Minimum || this.DomainRegistrationTime.Moment == DateValues.Maximum)
            {
                return string.Empty;
            }

            return this.DomainRegistrationTime.ToString();
        }
    }

    public TimePoint? LastLoginTime
    {
        get => _lastLoginTime;
        set
        {
            if (_lastLoginTime == value)
            {
                return;
            }

            _lastLoginTime = value;
            RaisePropertyChanged(nameof(LastLoginTime));
            RaisePropertyChanged(nameof(LastLoginTimeDisplay));
        }
    }

    public string LastLoginTimeDisplay
    {
        get
        {
            if (this.LastLoginTime == null || this.LastLoginTime.Moment == DateValues.Minimum || this.LastLoginTime.Moment == DateValues.Maximum)
            {
                return string.Empty;
            }

            return LastLoginTime.ToString();
        }
    }

    public TimePoint? LastLogOffTime
    {
        get => _lastLogoffTime;
        set
        {
            if (_lastLogoffTime == value)
            {
                return;
            }

            _lastLogoffTime = value;
            this.RaisePropertyChanged(nameof(LastLogOffTime));
            this.RaisePropertyChanged(nameof(LastLogOffTimeDisplay));
        }
    }

    public string LastLogOffTimeDisplay
    {
        get
        {
            // While the device is online, the last log-off time is hidden whatever its value.
            if (this.IsOnline)
            {
                return string.Empty;
            }

            if (this.LastLogOffTime == null || this.LastLogOffTime.Moment == DateValues.Minimum || this.LastLogOffTime.Moment == DateValues.Maximum)
            {
                return string.Empty;
            }

            return this.LastLogOffTime.ToString();
        }
    }

    public bool IsOwn
    {
        get => _isOwn;
        set
        {
            // This setter neither compares nor raises a notification, so bindings to IsOwn do not
            // refresh.
            _isOwn = value;
        }
    }

    public int TAP
    {
        get => _tap;
        set
        {
            if (_tap == value)
            {
                return;
            }

            _tap = value;
            RaisePropertyChanged(nameof(TAP));
        }
    }

    public GeoLocation? DevLocation
    {
        get => _devLocation;
        set
        {
            // Also raises when both the old and the new value are null, since Equals only runs
            // once a location is stored.
            if (_devLocation == null || !_devLocation.Equals(value))
            {
                _devLocation = value;
                RaisePropertyChanged(nameof(DevLocation));
                RaisePropertyChanged(nameof(HasGeoLocation));
            }
        }
    }

    public bool HasGeoLocation
    {
        get
        {
            if (DevLocation == null)
            {
                //no location data
                return false;
            }
            // A coordinate of exactly 0 on either axis counts as no location, so (0, 8.5) returns
            // false.
            if (DevLocation.GetLatitude() == 0 || DevLocation.GetLongitude() == 0)
            {
                //invalid geolocation
                return false;
            }
            return true;
        }
    }

    public bool RuntimeRequireUserAuthorization
    {
        get => _runtimeRequireUserAuthorization;
        set
        {
            if (_runtimeRequireUserAuthorization != value)
            {
                _runtimeRequireUserAuthorization = value;
                RaisePropertyChanged(nameof(this.RuntimeRequireUserAuthorization));
            }
        }
    }

    public bool CanRequestAssistance
    {
        get => _canRequestAssistance;
        set
        {
            if (_canRequestAssistance != value)
            {
                _canRequestAssistance = value;
                RaisePropertyChanged(nameof(this.CanRequestAssistance));
                // Turning the option off clears the current expiration, and through that setter
                // RequestAssistanceExpirationDate too.
                if (!_canRequestAssistance)
                {
                    this.CurrentRequestAssistanceExpirationDate = null;
                }
            }
        }
    }

    public DateTime? CurrentRequestAssistanceExpirationDate
    {
        get => _currentRequestAssistanceExpirationDate;
        set
        {
            if (_currentRequestAssistanceExpirationDate != value)
            {
                this._currentRequestAssistanceExpirationDate = value;
                // The value is copied into RequestAssistanceExpirationDate before the notification
                // is raised. Setting RequestAssistanceExpirationDate directly never flows back
                // into the current value.
                this.RequestAssistanceExpirationDate = value;
                RaisePropertyChanged(nameof(this.CurrentRequestAssistanceExpirationDate));
            }
        }
    }

    public DateTime? RequestAssistanceExpirationDate
    {
        get => _requestAssistanceExpirationDate;
        set
        {
            if (_requestAssistanceExpirationDate != value)
            {
                _requestAssistanceExpirationDate = value;
                RaisePropertyChanged(nameof(this.RequestAssistanceExpirationDate));
            }
        }
    }

    public string? FormattedDateConnected
    {
        // DateTime.ToString formats with the current culture.
        get { return DateConnected.ToString(); }
    }

    public UpdateInfo.CpuArchitecture CPUArchitecture
    {
        get => _cpuArchitecture;
        set
        {
            // There is no equality check, so every assignment raises both notifications.
            _cpuArchitecture = value;
            RaisePropertyChanged(nameof(CPUArchitecture));
            RaisePropertyChanged(nameof(CPUArchitectureDisplay));
        }
    }

    public string CPUArchitectureDisplay
    {
        get
        {
            // Any value other than the four listed architectures shows the localized Unknown text.
            switch (CPUArchitecture)
            {
                case UpdateInfo.CpuArchitecture.ARM64:
                    return "ARM64";

                case UpdateInfo.CpuArchitecture.IA64:
                    return "IA64";

                case UpdateInfo.CpuArchitecture.x86_64:
                    return "x86_64";

                case UpdateInfo.CpuArchitecture.x86:
                    return "x86";

                default:
                    return LocalizationResources.AppResources.Unknown;

            }
        }
    }

    public UpdateInfo.UpdateStatus UpdateStatus
    {
        get => _updateStatus;
        set
        {
            // There is no equality check. Each assignment also refreshes the two labels and
            // IsAvailableForUpdateActions, which all switch on this status.
            _updateStatus = value;
            RaisePropertyChanged(nameof(UpdateStatus));
            RaisePropertyChanged(nameof(UpdateStatusDisplay));
            RaisePropertyChanged(nameof(UpdateActionDisplay));
            RaisePropertyChanged(nameof(IsAvailableForUpdateActions));

        }
    }

    public string UpdateStatusDisplay
    {
        get
        {
            switch (UpdateStatus)
            {
                case UpdateInfo.UpdateStatus.UpToDate:
                    return LocalizationResources.AppResources.UpToDate;

                case UpdateInfo.UpdateStatus.Available:
                    return LocalizationResources.AppResources.Available;

                case UpdateInfo.UpdateStatus.Scheduled:
                    return LocalizationResources.AppResources.Scheduled;

                case UpdateInfo.UpdateStatus.Running:
                    return LocalizationResources.AppResources.Running;

                case UpdateInfo.UpdateStatus.Failed:
                    return LocalizationResources.AppResources.Failed;

                default:
                    return LocalizationResources.AppResources.Unknown;

            }
        }
    }

    public string UpdateActionDisplay
    {
        get
        {
            // Scheduled and Failed offer cancelling the update; every other status offers a check
            // for updates.
            switch (UpdateStatus)
            {
                case UpdateInfo.UpdateStatus.Scheduled:
                case UpdateInfo.UpdateStatus.Failed:
                    return LocalizationResources.AppResources.ButtonCancelUpdate;

                default:
                    return LocalizationResources.AppResources.ButtonCheckForUpdates;

            }
        }
    }

    /// <summary>
    /// Exposes the read-only collection itself; callers add and remove sessions on it directly.
    /// </summary>
    public ObservableCollection<DesktopSession> DesktopSessions => this._desktopSessions;

    public ObservableCollection<string> Displays
    {
        get => _displays;
        set
        {
            // Replacing the collection also refreshes IsAvailableForMultiMonitor, which reads its
            // count.
            this._displays = value;

            this.RaisePropertyChanged(nameof(this.Displays));
            this.RaisePropertyChanged(nameof(this.IsAvailableForMultiMonitor));
        }
    }

    public int SelectedDisplay
    {
        get => _selectedDisplay;
        set
        {
            this._selectedDisplay = value;
            this.RaisePropertyChanged(nameof(this.SelectedDisplay));
        }
    }

    /// <summary>
    /// Rebuilds the display list in place from zero-based inputs. Position 0 is a header, numbered
    /// entries follow only when there are at least two displays, and the hot display is marked with
    /// asterisks.
    /// </summary>
    public void RefreshDisplays(int selectedIndex, int displays, int hotDisplay)
    {
        this._displays.Clear();
        this._displays.Add(LocalizationResources.AppResources.AvailableDisplays);

        // Shifts the zero-based numbers to one-based so they line up with list positions after the
        // header. Example: displays 3, hotDisplay 1 and selectedIndex 0 give the header, " 1 ", "
        // *2* " and " 3 ", and select position 1, the " 1 " entry.
        hotDisplay++;

        selectedIndex++;

        // With zero or one display only the header is written, yet SelectedDisplay is still set to
        // selectedIndex + 1.
        if (displays > 1)
        {
            for (int i = 1; i <= displays; i++)
            {
                if (i == hotDisplay)
                {
                    this._displays.Add(" *" + i + "* ");
                }
                else
                {
                    this._displays.Add(" " + i + " ");
                }
            }
        }

        // SelectedDisplay's setter does not compare values, so this check avoids a redundant
        // notification.
        if (this.SelectedDisplay != selectedIndex)
        {
            this.SelectedDisplay = selectedIndex;
        }

        // Raised even when nothing changed. IsAvailableForMultiMonitor is raised as well, because
        // the number of entries may have changed.
        this.RaisePropertyChanged(nameof(this.Displays));
        this.RaisePropertyChanged(nameof(this.IsAvailableForMultiMonitor));
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Public, so code outside the class can raise a notification for any name, for example after
    /// changing a collection in place.
    /// </summary>
    public void RaisePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Builds each DeviceLicense from the given platform and flags plus the current IsRouter, then
    /// assigns the finished collection once, so the Licenses notifications fire a single time. An
    /// empty source leaves Licenses empty, and a null list throws when enumerated.
    /// </summary>
    private void ProcessLicenseList(List<EntrySource> licenseList, int platform, uint protocolFlags)
    {
        ObservableCollection<DeviceLicense> tmp = [];
        foreach (EntrySource l in licenseList)
        {
            DeviceLicense license = new(l, platform, protocolFlags, IsRouter);
            tmp.Add(license);
        }

        Licenses = tmp;
    }

    public void RemoveLicenseBySerial(string serialNumber)
    {
        // Only the first license whose displayed serial equals the argument is removed; with no
        // match the list and its notifications stay unchanged.
        var license = Licenses.FirstOrDefault(l => l.GetDisplayedSerialNumber() == serialNumber);
        if (license is null)
        {
            return;
        }

        Licenses.Remove(license);
        // Reassigning the same collection makes the Licenses setter raise its notifications again.
        Licenses = Licenses;
    }

    public void AddLicense(PayloadData licenseType, string licenseKey, int authSeats)
    {
        // Any license whose displayed serial equals the key is replaced; the new one is built with
        // the current OSPlatformID, ProtocolFlags and IsRouter.
        var license = Licenses.FirstOrDefault(l => l.GetDisplayedSerialNumber() == licenseKey);
        if (license is not null)
        {
            this.Licenses.Remove(license);
        }

        DeviceLicense license2 = new(licenseType, licenseKey, authSeats, OSPlatformID, ProtocolFlags, IsRouter);
        // newList is the same collection instance, not a copy; the reassignment below only raises
        // the Licenses notifications.
        ObservableCollection<DeviceLicense> newList = Licenses;
        newList.Add(license2);

        Licenses = newList;
    }

    /// <summary>
    /// Prefers the ClientIdentity's current values and falls back to those passed to the
    /// announcement constructor when none is attached.
    /// </summary>
    public int PeerToPeerKeepAliveTime => _clientIdentity?.PeerToPeerKeepAliveTime ?? this._peerToPeerKeepAliveTime;
    public int PeerResponseTimeout => _clientIdentity?.PeerResponseTimeout ?? this._peerResponseTimeout;

    private static string GetUnreachablePeerAddresses(IEnumerable<IpAddressRange> reachablePeers, IEnumerable<IpAddressRange> allAddresses)
    {
        string result = string.Empty;

        foreach (var address in allAddresses)
        {
            // A candidate is skipped as soon as any reachable entry matches it; the rest are
            // joined by ';', with no separator before the first.
            if (reachablePeers.Where(peerAddress => peerAddress.Matches(address)).Any())
            {
                continue;
            }

            result = result + (!string.IsNullOrEmpty(result) ? ";" : string.Empty) + address.ToString();
        }

        return result;
    }

    /// <summary>
    /// Value type holding one IPv4 address as primary and an optional second IPv4 value as
    /// secondary, which IsSameNetwork uses as a mask. The default value has no primary and counts
    /// as empty.
    /// </summary>
    private struct IpAddressRange
    {
        private string? primary;
        private string? secondary;

        public IpAddressRange(string text)
        {
            this.primary = null;
            this.secondary = null;

            string[] parts = text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2 && IsValidIpv4(parts[0]) && IsValidIpv4(parts[1]))
            {
                this.SetPrimary(parts[0]);
                this.SetSecondary(parts[1]);
                return;
            }

            if (parts.Length == 1 && IsValidIpv4(parts[0]))
            {
                this.SetPrimary(parts[0]);
            }
        }

        public string? GetPrimary() => this.primary;

        private void SetPrimary(string? value) => this.primary = value;

        public string? GetSecondary() => this.secondary;

        private void SetSecondary(string? value) => this.secondary = value;

        public bool IsEmpty() => string.IsNullOrEmpty(this.GetPrimary());

        public bool HasSecondary() => !string.IsNullOrEmpty(this.GetSecondary());

        public bool Matches(IpAddressRange other)
        {
            if (this.IsEmpty() || other.IsEmpty())
            {
                return false;
            }

            if (this.GetPrimary() == other.GetPrimary())
            {
                return true;
            }

            if (!this.HasSecondary() || !other.HasSecondary())
            {
                return false;
            }

            return IsSameNetwork(this.GetPrimary()!, this.GetSecondary()!, other.GetPrimary()!, other.GetSecondary()!);
        }

        public static bool IsValidIpv4(string? text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            string[] octets = text!.Trim().Split('.');
            if (octets.Length != 4)
            {
                return false;
            }

            foreach (string octet in octets)
            {
                if (!TryParseOctet(octet, out uint value))
                {
                    return false;
                }

                if (value > 255u)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Entries are separated by ';' and empty pieces are skipped. Invalid entries are dropped,
        /// so the result may be empty. A null input gives an empty result.
        /// </summary>
        public static IEnumerable<IpAddressRange> Parse(string? text)
        {
            string[] entries = (text ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // The result is turned into a list, so the repeated enumeration in
            // GetUnreachablePeerAddresses and Merge does not rebuild the ranges.
            return entries.Select(entry => new IpAddressRange(entry)).Where(range => !range.IsEmpty()).ToList();
        }

        public static IEnumerable<IpAddressRange> Merge(IEnumerable<IpAddressRange> addresses, IEnumerable<IpAddressRange> others)
        {
            List<IpAddressRange> merged = new();
            foreach (IpAddressRange address in addresses)
            {
                if (address.HasSecondary())
                {
                    merged.Add(address);
                }
                else
                {
                    // FirstOrDefault on a struct returns the default, empty range when nothing
                    // matches, which is why IsEmpty chooses the branch.
                    IpAddressRange match = others.FirstOrDefault(other => other.GetPrimary() == address.GetPrimary());
                    if (!match.IsEmpty())
                    {
                        merged.Add(match);
                    }
                    else
                    {
                        merged.Add(address);
                    }
                }
            }

            // The appended part is lazy and is only evaluated when the caller enumerates the
            // result.
            return merged.Concat(others.Where(other => !addresses.Select(a => a.GetPrimary()).Contains(other.GetPrimary())));
        }

        public override string ToString()
        {
            // A lone address prints as it is; with a second value, the two are joined by a
            // resolved separator.
            if (string.IsNullOrEmpty(this.GetSecondary()))
            {
                return this.GetPrimary()!;
            }

            return string.Concat(this.GetPrimary(), StringResolver.Get(1213829209), this.GetSecondary());
        }

        private static bool TryParseOctet(string text, out uint value)
        {
            return uint.TryParse(text, out value);
        }

        private static bool IsSameNetwork(string address1, string mask1, string address2, string mask2)
        {
            // A uint.Parse failure inside ToUInt32 is caught here and treated as different
            // networks.
            try
            {
                uint a1 = ToUInt32(address1);
                uint m1 = ToUInt32(mask1);
                uint a2 = ToUInt32(address2);
                uint m2 = ToUInt32(mask2);
                return (a1 & m1) == (a2 & m2);
            }
            catch
            {
                return false;
            }
        }

        private static uint ToUInt32(string address)
        {
            uint result = 0u;
            string[] octets = address.Split('.');
            if (octets.Length == 4)
            {
                for (int i = 0; i < 3; i++)
                {
                    result += uint.Parse(octets[i]);
                    result <<= 8;
                }

                result += uint.Parse(octets[3]);
            }

            return result;
        }
    }

    /// <summary>
    /// Bindable record of one session. Each setter raises its own resolved name plus a second name
    /// that is the same in all three setters, and Description is formatted from all three values.
    /// </summary>
    internal sealed class DesktopSession : INotifyPropertyChanged
    {
        private int _sessionID;
        private string _username;
        private string _sessionName;

        public DesktopSession()
        {
            _sessionID = 0;
            _sessionName = string.Empty;
            _username = string.Empty;
        }

        /// <summary>
        /// Stores the values directly, with no notifications.
        /// </summary>
        public DesktopSession(int sessionID, string sessionName, string username)
        {
            _sessionID = sessionID;
            _username = username;
            _sessionName = sessionName;
        }

        /// <summary>
        /// Starts from the empty defaults, then applies the info through the setters.
        /// </summary>
        public DesktopSession(SessionInfo info) : this()
        {
            ApplySessionInfo(info);
        }

        public int SessionID
        {
            get => _sessionID;
            set
            {
                if (_sessionID != value)
                {
                    _sessionID = value;
                    RaisePropertyChanged(StringResolver.Get(1213855922));
                    RaisePropertyChanged(StringResolver.Get(1213855906));
                }
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                if (_username != value)
                {
                    _username = value;
                    RaisePropertyChanged(StringResolver.Get(1213855948));
                    RaisePropertyChanged(StringResolver.Get(1213855906));
                }
            }
        }

        public string SessionName
        {
            get => _sessionName;
            set
            {
                if (_sessionName != value)
                {
                    _sessionName = value;
                    RaisePropertyChanged(StringResolver.Get(1213855997));
                    RaisePropertyChanged(StringResolver.Get(1213855906));
                }
            }
        }

        /// <summary>
        /// Formats a resolved template with Username, SessionName and SessionID as arguments 0, 1
        /// and 2.
        /// </summary>
        public string Description => string.Format(StringResolver.Get(1213855983), Username, SessionName, SessionID);

        public void ApplySessionInfo(SessionInfo info)
        {
            // Assigns through the setters, so only values that differ raise notifications.
            SessionID = info.SessionId;
            SessionName = info.SessionName;
            Username = info.UserName;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
