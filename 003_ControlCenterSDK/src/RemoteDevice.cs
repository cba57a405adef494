/*
 * Models one remote device as a bindable WPF view model. The registration constructor, then
 * ApplySnapshot, ApplyDeviceDetails, ApplyExtendedDetails, ApplySummary and ApplyPermissions fill
 * INotifyPropertyChanged properties from different message types. Read-only getters derive display
 * text and availability flags from the permission mask, protocol version and flags, OS platform,
 * system family, online state and licenses. Most setters return early on an unchanged value and
 * then raise several notifications, so bindings to getters that read the same field refresh too.
 * Renames and firewall edits go to the PeerConnection in peer, which only the PeerConnection
 * constructor sets. A private IpAddressEntry struct parses address lists to find private addresses
 * that no bridge address covers, and a nested DesktopSession class holds one bindable session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

internal sealed class RemoteDevice: INotifyPropertyChanged {
    /// <summary>
    /// Mask of the five administrator flags. DescribePermissions checks whether every one of them
    /// is set, and if so prints one combined label instead of five separate ones.
    /// </summary>
    private const PermissionFlags AdministratorPermissions = PermissionFlags.AdministratorReadUsers
        | PermissionFlags.AdministratorWriteUsers
        | PermissionFlags.AdministratorManageFolders
        | PermissionFlags.AdministratorViewStatistics
        | PermissionFlags.AdministratorDeleteStatistics;

    /// <summary>
    /// Mask of the eight remote-access flags. DescribePermissions collapses them into one label
    /// only when all eight are set. IsRemoteDesktop is true as soon as any single bit of this mask
    /// is set, so the two tests answer different questions.
    /// </summary>
    private const PermissionFlags RemoteAccessPermissions = PermissionFlags.RemoteFileRead
        | PermissionFlags.RemoteFileWrite
        | PermissionFlags.RemoteDesktopRead
        | PermissionFlags.RemoteDesktopWrite
        | PermissionFlags.RemoteVpn
        | PermissionFlags.RemoteSerial
        | PermissionFlags.RemoteChat
        | PermissionFlags.RemoteSystem;

    /// <summary>
    /// Builds a device from a registration message plus caller-supplied keep-alive and response
    /// timeouts. This constructor leaves peer null, so these two values are what
    /// PeerToPeerKeepAliveTime and PeerResponseTimeout return. The device starts online and not
    /// own, with ID 0, an empty GUID array, empty public and anonymous strings and a new empty
    /// license collection. The private constructor runs first and creates the firewall option map
    /// and the session and display collections.
    /// </summary>
    public RemoteDevice(DeviceRegistration registration, int keepAliveTime, int responseTimeout, string name): this() {
        this.keepAliveTime = keepAliveTime;
        this.responseTimeout = responseTimeout;
        PositivePermissionMask = registration.bkk;
        ProtocolVersion = registration.bkl;
        ProtocolFlags = registration.bkm;
        ClientVersion = registration.bkn;
        // The raw value is cast straight to KeyCode with no range check. An unknown number becomes
        // an unnamed KeyCode value, which falls to the default branch of SystemFamilyDisplay and
        // makes IsRouter false.
        SystemFamily = (KeyCode)registration.bko;
        OSPlatformID = registration.bkp;
        PrivateIP = registration.bkq;
        PrivateBridgeIP = registration.bkr;
        PrivateWANIP = registration.bks;
        TAP = registration.bkt;
        FirmwareVersion = new ZENSATIA.Common.ZENSATIAVersion(registration.bku);
        IsOwn = false;
        GUID = new byte[0];
        ID = 0;
        Name = name;
        PublicIP = string.Empty;
        AnonymousID = string.Empty;
        AnonymousPassword = string.Empty;
        Licenses = new ObservableCollection<LicenseInfo>();
        IsOnline = true;
    }

    /// <summary>
    /// Wraps an existing peer connection. Every field other than peer and the collections from the
    /// private constructor keeps its default until an Apply method runs. keepAliveTime and
    /// responseTimeout stay 0, but the timeout getters read peer instead.
    /// </summary>
    public RemoteDevice(PeerConnection connection): this() {
        peer = connection;
    }

    /// <summary>
    /// Constructor par défaut de la classe
    /// </summary>
    private RemoteDevice() {
        // Both public constructors chain to this one, so the option map and the two collections
        // exist before any Apply method or binding touches them. The map pairs Allow and Deny with
        // their labels for DefaultFirewallActionOptions.
        defaultFirewallActionOptions = new Dictionary<FirewallAction, string> {
            {
                FirewallAction.Allow, StringDecoder.DecodeString(1400915625)
            }, {
                FirewallAction.Deny, StringDecoder.DecodeString(1400915605)
            }
        };
        desktopSessions = new ObservableCollection<DesktopSession>();
        displays = new ObservableCollection<string>();
    }

    private int id;

    private byte[] guid;

    private string name;

    private string anonymousId;

    private string anonymousPassword;

    private string path;

    /// <summary>
    /// Readonly, so DefaultFirewallActionOptions hands out the same dictionary for the object's
    /// whole lifetime; it holds exactly two entries.
    /// </summary>
    private readonly Dictionary<FirewallAction, string> defaultFirewallActionOptions;

    /// <summary>
    /// Stays Allow until ApplyDeviceDetails or ApplyExtendedDetails assigns DefaultFirewallAction.
    /// EditDefaultFirewallAction reads this same field.
    /// </summary>
    private FirewallAction defaultFirewallAction = FirewallAction.Allow;

    private bool dontInheritFirewallPolicies;

    private PermissionFlags positivePermissionMask;

    private string notes;

    private int osPlatformId;

    private int osMajor;

    private int osMinor;

    private int osServicePack;

    private int osSuiteMask;

    private int osBuild;

    private KeyCode systemFamily;

    private int oemId;

    private uint clientVersion;

    private ZENSATIA.Common.ZENSATIAVersion firmwareVersion;

    private uint protocolVersion;

    private uint protocolFlags;

    private byte[] macAddress;

    /// <summary>
    /// Starts as an empty string, so MacAddressDisplay never returns null before the first MAC
    /// assignment. It is written only through the private MacAddressDisplay setter.
    /// </summary>
    private string macAddressDisplay = string.Empty;

    private DateTime dateConnected;

    private int clientBrandId;

    private int tagSoftwareLicense;

    /// <summary>
    /// The registration constructor and LoadLicenses replace this collection. RemoveLicense and
    /// ReplaceLicense edit the current instance in place and then reassign it to trigger the
    /// setter's notifications.
    /// </summary>
    private ObservableCollection<LicenseInfo> licenses = new ObservableCollection<LicenseInfo>();

    private bool isOnline;

    private DateTimeOffset? requestAssistanceDateOpen;

    private string requestAssistanceName;

    private string requestAssistanceContactInformation;

    private string requestAssistanceDescription;

    private string privateIp;

    private string privateBridgeIp;

    private string privateWanIp;

    private string publicIp;

    private TimeWithOffset domainRegistrationTime;

    private TimeWithOffset lastLoginTime;

    private TimeWithOffset lastLogOffTime;

    private bool isOwn;

    private int tap;

    /// <summary>
    /// Copies identity, address, protocol and permission fields through the notifying setters, so
    /// each changed value raises its own notifications. Licenses are only seeded: this happens when
    /// the collection is empty and the snapshot's kind is neither None nor NotApplicable. Once the
    /// collection holds anything, later snapshots leave it alone.
    /// </summary>
    public void ApplySnapshot(DeviceSnapshot snapshot) {
        GUID = snapshot.bwl;
        Name = snapshot.bwm;
        PrivateIP = snapshot.bwr;
        PrivateBridgeIP = snapshot.bws;
        PrivateWANIP = snapshot.bwt;
        PublicIP = snapshot.bwq;
        TAP = snapshot.bwv;
        IsOwn = snapshot.bww;
        ProtocolFlags = snapshot.bwo;
        ClientVersion = snapshot.bwp;
        ProtocolVersion = snapshot.bwn;
        PositivePermissionMask = snapshot.bwz;

        if (Licenses.Count == 0) {
            if (snapshot.bwu != LicenseKind.None
                && snapshot.bwu != LicenseKind.NotApplicable) {
                // Adds one license built only from the snapshot's kind, with an empty serial and
                // zero counts. It stays in Licenses until LoadLicenses replaces the collection or
                // RemoveLicense or ReplaceLicense edits it.
                Licenses.Add(new LicenseInfo(snapshot.bwu, string.Empty, 0, 0, 0, false));
            }
        }
    }

    /// <summary>
    /// Full refresh from a details message. OSPlatformID, ProtocolFlags and SystemFamily are
    /// assigned before LoadLicenses on purpose: LoadLicenses passes the platform and flags into
    /// each LicenseInfo and reads IsRouter, which depends on SystemFamily. Calling it earlier would
    /// build the licenses from the previous device state.
    /// </summary>
    public void ApplyDeviceDetails(DeviceDetailsMessage details) {
        Name = details.dhm;
        ID = details.dhl;
        Name = details.dhm;
        PublicIP = details.dhv;

        PrivateIP = details.dhw;
        PrivateBridgeIP = details.dhy;
        PrivateWANIP = details.dhx;
        ProtocolVersion = (uint)details.dhs;
        ProtocolFlags = (uint)details.dht;
        ClientVersion = (uint)details.dhu;

        OEMID = details.dif;
        OSPlatformID = details.dhz;
        OSMajor = details.dia;
        OSMinor = details.dib;
        OSBuild = details.dic;
        OSServicePack = details.did;
        OSSuiteMask = details.die;
        SystemFamily = (KeyCode)details.dii;
        LoadLicenses(details.dja, OSPlatformID, ProtocolFlags);
        MacAddress = details.dij;
        DomainRegistrationTime = details.diu;
        LastLoginTime = details.diq;
        LastLogOffTime = details.dir;
        Path = Path;
        GUID = details.dhp;
        // The message carries the mask as another numeric type, cast to PermissionFlags. The
        // setter raises its long notification list only when the mask actually changes.
        PositivePermissionMask = (PermissionFlags)details.dio;
        DontInheritFirewallPolicies = details.dis;
        DefaultFirewallAction = details.dit;
        ClientBrandID = details.dik;
        TagSoftwareLicense = details.dil;
        Notes = details.diw;
        // The UpdateStatus and CPUArchitecture setters have no equality check. These two
        // assignments therefore raise their notifications on every call of this method, even when
        // the values are unchanged.
        UpdateStatus = (KeyCodeMapper.UpdateState)details.diy;
        CPUArchitecture = (KeyCodeMapper.CpuArchitecture)details.dix;
        IsOnline = details.dim;
        // Becomes null when the message has no assistance time or its Moment equals Codec.doi;
        // otherwise Moment and Offset are combined into a DateTimeOffset. IsAssistanceRequested
        // only tests whether this value exists, so this expression decides that flag.
        RequestAssistanceDateOpen = details.djc != null && details.djc.Moment != Codec.doi ? new DateTimeOffset(details.djc.Moment, details.djc.Offset) : (DateTimeOffset?)null;
        FirmwareVersion = new ZENSATIA.Common.ZENSATIAVersion(details.djb);
    }

    /// <summary>
    /// Fills the same properties as ApplyDeviceDetails, from a DeviceConfiguration and in the same
    /// order, so LoadLicenses again sees the new platform, flags and system family. It also sets
    /// location, runtime authorization, assistance capability, expiration and requester fields that
    /// no other Apply method touches.
    /// </summary>
    public void ApplyExtendedDetails(DeviceConfiguration configuration) {
        Name = configuration.DeviceName;
        ID = configuration.Id;
        Name = configuration.DeviceName;
        PublicIP = configuration.Vendor;

        PrivateIP = configuration.Model;
        PrivateBridgeIP = configuration.Firmware;
        PrivateWANIP = configuration.Serial;
        ProtocolVersion = (uint)configuration.Priority;
        ProtocolFlags = (uint)configuration.Retries;
        ClientVersion = (uint)configuration.Interval;

        OEMID = configuration.Index;
        OSPlatformID = configuration.Width;
        OSMajor = configuration.Height;
        OSMinor = configuration.Depth;
        OSBuild = configuration.Rate;
        OSServicePack = configuration.MinValue;
        OSSuiteMask = configuration.MaxValue;
        SystemFamily = (KeyCode)configuration.Port;
        LoadLicenses(configuration.Entries, OSPlatformID, ProtocolFlags);
        MacAddress = configuration.Hash;
        DomainRegistrationTime = configuration.GatewayAddress;
        LastLoginTime = configuration.PrimaryAddress;
        LastLogOffTime = configuration.SecondaryAddress;
        Path = Path;
        GUID = configuration.Key;
        PositivePermissionMask = (PermissionFlags)configuration.Version;
        DontInheritFirewallPolicies = configuration.UseDhcp;
        DefaultFirewallAction = configuration.Mode2;
        ClientBrandID = configuration.Status;
        TagSoftwareLicense = configuration.Level;
        Notes = configuration.Location;
        UpdateStatus = (KeyCodeMapper.UpdateState)configuration.Score;
        CPUArchitecture = (KeyCodeMapper.CpuArchitecture)configuration.Weight;
        IsOnline = configuration.IsEnabled;
        // Both location components arrive as integers scaled by 10,000,000 and are divided back
        // into doubles; for example Attempts 473801234 gives 47.3801234. If either result is
        // exactly 0, HasGeoLocation reports no location.
        DevLocation = new Measurement(configuration.Attempts / 10000000.0, configuration.Limit / 10000000.0, configuration.Owner);
        FirmwareVersion = new ZENSATIA.Common.ZENSATIAVersion(configuration.Bytes);
        RuntimeRequireUserAuthorization = configuration.IsLocked;
        // CanRequestAssistance is assigned before the expiration date. When it turns false, its
        // setter nulls CurrentRequestAssistanceExpirationDate, and the next line then assigns the
        // configuration's ExpiresAt, with Codec.doi mapped to null.
        CanRequestAssistance = configuration.IsHidden;
        CurrentRequestAssistanceExpirationDate = configuration.ExpiresAt == Codec.doi ? (DateTime?)null : configuration.ExpiresAt;
        // MaskAddress is dereferenced directly, so it must be non-null here. A Moment equal to
        // Codec.doi yields null; otherwise Moment and Offset form the DateTimeOffset.
        RequestAssistanceDateOpen = configuration.MaskAddress.Moment != Codec.doi ? new DateTimeOffset(configuration.MaskAddress.Moment, configuration.MaskAddress.Offset) : (DateTimeOffset?)null;
        RequestAssistanceName = configuration.Notes;
        RequestAssistanceContactInformation = configuration.Alias;
        RequestAssistanceDescription = configuration.Label;
    }

    /// <summary>
    /// Light update from a summary. Only name, ID, GUID, versions, flags, addresses, online state
    /// and login and log-off times change. OS details, permissions, licenses, firewall and
    /// assistance fields keep their previous values.
    /// </summary>
    public void ApplySummary(DeviceSummary summary) {
        Name = summary.ejm;
        ID = summary.ejn;
        GUID = summary.ejo;
        ProtocolVersion = summary.ejp;
        ProtocolFlags = summary.ejq;
        ClientVersion = summary.ejr;
        PublicIP = summary.ejs;
        PrivateIP = summary.ejt;
        PrivateBridgeIP = summary.eju;
        PrivateWANIP = summary.ejv;
        IsOnline = summary.ejx;
        LastLoginTime = summary.ejy;
        LastLogOffTime = summary.ejz;
    }

    /// <summary>
    /// Changes only the permission mask; the setter then raises its notification list for every
    /// getter that reads the mask.
    /// </summary>
    public void ApplyPermissions(PermissionUpdate update) {
        PositivePermissionMask = update.cml;
    }

    /// <summary>
    /// The ID setter raises no notification of its own. EditDontInheritFirewallPolicies passes the
    /// current ID to peer.azh, so ID should be set by an Apply method first.
    /// </summary>
    public int ID {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// The != test compares array references, not contents. Assigning a new array with the same
    /// bytes therefore still counts as a change and raises both notifications.
    /// </summary>
    public byte[] GUID {
        get { return guid; }

        set {
            if (guid != value) {
                guid = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400910794));
                OnPropertyChanged(StringDecoder.DecodeString(1400915584));
            }
        }
    }

    /// <summary>
    /// Has no field of its own; it is recomputed through AppInfo.cdz from the current GUID each
    /// time it is read.
    /// </summary>
    public string DisplayedGUID {
        get { return AppInfo.cdz(GUID); }
    }

    public string Name {
        get { return name; }

        set {
            if (name != value) {
                name = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400898683));
                OnPropertyChanged(StringDecoder.DecodeString(1400912798));
            }
        }
    }

    /// <summary>
    /// The getter shows a placeholder string when Name is null or empty. The setter maps that same
    /// placeholder back to an empty name, so committing the untouched placeholder does not request
    /// a rename to the placeholder text. A differing name is only sent through RequestRename; Name
    /// itself is not assigned here.
    /// </summary>
    public string EditableName {
        get { return string.IsNullOrEmpty(Name) ? StringDecoder.DecodeString(1400913811) : Name; }

        set {
            var newName = value == StringDecoder.DecodeString(1400913811) ? string.Empty : value;
            if (newName != Name) {
                RequestRename(newName);
            }
        }
    }

    /// <summary>
    /// Plain field-backed values with no notification. The registration constructor sets both to
    /// empty strings; the PeerConnection constructor leaves them null.
    /// </summary>
    public string AnonymousID {
        get { return anonymousId; }
        set { anonymousId = value; }
    }

    public string AnonymousPassword {
        get { return anonymousPassword; }
        set { anonymousPassword = value; }
    }

    /// <summary>
    /// Raises its notification only when the string actually differs, so assigning the current
    /// value changes nothing and raises nothing.
    /// </summary>
    public string Path {
        get { return path; }

        set {
            if (path != value) {
                path = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400908358));
            }
        }
    }

    /// <summary>
    /// Gets the options for the DefaultFirewallAction
    /// </summary>
    public Dictionary<FirewallAction, string> DefaultFirewallActionOptions {
        get { return defaultFirewallActionOptions; }
    }

    /// <summary>
    /// Gets or sets DefaultFirewallAction
    /// </summary>
    public FirewallAction DefaultFirewallAction {
        get { return defaultFirewallAction; }

        set {
            if (defaultFirewallAction != value) {
                defaultFirewallAction = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400915700));
                OnPropertyChanged(StringDecoder.DecodeString(1400915664));
            }
        }
    }

    /// <summary>
    /// Gets or sets EditDefaultFirewallAction
    /// </summary>
    public FirewallAction EditDefaultFirewallAction {
        // Reads the same field as DefaultFirewallAction, but writing does not store the value. It
        // sends GUID, an empty name, false, false, true and the chosen action to peer.ayt. The
        // local field changes only when an Apply method sets DefaultFirewallAction, and peer must
        // be non-null.
        get { return defaultFirewallAction; }
        set { peer.ayt(GUID, string.Empty, false, false, true, value); }
    }

    public bool DontInheritFirewallPolicies {
        get { return dontInheritFirewallPolicies; }

        set {
            if (dontInheritFirewallPolicies != value) {
                dontInheritFirewallPolicies = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400915504));
                OnPropertyChanged(StringDecoder.DecodeString(1400915478));
            }
        }
    }

    /// <summary>
    /// Gets or sets EditDontInheritFirewallPolicies
    /// </summary>
    public bool EditDontInheritFirewallPolicies {
        // Sends GUID, an empty name, true, the new flag, false and Allow to peer.ayt without
        // storing the flag locally. When the NetworkSecurity bit is set, it also calls peer.azh
        // with 0 and the current ID.
        get { return dontInheritFirewallPolicies; }

        set {
            peer.ayt(GUID, string.Empty, true, value, false, FirewallAction.Allow);
            if (IsNetworkSecurity)
                peer.azh(0, ID);
        }
    }

    /// <summary>
    /// Gets or sets the permissions granted on this peer
    /// </summary>
    public PermissionFlags PositivePermissionMask {
        get { return positivePermissionMask; }

        // An unchanged mask returns before raising anything. A change raises 31 notifications for
        // the getters that read the mask; a new permission-derived property bound in a view needs
        // its own notification added to this list to refresh.
        set {
            if (value == positivePermissionMask) {
                return;
            }

            positivePermissionMask = value;

            OnPropertyChanged(StringDecoder.DecodeString(1400915576));
            OnPropertyChanged(StringDecoder.DecodeString(1400915541));
            OnPropertyChanged(StringDecoder.DecodeString(1400914357));
            OnPropertyChanged(StringDecoder.DecodeString(1400914324));
            OnPropertyChanged(StringDecoder.DecodeString(1400914427));
            OnPropertyChanged(StringDecoder.DecodeString(1400914399));
            OnPropertyChanged(StringDecoder.DecodeString(1400914381));
            OnPropertyChanged(StringDecoder.DecodeString(1400914215));
            OnPropertyChanged(StringDecoder.DecodeString(1400914183));
            OnPropertyChanged(StringDecoder.DecodeString(1400914276));
            OnPropertyChanged(StringDecoder.DecodeString(1400914241));
            OnPropertyChanged(StringDecoder.DecodeString(1400914083));
            OnPropertyChanged(StringDecoder.DecodeString(1400914075));
            OnPropertyChanged(StringDecoder.DecodeString(1400914166));
            OnPropertyChanged(StringDecoder.DecodeString(1400914159));
            OnPropertyChanged(StringDecoder.DecodeString(1400914122));
            OnPropertyChanged(StringDecoder.DecodeString(1400913954));
            OnPropertyChanged(StringDecoder.DecodeString(1400913946));
            OnPropertyChanged(StringDecoder.DecodeString(1400914040));
            OnPropertyChanged(StringDecoder.DecodeString(1400914003));
            OnPropertyChanged(StringDecoder.DecodeString(1400913999));
            OnPropertyChanged(StringDecoder.DecodeString(1400914863));
            OnPropertyChanged(StringDecoder.DecodeString(1400914824));
            OnPropertyChanged(StringDecoder.DecodeString(1400914921));
            OnPropertyChanged(StringDecoder.DecodeString(1400914887));
            OnPropertyChanged(StringDecoder.DecodeString(1400914731));
            OnPropertyChanged(StringDecoder.DecodeString(1400914696));
            OnPropertyChanged(StringDecoder.DecodeString(1400914794));
            OnPropertyChanged(StringDecoder.DecodeString(1400914756));
            OnPropertyChanged(StringDecoder.DecodeString(1400914597));
            OnPropertyChanged(StringDecoder.DecodeString(1400914562));
        }
    }

    /// <summary>
    /// Builds readable text for a permission mask. The five administrator flags collapse into one
    /// label when all are set; otherwise each set flag adds its own. NetworkSecurity and Installer
    /// are always listed individually, and the eight remote flags collapse the same way. For
    /// example, all administrator flags plus RemoteChat and RemoteVpn give three names in check
    /// order: the combined administrator label, then VPN, then chat.
    /// </summary>
    public static string DescribePermissions(PermissionFlags permissions) {
        var names = new List<string>();
        if ((permissions & AdministratorPermissions) == AdministratorPermissions) {
            names.Add(StringDecoder.DecodeString(1400914672));
        } else {
            if ((permissions & PermissionFlags.AdministratorReadUsers) == PermissionFlags.AdministratorReadUsers) {
                names.Add(StringDecoder.DecodeString(1400914661));
            }

            if ((permissions & PermissionFlags.AdministratorWriteUsers) == PermissionFlags.AdministratorWriteUsers) {
                names.Add(StringDecoder.DecodeString(1400914648));
            }

            if ((permissions & PermissionFlags.AdministratorManageFolders) == PermissionFlags.AdministratorManageFolders) {
                names.Add(StringDecoder.DecodeString(1400914639));
            }

            if ((permissions & PermissionFlags.AdministratorViewStatistics) == PermissionFlags.AdministratorViewStatistics) {
                names.Add(StringDecoder.DecodeString(1400914464));
            }

            if ((permissions & PermissionFlags.AdministratorDeleteStatistics) == PermissionFlags.AdministratorDeleteStatistics) {
                names.Add(StringDecoder.DecodeString(1400914460));
            }
        }

        if ((permissions & PermissionFlags.NetworkSecurity) == PermissionFlags.NetworkSecurity) {
            names.Add(StringDecoder.DecodeString(1400914555));
        }

        if ((permissions & PermissionFlags.Installer) == PermissionFlags.Installer) {
            names.Add(StringDecoder.DecodeString(1400914514));
        }

        if ((permissions & RemoteAccessPermissions) == RemoteAccessPermissions) {
            names.Add(StringDecoder.DecodeString(1400914501));
        } else {
            if ((permissions & PermissionFlags.RemoteDesktopRead) == PermissionFlags.RemoteDesktopRead) {
                names.Add(StringDecoder.DecodeString(1400917433));
            }

            if ((permissions & PermissionFlags.RemoteDesktopWrite) == PermissionFlags.RemoteDesktopWrite) {
                names.Add(StringDecoder.DecodeString(1400917392));
            }

            if ((permissions & PermissionFlags.RemoteVpn) == PermissionFlags.RemoteVpn) {
                names.Add(StringDecoder.DecodeString(1400917488));
            }

            if ((permissions & PermissionFlags.RemoteSerial) == PermissionFlags.RemoteSerial) {
                names.Add(StringDecoder.DecodeString(1400917487));
            }

            if ((permissions & PermissionFlags.RemoteFileRead) == PermissionFlags.RemoteFileRead) {
                names.Add(StringDecoder.DecodeString(1400917455));
            }

            if ((permissions & PermissionFlags.RemoteFileWrite) == PermissionFlags.RemoteFileWrite) {
                names.Add(StringDecoder.DecodeString(1400917287));
            }

            if ((permissions & PermissionFlags.RemoteChat) == PermissionFlags.RemoteChat) {
                names.Add(StringDecoder.DecodeString(1400917276));
            }

            if ((permissions & PermissionFlags.RemoteSystem) == PermissionFlags.RemoteSystem) {
                names.Add(StringDecoder.DecodeString(1400917259));
            }
        }

        var result = string.Empty;
        foreach (var item in names) {
            // Every name after the first gets the separator in front of it; the first is
            // recognised by string comparison with names.First().
            result += (item == names.First() ? string.Empty : StringDecoder.DecodeString(1400917350)) + item;
        }

        // The result is empty only when no flag matched, and the method then returns the fallback
        // label.
        if (!string.IsNullOrWhiteSpace(result)) {
            return result;
        }

        return StringDecoder.DecodeString(1400903409);
    }

    /// <summary>
    /// Gets PositivePermissionMaskDisplay
    /// </summary>
    public string PositivePermissionMaskDisplay {
        get { return DescribePermissions(PositivePermissionMask); }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has admin write user permission
    /// </summary>
    public bool IsAdministratorWriteUsers {
        get { return (positivePermissionMask & PermissionFlags.AdministratorWriteUsers) == PermissionFlags.AdministratorWriteUsers; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has admin read user permission
    /// </summary>
    public bool IsAdministratorReadUsers {
        get { return (positivePermissionMask & PermissionFlags.AdministratorReadUsers) == PermissionFlags.AdministratorReadUsers; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has admin add/move/rename/delete folders permission
    /// </summary>
    public bool IsAdministratorManageFolders {
        get { return (positivePermissionMask & PermissionFlags.AdministratorManageFolders) == PermissionFlags.AdministratorManageFolders; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has admin can view statistics permission
    /// </summary>
    public bool IsAdministratorViewStatistics {
        get { return (positivePermissionMask & PermissionFlags.AdministratorViewStatistics) == PermissionFlags.AdministratorViewStatistics; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the installer permission
    /// </summary>
    public bool IsInstaller {
        get { return (positivePermissionMask & PermissionFlags.Installer) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has any remote access permission
    /// </summary>
    public bool IsRemoteDesktop {
        // True when any of the eight remote bits is set, for example a mask with only RemoteChat,
        // so it is broader than desktop access alone. IsRemoteDesktopOrInstaller and
        // ShowOnlyDevicePanel inherit this meaning.
        get { return (positivePermissionMask & RemoteAccessPermissions) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the desktop read permission
    /// </summary>
    public bool IsRemoteAccessDesktopRead {
        get { return (positivePermissionMask & PermissionFlags.RemoteDesktopRead) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the desktop write permission
    /// </summary>
    public bool IsRemoteAccessDesktopWrite {
        get { return (positivePermissionMask & PermissionFlags.RemoteDesktopWrite) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the file read permission
    /// </summary>
    public bool IsRemoteAccessFileRead {
        get { return (positivePermissionMask & PermissionFlags.RemoteFileRead) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the file write permission
    /// </summary>
    public bool IsRemoteAccessFileWrite {
        get { return (positivePermissionMask & PermissionFlags.RemoteFileWrite) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the VPN permission
    /// </summary>
    public bool IsRemoteAccessVPN {
        get { return (positivePermissionMask & PermissionFlags.RemoteVpn) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the serial permission
    /// </summary>
    public bool IsRemoteAccessSerial {
        get { return (positivePermissionMask & PermissionFlags.RemoteSerial) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the chat permission
    /// </summary>
    public bool IsRemoteAccessChat {
        get { return (positivePermissionMask & PermissionFlags.RemoteChat) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the system processes permission
    /// </summary>
    public bool IsRemoteAccessSystem {
        get { return (positivePermissionMask & PermissionFlags.RemoteSystem) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this peer has the network security permission
    /// </summary>
    public bool IsNetworkSecurity {
        get { return (positivePermissionMask & PermissionFlags.NetworkSecurity) != 0; }
    }

    /// <summary>
    /// Checked in order: the AdministratorWriteUsers or NetworkSecurity bit forces false; otherwise
    /// any remote-access bit gives true; otherwise the Installer bit decides. RemoteChat plus
    /// AdministratorReadUsers gives true, and adding AdministratorWriteUsers turns it false.
    /// </summary>
    public bool ShowOnlyDevicePanel {
        get {
            if (IsAdministratorWriteUsers
                || IsNetworkSecurity) {
                return false;
            }

            if (IsRemoteDesktop) {
                return true;
            }

            return IsInstaller;
        }
    }

    /// <summary>
    /// Same as ShowOnlyDevicePanel without the administrator and network-security exclusion.
    /// </summary>
    public bool IsRemoteDesktopOrInstaller {
        get {
            if (IsRemoteDesktop) {
                return true;
            }

            return IsInstaller;
        }
    }

    public bool IsMobileRuntime {
        // Tests bit 19 (value 524288) of ProtocolFlags. The Available getters for serial, USB,
        // processes and file explorer, and SupportsCanRequestAssistance, all branch on this
        // result.
        get { return (ProtocolFlags & 524288) > 0; }
    }

    public bool SupportsAugmentedReality {
        // Tests bit 20 (value 1048576); SystemCapabilities lists a label for this same bit.
        get { return (ProtocolFlags & 1048576) > 0; }
    }

    public bool IsCADEnable {
        // True only with the RemoteDesktopWrite bit on a device whose OSPlatformID is not 4, the
        // value IsLinux tests.
        get {
            if (IsRemoteAccessDesktopWrite
                && !IsLinux) {
                return true;
            }

            return false;
        }
    }

    public string Notes {
        get { return notes; }

        set {
            if (notes != value) {
                notes = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917356));
            }
        }
    }

    public int OSPlatformID {
        get { return osPlatformId; }

        set {
            if (osPlatformId != value) {
                osPlatformId = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917336));
                OnPropertyChanged(StringDecoder.DecodeString(1400917327));
                OnPropertyChanged(StringDecoder.DecodeString(1400917183));
                OnPropertyChanged(StringDecoder.DecodeString(1400917161));
                OnPropertyChanged(StringDecoder.DecodeString(1400917148));
                OnPropertyChanged(StringDecoder.DecodeString(1400917223));
            }
        }
    }

    /// <summary>
    /// Each of the five OS version setters raises its own name plus one key shared by all five, so
    /// text built from the version parts refreshes when any part changes.
    /// </summary>
    public int OSMajor {
        get { return osMajor; }

        set {
            if (osMajor != value) {
                osMajor = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917194));
                OnPropertyChanged(StringDecoder.DecodeString(1400917327));
            }
        }
    }

    public int OSMinor {
        get { return osMinor; }

        set {
            if (osMinor != value) {
                osMinor = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917044));
                OnPropertyChanged(StringDecoder.DecodeString(1400917327));
            }
        }
    }

    public int OSServicePack {
        get { return osServicePack; }

        set {
            if (osServicePack != value) {
                osServicePack = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917030));
                OnPropertyChanged(StringDecoder.DecodeString(1400917327));
            }
        }
    }

    public int OSSuiteMask {
        get { return osSuiteMask; }

        set {
            if (osSuiteMask != value) {
                osSuiteMask = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917018));
                OnPropertyChanged(StringDecoder.DecodeString(1400917327));
            }
        }
    }

    public int OSBuild {
        get { return osBuild; }

        set {
            if (osBuild != value) {
                osBuild = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917000));
                OnPropertyChanged(StringDecoder.DecodeString(1400917327));
            }
        }
    }

    /// <summary>
    /// Returns empty while OSPlatformID is 0 or negative. Codes 2 and 3 are cast to
    /// System.PlatformID (Win32NT, WinCE) and formatted by WindowsVersion, with a service-pack
    /// suffix when OSServicePack is positive. Codes 4, 101 and 102 each get a prefix, and any other
    /// positive code gets a generic prefix, followed by major, minor and build joined by a
    /// separator. For example platform 4 with version 5, 10, 0 gives the prefix, "5", separator,
    /// "10", separator, "0".
    /// </summary>
    public string OSDisplay {
        get {
            if (OSPlatformID <= 0) {
                return string.Empty;
            }

            WindowsVersion version;
            switch (OSPlatformID) {
                case 2:
                case 3: {
                    version = new WindowsVersion((PlatformID)OSPlatformID, OSMajor, OSMinor, OSBuild, OSSuiteMask);
                    if (OSServicePack > 0) {
                        return version + StringDecoder.DecodeString(1400917114) + OSServicePack.ToString();
                    }

                    return version.ToString();
                }

                case 4:
                    return StringDecoder.DecodeString(1400917088) + OSMajor + StringDecoder.DecodeString(1400898998) + OSMinor + StringDecoder.DecodeString(1400898998) + OSBuild;

                case 101:
                    return StringDecoder.DecodeString(1400917101) + OSMajor + StringDecoder.DecodeString(1400898998) + OSMinor + StringDecoder.DecodeString(1400898998) + OSBuild;

                case 102:
                    return StringDecoder.DecodeString(1400917084) + OSMajor + StringDecoder.DecodeString(1400898998) + OSMinor + StringDecoder.DecodeString(1400898998) + OSBuild;

                default:
                    return StringDecoder.DecodeString(1400917067) + OSMajor + StringDecoder.DecodeString(1400898998) + OSMinor + StringDecoder.DecodeString(1400898998) + OSBuild;
            }
        }
    }

    /// <summary>
    /// Gets the system family, such as desktop, laptop, router, etc
    /// </summary>
    public KeyCode SystemFamily {
        get { return systemFamily; }

        set {
            if (systemFamily != value) {
                systemFamily = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917946));
                OnPropertyChanged(StringDecoder.DecodeString(1400917929));
                OnPropertyChanged(StringDecoder.DecodeString(1400917912));
                OnPropertyChanged(StringDecoder.DecodeString(1400913999));
                OnPropertyChanged(StringDecoder.DecodeString(1400914863));
                OnPropertyChanged(StringDecoder.DecodeString(1400914003));
                OnPropertyChanged(StringDecoder.DecodeString(1400913954));
                OnPropertyChanged(StringDecoder.DecodeString(1400918006));
                OnPropertyChanged(StringDecoder.DecodeString(1400917223));
            }
        }
    }

    /// <summary>
    /// Maps each listed family to a label. Router uses the localized RouterDisplayName resource;
    /// the others use fixed keyed strings. BrandedRouter is the one case that also reads
    /// ClientBrandID, where brand 2 selects a different label. An unlisted family uses the router
    /// resource when IsRouter holds and a generic label otherwise.
    /// </summary>
    public string SystemFamilyDisplay {
        get {
            switch (SystemFamily) {
                case KeyCode.MacOs:
                    return StringDecoder.DecodeString(1400917834);

                case KeyCode.Server:
                    return StringDecoder.DecodeString(1400917747);

                case KeyCode.Router:
                    return LocalizationResources.AppResources.RouterDisplayName;

                case KeyCode.ManagedSwitch:
                    return StringDecoder.DecodeString(1400917857);

                case KeyCode.PanelPc:
                    return StringDecoder.DecodeString(1400917657);

                case KeyCode.OperatorPanel:
                    return StringDecoder.DecodeString(1400917687);

                case KeyCode.EmbeddedPc:
                    return StringDecoder.DecodeString(1400917877);

                case KeyCode.ThinClient:
                    return StringDecoder.DecodeString(1400917650);

                case KeyCode.CellularRouter:
                    return StringDecoder.DecodeString(1400917797);

                case KeyCode.IndustrialRouter:
                    return StringDecoder.DecodeString(1400917789);

                case KeyCode.EdgeGateway:
                    return StringDecoder.DecodeString(1400917869);

                case KeyCode.HmiTerminal:
                    return StringDecoder.DecodeString(1400917636);

                case KeyCode.ControlUnit:
                    return StringDecoder.DecodeString(1400917759);

                case KeyCode.BoxPc:
                    return StringDecoder.DecodeString(1400917717);

                case KeyCode.IotGateway:
                    return StringDecoder.DecodeString(1400917562);

                case KeyCode.BrandedRouter:
                    if (ClientBrandID == 2) {
                        return StringDecoder.DecodeString(1400917814);
                    }

                    return StringDecoder.DecodeString(1400917979);

                default:
                    if (IsRouter) {
                        return LocalizationResources.AppResources.RouterDisplayName;
                    }

                    return StringDecoder.DecodeString(1400917525);
            }
        }
    }

    /// <summary>
    /// Gets or sets the extension OEM identifier
    /// </summary>
    public int OEMID {
        get { return oemId; }

        set {
            if (oemId != value) {
                oemId = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400917518));
                OnPropertyChanged(StringDecoder.DecodeString(1400917626));
            }
        }
    }

    /// <summary>
    /// Gets the extension OEM identifier display
    /// </summary>
    public string OEMIDDisplay {
        // Reads the field directly. Only OEM id 1 maps to the localized company name; every other
        // value, including 0 before any details arrive, shows nothing.
        get {
            if (oemId == 1) {
                return LocalizationResources.AppResources.CompanyName;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Gets or sets the client software version on the device
    /// </summary>
    public uint ClientVersion {
        get { return clientVersion; }

        set {
            if (clientVersion != value) {
                clientVersion = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400910670));
                OnPropertyChanged(StringDecoder.DecodeString(1400917609));
                OnPropertyChanged(StringDecoder.DecodeString(1400913954));
                OnPropertyChanged(StringDecoder.DecodeString(1400914003));
                OnPropertyChanged(StringDecoder.DecodeString(1400917572));
                OnPropertyChanged(StringDecoder.DecodeString(1400914040));
                OnPropertyChanged(StringDecoder.DecodeString(1400917223));
            }
        }
    }

    /// <summary>
    /// Gets or sets the firmware version on the device
    /// </summary>
    public ZENSATIA.Common.ZENSATIAVersion FirmwareVersion {
        get { return firmwareVersion; }

        set {
            if (firmwareVersion != value) {
                firmwareVersion = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916384));
                OnPropertyChanged(StringDecoder.DecodeString(1400916378));
                OnPropertyChanged(StringDecoder.DecodeString(1400916471));
                OnPropertyChanged(StringDecoder.DecodeString(1400916456));
            }
        }
    }

    /// <summary>
    /// Gets FirmwareVersionDisplay
    /// </summary>
    public string FirmwareVersionDisplay {
        // Calls ToString on the field without a null check. It needs a firmware version, which the
        // registration constructor sets; a PeerConnection-built device gets one only from
        // ApplyDeviceDetails or ApplyExtendedDetails.
        get { return firmwareVersion.ToString(); }
    }

    /// <summary>
    /// Gets ClientVersionDisplay
    /// </summary>
    public string ClientVersionDisplay {
        // Formats the packed number through FirmwareVersionTable.FormatEncodedVersion, the same
        // table whose EncodeVersion produces the thresholds in SupportsCanRequestAssistance.
        get { return FirmwareVersionTable.FormatEncodedVersion(clientVersion); }
    }

    /// <summary>
    /// Gets or sets the protocol version
    /// </summary>
    public uint ProtocolVersion {
        // Raises a single notification. SupportsRemoteDesktop, SupportsRuntimeUserAuthorization,
        // SupportsCanRequestAssistance and IsAvailableForExportDeviceLogs compare it against the
        // thresholds 1010, 1020, 1023 and 1027.
        get { return protocolVersion; }

        set {
            if (protocolVersion == value) {
                return;
            }

            protocolVersion = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400917223));
        }
    }

    /// <summary>
    /// Gets or sets the protocol flags supported by this device
    /// </summary>
    public uint ProtocolFlags {
        get { return protocolFlags; }

        // Unchanged flags return early. A change raises 20 notifications, because many capability
        // and availability getters test bits of this field.
        set {
            if (protocolFlags == value) {
                return;
            }

            protocolFlags = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400910498));
            OnPropertyChanged(StringDecoder.DecodeString(1400913954));
            OnPropertyChanged(StringDecoder.DecodeString(1400914003));
            OnPropertyChanged(StringDecoder.DecodeString(1400913999));
            OnPropertyChanged(StringDecoder.DecodeString(1400914863));
            OnPropertyChanged(StringDecoder.DecodeString(1400916429));
            OnPropertyChanged(StringDecoder.DecodeString(1400917572));
            OnPropertyChanged(StringDecoder.DecodeString(1400917161));
            OnPropertyChanged(StringDecoder.DecodeString(1400914040));
            OnPropertyChanged(StringDecoder.DecodeString(1400916266));
            OnPropertyChanged(StringDecoder.DecodeString(1400918006));
            OnPropertyChanged(StringDecoder.DecodeString(1400917223));
            OnPropertyChanged(StringDecoder.DecodeString(1400916248));
            OnPropertyChanged(StringDecoder.DecodeString(1400914731));
            OnPropertyChanged(StringDecoder.DecodeString(1400914696));
            OnPropertyChanged(StringDecoder.DecodeString(1400914794));
            OnPropertyChanged(StringDecoder.DecodeString(1400914756));
            OnPropertyChanged(StringDecoder.DecodeString(1400914597));
            OnPropertyChanged(StringDecoder.DecodeString(1400916338));
            OnPropertyChanged(StringDecoder.DecodeString(1400916304));
        }
    }

    /// <summary>
    /// Gets SystemCapabilities
    /// </summary>
    public string SystemCapabilities {
        // Tests bits 1, 2, 8, 256, 1024 and 1048576 of protocolFlags in that order and joins the
        // matching labels, with no separator before the first. For example flags 257 (1 + 256)
        // give the first and fourth labels joined once. When no bit matches, the result is an
        // empty string.
        get {
            var capabilities = new List<string> {
            };
            if ((protocolFlags & 1u) > 0) {
                capabilities.Add(StringDecoder.DecodeString(1400916147));
            }

            if ((protocolFlags & 2u) > 0) {
                capabilities.Add(StringDecoder.DecodeString(1400916153));
            }

            if ((protocolFlags & 8u) > 0) {
                capabilities.Add(StringDecoder.DecodeString(1400916119));
            }

            if ((protocolFlags & 256u) > 0) {
                capabilities.Add(StringDecoder.DecodeString(1400916105));
            }

            if ((protocolFlags & 1024u) > 0) {
                capabilities.Add(StringDecoder.DecodeString(1400916220));
            }

            if ((protocolFlags & 1048576u) > 0) {
                capabilities.Add(StringDecoder.DecodeString(1400916200));
            }

            string result = string.Empty;
            foreach (string capability in capabilities) {
                if (capability != capabilities[0]) {
                    result += StringDecoder.DecodeString(1400907408);
                }

                result += capability;
            }

            return result;
        }
    }

    /// <summary>
    /// Gets or sets the MAC address of the device
    /// </summary>
    public byte[] MacAddress {
        get { return macAddress; }

        set {
            // Byte arrays are compared by reference, so any new array counts as a change even with
            // identical bytes. The setter then recomputes MacAddressDisplay with
            // ByteFormatter.byr, which keeps the text in step with the bytes.
            if (macAddress != value) {
                macAddress = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916160));
                MacAddressDisplay = ByteFormatter.byr(macAddress);
            }
        }
    }

    /// <summary>
    /// Gets or sets MacAddressDisplay
    /// </summary>
    public string MacAddressDisplay {
        get { return macAddressDisplay; }
        // Private and without an equality check: every MAC change raises this notification, and no
        // other path writes the display text.
        private set {
            macAddressDisplay = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400916017));
        }
    }

    /// <summary>
    /// Sends the new name with GUID, three false flags and Allow to peer.ayt. It needs a non-null
    /// peer, so renaming through EditableName works only on devices built from a PeerConnection.
    /// </summary>
    private void RequestRename(string newName) {
        peer.ayt(GUID, newName, false, false, false, FirewallAction.Allow);
    }

    /// <summary>
    /// Gets or sets the date and time this device connected
    /// </summary>
    public DateTime DateConnected {
        get { return dateConnected; }

        set {
            if (dateConnected != value) {
                dateConnected = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916009));
                OnPropertyChanged(StringDecoder.DecodeString(1400915997));
            }
        }
    }

    /// <summary>
    /// Gets or sets ClientBrandID
    /// </summary>
    public int ClientBrandID {
        // ClientBrandID and TagSoftwareLicense have private setters, so only the Apply methods
        // change them. SystemFamilyDisplay reads the brand for BrandedRouter, and
        // HasSoftwareLicense reads the tag.
        get { return clientBrandId; }

        private set {
            if (clientBrandId != value) {
                clientBrandId = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916094));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this peer has a soft license to use the software
    /// </summary>
    public int TagSoftwareLicense {
        get { return tagSoftwareLicense; }

        private set {
            if (tagSoftwareLicense != value) {
                tagSoftwareLicense = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916050));
            }
        }
    }

    /// <summary>
    /// Gets the serial numbers of the licenses as a separated string
    /// </summary>
    public string FormattedSerialNumbers {
        // Skips licenses whose key is null, empty or whitespace, and adds the separator only once
        // text has accumulated. Skipped entries therefore never leave a leading or doubled
        // separator; keys A, a blank one and B give A, separator, B.
        get {
            var result = string.Empty;
            foreach (var license in Licenses) {
                if (string.IsNullOrWhiteSpace(license.GetKey())) {
                    continue;
                }

                if (!string.IsNullOrEmpty(result)) {
                    result += StringDecoder.DecodeString(1400916043);
                }

                result += license.GetKey();
            }

            return result;
        }
    }

    /// <summary>
    /// Gets the license types as a separated string
    /// </summary>
    public string FormattedLicensesTypes {
        // Unlike the serial list, every license contributes here, so the type list can be longer
        // than the serial list. A separator goes before each entry after index 0.
        get {
            var result = string.Empty;
            for (int index = 0; index < Licenses.Count; index++) {
                if (index != 0) {
                    result += StringDecoder.DecodeString(1400916043);
                }

                result += Licenses[index].GetDisplayName();
            }

            return result;
        }
    }

    public ObservableCollection<LicenseInfo> Licenses {
        get { return licenses; }

        // No equality check: assigning the same collection instance still raises all four
        // notifications. RemoveLicense and ReplaceLicense rely on this after editing the
        // collection in place.
        set {
            licenses = value;

            OnPropertyChanged(StringDecoder.DecodeString(1400916912));
            OnPropertyChanged(StringDecoder.DecodeString(1400916899));
            OnPropertyChanged(StringDecoder.DecodeString(1400916893));
            OnPropertyChanged(StringDecoder.DecodeString(1400916990));
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device has an ubiquity software license assigned to it
    /// </summary>
    public bool HasValidUbiquityLicense {
        // Counts licenses whose kind LicenseValidator.gve accepts. Any non-zero count gives true;
        // an empty collection gives false.
        get { return Licenses.Count(license => LicenseValidator.gve(license.GetKind())) != 0; }
    }

    public bool IsBehindSameLAN {
        // Compares this device's public address with the one peer reports, so peer must be
        // non-null. Two null addresses compare equal.
        get { return (peer.PublicIP == PublicIP); }
    }

    /// <summary>
    /// Gets a value indicating whether this device has a soft license to use the software
    /// </summary>
    public bool HasSoftwareLicense {
        // A router or a non-zero TagSoftwareLicense rules this out before the collection is
        // searched. Otherwise one SoftwarePremium or SoftwareStandard license is enough.
        get {
            if (IsRouter
                || (TagSoftwareLicense != 0)) {
                return false;
            }

            return Licenses.Count(license => license.GetKind() == LicenseKind.SoftwarePremium
                || license.GetKind() == LicenseKind.SoftwareStandard) != 0;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this device is reachable through the network.
    /// </summary>
    public bool IsOnline {
        get { return isOnline; }

        // A change raises ten notifications, because availability, status, colour, image and
        // log-off display getters read the online flag.
        set {
            if (isOnline != value) {
                isOnline = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916955));
                OnPropertyChanged(StringDecoder.DecodeString(1400916938));
                OnPropertyChanged(StringDecoder.DecodeString(1400916791));
                OnPropertyChanged(StringDecoder.DecodeString(1400913954));
                OnPropertyChanged(StringDecoder.DecodeString(1400914003));
                OnPropertyChanged(StringDecoder.DecodeString(1400913946));
                OnPropertyChanged(StringDecoder.DecodeString(1400913999));
                OnPropertyChanged(StringDecoder.DecodeString(1400914863));
                OnPropertyChanged(StringDecoder.DecodeString(1400916773));
                OnPropertyChanged(StringDecoder.DecodeString(1400916737));
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this peer device is online, supports VPN sessions and has the VPN permission
    /// </summary>
    public bool IsAvailableForVPN {
        // All three conditions are needed: online, the RemoteVpn permission bit and protocol flag
        // bit 1 (SupportsVPN).
        get {
            if (IsOnline
                && IsRemoteAccessVPN
                && SupportsVPN) {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device can connect to another system via VPN
    /// </summary>
    public bool SupportsVPN {
        // Bit 1 of ProtocolFlags; SystemCapabilities and IsAvailableForDesktop test the same bit
        // directly.
        get { return (ProtocolFlags & 1u) == 1u; }
    }

    /// <summary>
    /// Gets a value indicating whether this device has remotedesktop access
    /// </summary>
    public bool SupportsRemoteDesktop {
        // Protocol versions below 1010 count as capable without checking flags; from 1010 on, bit
        // 4 must be set. Version 1005 with flags 0 returns true; version 1010 with flags 0 returns
        // false.
        get {
            if (ProtocolVersion < 1010) {
                return true;
            }

            return (ProtocolFlags & 4u) == 4u;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device supports chat sessions
    /// </summary>
    /// <remarks>
    /// No chat for linux or routers.
    /// </remarks>
    public bool SupportsChat {
        get {
            if (SupportsRemoteDesktop
                && !IsLinux
                && !IsRouter) {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this peer supports runtime user authorization
    /// </summary>
    public bool SupportsRuntimeUserAuthorization {
        // A protocol version below 1020 gives false. From 1020 on, OS platform 2 or a system
        // family of EdgeGateway, IotGateway or ControlUnit gives true, and everything else false.
        get {
            if (ProtocolVersion < 1020) {
                return false;
            }

            if (OSPlatformID == 2) {
                return true;
            }

            if (SystemFamily == KeyCode.EdgeGateway
                || SystemFamily == KeyCode.IotGateway) {
                return true;
            }

            return SystemFamily == KeyCode.ControlUnit;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this peer supports the ability to request assistance
    /// </summary>
    public bool SupportsCanRequestAssistance {
        // Three rules, checked in order. Mobile runtimes and platform 2 depend only on protocol
        // version 1023 or later. A non-router on platform 3 needs a client version of at least
        // EncodeVersion(11, 9, 0), and a non-router on platform 4 at least EncodeVersion(11, 10,
        // 0). A client at exactly EncodeVersion(11, 9, 0) passes on platform 3 but fails on
        // platform 4, and routers on those platforms and all other platforms get false.
        get {
            if (IsMobileRuntime
                || OSPlatformID == 2) {
                return ProtocolVersion >= 1023;
            }

            if (OSPlatformID == 3
                && !IsRouter) {
                return ClientVersion >= FirmwareVersionTable.EncodeVersion(11, 9, 0);
            }

            return OSPlatformID == 4
                && !IsRouter
                && !(ClientVersion < FirmwareVersionTable.EncodeVersion(11, 10, 0));
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device supports and has required permissions remote desktop permissions
    /// </summary>
    public bool CanRemoteDesktop {
        // Either desktop permission bit, combined with SupportsRemoteDesktop, so an old protocol
        // below 1010 counts as supported.
        get {
            if (IsRemoteAccessDesktopRead
                || IsRemoteAccessDesktopWrite) {
                return true && SupportsRemoteDesktop;
            }

            return false;
        }
    }

    /// <summary>
    /// A router that already qualifies for VPN is excluded first. Otherwise the device must be
    /// online and have CanRemoteDesktop, or the file read, file write, serial, system or chat
    /// permission. Finally, a raw ClientVersion below 1020000 combined with protocol bit 1 is
    /// excluded. Offline devices always return false.
    /// </summary>
    public bool IsAvailableForDesktop {
        get {
            if (IsRouter) {
                if (IsAvailableForVPN) {
                    return false;
                }
            }

            if (IsOnline) {
                if (CanRemoteDesktop
                    || IsRemoteAccessFileRead
                    || IsRemoteAccessFileWrite
                    || IsRemoteAccessSerial
                    || IsRemoteAccessSystem
                    || IsRemoteAccessChat) {
                    if ((ClientVersion < 1020000u)
                        && ((ProtocolFlags & 1u) == 1u)) {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Needs the Installer bit and an update state of UpToDate, UpdateAvailable, NotChecked or
    /// Failed; Installing and any other state give false. It reads the field, so the UpdateStatus
    /// setter's notifications refresh it.
    /// </summary>
    public bool IsAvailableForUpdateActions {
        get {
            if (IsInstaller) {
                if (updateStatus == KeyCodeMapper.UpdateState.UpToDate
                    || updateStatus == KeyCodeMapper.UpdateState.UpdateAvailable) {
                    return true;
                }

                if (updateStatus
                    == KeyCodeMapper.UpdateState.NotChecked
                    || updateStatus
                    == KeyCodeMapper.UpdateState.Failed) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// After BuildDisplayList, Displays holds one leading entry, plus per-display entries only when
    /// there are two or more displays. A count above 2 therefore means at least two monitors: two
    /// displays give three entries and true, while one display leaves a single entry. Client
    /// versions below Version7_9_0 return false regardless.
    /// </summary>
    public bool IsAvailableForMultiMonitor {
        get {
            if (ClientVersion >= FirmwareVersionTable.Version7_9_0) {
                return Displays.Count > 2;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device supports data logging services
    /// </summary>
    public bool IsAvailableForDataLogging {
        // Router-only and gated on protocol bit 256. The device then also needs to be online with
        // the VPN, file read and file write permissions; non-routers return false.
        get {
            if (IsRouter) {
                if ((ProtocolFlags & 256u) != 256u) {
                    return false;
                }

                if (IsOnline && IsRemoteAccessVPN && IsRemoteAccessFileRead && IsRemoteAccessFileWrite) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Same router and bit-256 gate as data logging. An online device with VPN permission then also
    /// needs the desktop read or write permission.
    /// </summary>
    public bool IsAvailableForWebpages {
        get {
            if (IsRouter) {
                if ((ProtocolFlags & 256u) != 256u) {
                    return false;
                }

                if (IsOnline && IsRemoteAccessVPN) {
                    return IsRemoteAccessDesktopRead || IsRemoteAccessDesktopWrite;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The per-feature getters in this group share one shape: the matching permission bit must be
    /// set and the device must not be a mobile runtime. IsAvailableForRemoteUSB tests the serial
    /// bit as well.
    /// </summary>
    public bool IsAvailableForRemoteSerial {
        get {
            if (IsRemoteAccessSerial) {
                return !IsMobileRuntime;
            }

            return false;
        }
    }

    /// <summary>Property that indicates whether it is possible to map a USB device.</summary>
    public bool IsAvailableForRemoteUSB {
        get {
            if (IsRemoteAccessSerial) {
                return !IsMobileRuntime;
            }

            return false;
        }
    }

    /// <summary>
    /// Property that indicates whether it is possible to connect the device to observe the system processes.
    /// </summary>
    public bool IsAvailableForProcesses {
        get {
            if (IsRemoteAccessSystem) {
                return !IsMobileRuntime;
            }

            return false;
        }
    }

    /// <summary>
    /// Indicates whether it is possible to connect the device to file explorer
    /// </summary>
    public bool IsAvailableForFileExplorer {
        get {
            if (IsRemoteAccessFileRead
                || IsRemoteAccessFileWrite) {
                return !IsMobileRuntime;
            }

            return false;
        }
    }

    /// <summary>
    /// Indicates whether it is possible to connect the device to chat.
    /// </summary>
    public bool IsAvailableForChat {
        get { return IsRemoteAccessChat; }
    }

    /// <summary>
    /// Indicates whether it is possible to connect the device to remote desktop.
    /// </summary>
    public bool IsAvailableForRemoteDesktop {
        get {
            if (IsRemoteAccessDesktopRead
                || IsRemoteAccessDesktopWrite) {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device is a router
    /// </summary>
    public bool IsRouter {
        // Four families count as routers. Many availability and display rules branch on this, and
        // LoadLicenses and ReplaceLicense pass it to each LicenseInfo.
        get {
            if (SystemFamily == KeyCode.Router
                || SystemFamily == KeyCode.BrandedRouter
                || SystemFamily == KeyCode.CellularRouter
                || SystemFamily == KeyCode.IndustrialRouter) {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device runs Linux
    /// </summary>
    public bool IsLinux {
        get { return OSPlatformID == 4; }
    }

    /// <summary>
    /// Gets a value indicating whether this device is firmware 0
    /// </summary>
    public bool IsFirmwareZero {
        // A missing firmware version counts as zero, so a device built from a PeerConnection
        // reports true until an Apply method supplies a version.
        get {
            if (FirmwareVersion == null) {
                return true;
            }

            return FirmwareVersion.ToNumber() == 0;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device is a router with Remote Desktop or VPN
    /// </summary>
    public bool IsRouterWithRemoteDesktopOrVPN {
        get {
            if (IsRouter) {
                if (SupportsRemoteDesktop || SupportsVPN) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the device logs can be exported
    /// </summary>
    public bool IsAvailableForExportDeviceLogs {
        get {
            // Needs protocol 1027 or later and a non-zero firmware version; it reads the
            // protocolVersion field directly.
            if (protocolVersion >= 1027 && !IsFirmwareZero) {
                return true;
            }

            return false;
        }
    }

    public string ImagePath {
        get {
            if (IsOnline) {
                return StringDecoder.DecodeString(1400916824);
            }

            return StringDecoder.DecodeString(1400916849);
        }
    }

    /// <summary>
    /// Gets the device's remote access connection status
    /// </summary>
    public string Status {
        // Three outcomes: a disconnected peer wins over anything the device reports; otherwise
        // IsOnline picks between two labels. peer must be non-null.
        get {
            if (!peer.IsConnected) {
                return StringDecoder.DecodeString(1400898401);
            }

            if (IsOnline) {
                return StringDecoder.DecodeString(1400916642);
            }

            return StringDecoder.DecodeString(1400916655);
        }
    }

    /// <summary>
    /// Gets a value indicating whether assistance was requested for this device
    /// </summary>
    public bool IsAssistanceRequested {
        get { return RequestAssistanceDateOpen.HasValue; }
    }

    /// <summary>
    /// Gets or sets the date and time when the request assistance was performed
    /// </summary>
    public DateTimeOffset? RequestAssistanceDateOpen {
        get { return requestAssistanceDateOpen; }

        // Hand-written nullable comparison. Null to null and equal values return without
        // notifying; null to a value, a value to null and unequal values are stored and notify.
        // DateTimeOffset equality compares the UTC instant, so a new value with the same instant
        // but a different offset counts as unchanged and the stored offset is kept.
        set {
            var current = requestAssistanceDateOpen;
            var next = value;
            if (current.HasValue == next.HasValue) {
                if (!current.HasValue) {
                    return;
                }

                if (current.GetValueOrDefault() == next.GetValueOrDefault()) {
                    return;
                }
            }

            requestAssistanceDateOpen = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400916633));
            OnPropertyChanged(StringDecoder.DecodeString(1400916729));
        }
    }

    /// <summary>
    /// Gets or sets the name of the person requesting assistance
    /// </summary>
    public string RequestAssistanceName {
        get { return requestAssistanceName; }

        set {
            if (requestAssistanceName != value) {
                requestAssistanceName = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916693));
            }
        }
    }

    /// <summary>
    /// Gets or sets the contact information of the person requesting assistance
    /// </summary>
    public string RequestAssistanceContactInformation {
        get { return requestAssistanceContactInformation; }

        set {
            if (requestAssistanceContactInformation != value) {
                requestAssistanceContactInformation = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916529));
            }
        }
    }

    /// <summary>
    /// Gets or sets a description of the issue requiring assistance
    /// </summary>
    public string RequestAssistanceDescription {
        get { return requestAssistanceDescription; }

        set {
            if (requestAssistanceDescription != value) {
                requestAssistanceDescription = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400916511));
            }
        }
    }

    /// <summary>
    /// Gets the status color of the device
    /// </summary>
    public SolidColorBrush StatusColor {
        get {
            // Creates a new brush on every read: RGB 0,153,0 when peer is connected and the device
            // is online, otherwise 85,85,85. peer must be non-null.
            if (peer.IsConnected && IsOnline) {
                return new SolidColorBrush(Color.FromRgb(0, 153, 0));
            }

            return new SolidColorBrush(Color.FromRgb(85, 85, 85));
        }
    }

    /// <summary>
    /// Gets or sets the private address of the device
    /// </summary>
    public string PrivateIP {
        get { return privateIp; }

        // The three private-address setters share two of their notification keys, so getters that
        // combine the address lists refresh whichever list changes.
        set {
            if (privateIp != value) {
                privateIp = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400910624));
                OnPropertyChanged(StringDecoder.DecodeString(1400916578));
                OnPropertyChanged(StringDecoder.DecodeString(1400910703));
                OnPropertyChanged(StringDecoder.DecodeString(1400916565));
            }
        }
    }

    /// <summary>
    /// Gets PrivateIPDisplay
    /// </summary>
    public string PrivateIPDisplay {
        // After Utilities.TrimSegments, each remaining ';' becomes a newline, so a two-entry list
        // is shown on two lines.
        get { return Utilities.TrimSegments(PrivateIP).Replace(';', '\n'); }
    }

    /// <summary>
    /// Gets or sets the bridge address of the device
    /// </summary>
    public string PrivateBridgeIP {
        get { return privateBridgeIp; }

        set {
            if (privateBridgeIp != value) {
                privateBridgeIp = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400910608));
                OnPropertyChanged(StringDecoder.DecodeString(1400913665));
                OnPropertyChanged(StringDecoder.DecodeString(1400910713));
                OnPropertyChanged(StringDecoder.DecodeString(1400910703));
                OnPropertyChanged(StringDecoder.DecodeString(1400916565));
            }
        }
    }

    /// <summary>
    /// Gets PrivateBridgeIPDisplay
    /// </summary>
    public string PrivateBridgeIPDisplay {
        get { return Utilities.TrimSegments(PrivateBridgeIP).Replace(';', '\n'); }
    }

    /// <summary>
    /// Gets or sets the private wan of the device
    /// </summary>
    public string PrivateWANIP {
        get { return privateWanIp; }

        set {
            if (privateWanIp != value) {
                privateWanIp = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400910602));
                OnPropertyChanged(StringDecoder.DecodeString(1400919473));
                OnPropertyChanged(StringDecoder.DecodeString(1400910703));
                OnPropertyChanged(StringDecoder.DecodeString(1400916565));
            }
        }
    }

    /// <summary>
    /// Gets PrivateWANIPDisplay
    /// </summary>
    public string PrivateWANIPDisplay {
        get { return Utilities.TrimSegments(PrivateWANIP).Replace(';', '\n'); }
    }

    /// <summary>
    /// Gets the private addresses of the device that are not covered by its bridge addresses
    /// </summary>
    public string NonReachableIP {
        get {
            var bridgeAddresses = IpAddressEntry.ParseAddresses(PrivateBridgeIP);
            var privateAddresses = IpAddressEntry.ParseAddresses(PrivateIP);
            var wanAddresses = IpAddressEntry.ParseAddresses(PrivateWANIP);
            var requiredAddresses = IpAddressEntry.MergeWithFallback(wanAddresses, privateAddresses);
            return GetNonReachableAddresses(bridgeAddresses, requiredAddresses);
        }
    }

    public string ReachableIP {
        // Returns the raw bridge string unchanged, without parsing.
        get { return PrivateBridgeIP; }
    }

    /// <summary>
    /// Gets NonReachableIPDisplay
    /// </summary>
    public string NonReachableIPDisplay {
        // Replaces the separator that GetNonReachableAddresses inserts (the same StringDecoder
        // key) with another keyed string, after TrimSegments.
        get { return Utilities.TrimSegments(NonReachableIP).Replace(StringDecoder.DecodeString(1400898164), StringDecoder.DecodeString(1400908469)); }
    }

    /// <summary>
    /// Gets or sets the public address of the device
    /// </summary>
    public string PublicIP {
        get { return publicIp; }

        set {
            if (value != publicIp) {
                publicIp = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400910641));
            }
        }
    }

    /// <summary>
    /// Gets or sets DomainRegistrationTime
    /// </summary>
    public TimeWithOffset DomainRegistrationTime {
        get { return domainRegistrationTime; }

        set {
            if (domainRegistrationTime != value) {
                domainRegistrationTime = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919471));
                OnPropertyChanged(StringDecoder.DecodeString(1400919432));
            }
        }
    }

    /// <summary>
    /// Gets DomainRegistrationTimeDisplay
    /// </summary>
    public string DomainRegistrationTimeDisplay {
        get {
            // A null time, or a Moment equal to Codec.doi or Codec.doj, displays nothing;
            // otherwise the time's own ToString is used. LastLoginTimeDisplay follows the same
            // rule.
            if (DomainRegistrationTime == null) {
                return string.Empty;
            }

            if (DomainRegistrationTime.Moment == Codec.doi
                || DomainRegistrationTime.Moment == Codec.doj) {
                return string.Empty;
            }

            return DomainRegistrationTime.ToString();
        }
    }

    /// <summary>
    /// Gets or sets LastLoginTime
    /// </summary>
    public TimeWithOffset LastLoginTime {
        get { return lastLoginTime; }

        set {
            if (lastLoginTime != value) {
                lastLoginTime = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919532));
                OnPropertyChanged(StringDecoder.DecodeString(1400919488));
            }
        }
    }

    /// <summary>
    /// Gets LastLoginTimeDisplay
    /// </summary>
    public string LastLoginTimeDisplay {
        get {
            if (LastLoginTime == null) {
                return string.Empty;
            }

            if (LastLoginTime.Moment == Codec.doi
                || LastLoginTime.Moment == Codec.doj) {
                return string.Empty;
            }

            return LastLoginTime.ToString();
        }
    }

    /// <summary>
    /// Gets or sets LastLogOffTime
    /// </summary>
    public TimeWithOffset LastLogOffTime {
        get { return lastLogOffTime; }

        set {
            if (lastLogOffTime != value) {
                lastLogOffTime = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919359));
                OnPropertyChanged(StringDecoder.DecodeString(1400916773));
            }
        }
    }

    /// <summary>
    /// Gets LastLogOffTimeDisplay
    /// </summary>
    public string LastLogOffTimeDisplay {
        // Same rule as the other time displays, and it also shows nothing while the device is
        // online, read from the field.
        get {
            if (isOnline) {
                return string.Empty;
            }

            if (LastLogOffTime == null) {
                return string.Empty;
            }

            if (LastLogOffTime.Moment
                == Codec.doi) {
                return string.Empty;
            }

            if (LastLogOffTime.Moment == Codec.doj) {
                return string.Empty;
            }

            return LastLogOffTime.ToString();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this device is the system running this session
    /// </summary>
    public bool IsOwn {
        // No notification; the registration constructor sets it to false, and ApplySnapshot copies
        // it from the snapshot.
        get { return isOwn; }
        set { isOwn = value; }
    }

    /// <summary>
    /// Gets or sets the TAP attributes of the device
    /// </summary>
    public int TAP {
        get { return tap; }

        set {
            if (tap != value) {
                tap = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400910656));
            }
        }
    }

    /// <summary>
    /// Gets or sets the last known location of the device
    /// </summary>
    public Measurement DevLocation {
        get { return devLocation; }

        // A null current location always accepts the new value. Otherwise Measurement.Equals
        // decides, so assigning an equal measurement raises nothing.
        set {
            if (devLocation == null || !devLocation.Equals(value)) {
                devLocation = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919312));
                OnPropertyChanged(StringDecoder.DecodeString(1400919302));
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this device has a valid location
    /// </summary>
    public bool HasGeoLocation {
        // Requires a location whose first and second components are both non-zero; a value of
        // exactly 0 in either component reads as having no location.
        get {
            if (DevLocation != null
                && DevLocation.GetFirst() != 0
                && DevLocation.GetSecond() != 0) {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this client requires authorization for each request
    /// </summary>
    public bool RuntimeRequireUserAuthorization {
        get { return runtimeRequireUserAuthorization; }

        set {
            if (runtimeRequireUserAuthorization != value) {
                runtimeRequireUserAuthorization = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919419));
            }
        }
    }

    public bool CanRequestAssistance {
        get { return canRequestAssistance; }

        // Turning the flag off clears the current expiration date through its setter, which in
        // turn clears RequestAssistanceExpirationDate. Turning it on leaves both dates as they
        // are.
        set {
            if (canRequestAssistance != value) {
                canRequestAssistance = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919389));

                if (!canRequestAssistance) {
                    CurrentRequestAssistanceExpirationDate = null;
                }
            }
        }
    }

    public DateTime? CurrentRequestAssistanceExpirationDate {
        get { return currentRequestAssistanceExpirationDate; }

        // Every change is copied into RequestAssistanceExpirationDate. Because that setter is
        // public, the two values differ only after a direct assignment to it and until the next
        // change here.
        set {
            if (currentRequestAssistanceExpirationDate != value) {
                currentRequestAssistanceExpirationDate = value;

                RequestAssistanceExpirationDate = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919224));
            }
        }
    }

    public DateTime? RequestAssistanceExpirationDate {
        get { return requestAssistanceExpirationDate; }

        set {
            if (requestAssistanceExpirationDate != value) {
                requestAssistanceExpirationDate = value;
                OnPropertyChanged(StringDecoder.DecodeString(1400919173));
            }
        }
    }

    public string FormattedDateConnected {
        // DateConnected is never assigned in this class, so without an outside assignment this
        // formats default(DateTime), which is DateTime.MinValue, in the current culture.
        get { return DateConnected.ToString(); }
    }

    public KeyCodeMapper.CpuArchitecture CPUArchitecture {
        get { return cpuArchitecture; }

        // No equality check, so every assignment raises both notifications.
        set {
            cpuArchitecture = value;

            OnPropertyChanged(StringDecoder.DecodeString(1400919279));
            OnPropertyChanged(StringDecoder.DecodeString(1400919233));
        }
    }

    public string CPUArchitectureDisplay {
        get {
            // X86, Arm64, X64 and Arm get their own labels. Any other value, including an unknown
            // number cast by an Apply method, uses the same key as Status for a disconnected peer.
            switch (cpuArchitecture) {
                case KeyCodeMapper.CpuArchitecture.X86:
                    return StringDecoder.DecodeString(1400919074);

                case KeyCodeMapper.CpuArchitecture.Arm64:
                    return StringDecoder.DecodeString(1400919080);

                case KeyCodeMapper.CpuArchitecture.X64:
                    return StringDecoder.DecodeString(1400919060);

                case KeyCodeMapper.CpuArchitecture.Arm:
                    return StringDecoder.DecodeString(1400919042);

                default:
                    return StringDecoder.DecodeString(1400898401);
            }
        }
    }

    public KeyCodeMapper.UpdateState UpdateStatus {
        get { return updateStatus; }

        set {
            // No equality check: all four notifications are raised on every assignment, including
            // from each ApplyDeviceDetails and ApplyExtendedDetails call.
            updateStatus = value;

            OnPropertyChanged(StringDecoder.DecodeString(1400919055));
            OnPropertyChanged(StringDecoder.DecodeString(1400919138));
            OnPropertyChanged(StringDecoder.DecodeString(1400919128));
            OnPropertyChanged(StringDecoder.DecodeString(1400913946));
        }
    }

    public string UpdateStatusDisplay {
        get {
            switch (updateStatus) {
                case KeyCodeMapper.UpdateState.NotChecked:
                    return StringDecoder.DecodeString(1400919990);

                case KeyCodeMapper.UpdateState.UpToDate:
                    return StringDecoder.DecodeString(1400919975);

                case KeyCodeMapper.UpdateState.UpdateAvailable:
                    return StringDecoder.DecodeString(1400919959);

                case KeyCodeMapper.UpdateState.Installing:
                    return StringDecoder.DecodeString(1400919943);

                case KeyCodeMapper.UpdateState.Failed:
                    return StringDecoder.DecodeString(1400920049);

                default:
                    return StringDecoder.DecodeString(1400898401);
            }
        }
    }

    /// <summary>
    /// UpdateAvailable and Failed share one label; every other state, including NotChecked and
    /// UpToDate, gets the other.
    /// </summary>
    public string UpdateActionDisplay {
        get {
            switch (updateStatus) {
                case KeyCodeMapper.UpdateState.UpdateAvailable:
                case KeyCodeMapper.UpdateState.Failed:
                    return StringDecoder.DecodeString(1400920034);

                default:
                    return StringDecoder.DecodeString(1400920022);
            }
        }
    }

    /// <summary>
    /// Gets DesktopSessions
    /// </summary>
    public ObservableCollection<DesktopSession> DesktopSessions {
        // Only a getter, so the collection from the private constructor is never replaced, and
        // bindings see changes through ObservableCollection's own events.
        get { return desktopSessions; }
    }

    /// <summary>
    /// Gets or sets the Displays attached GUI Session
    /// </summary>
    public ObservableCollection<string> Displays {
        get { return displays; }

        set {
            displays = value;

            OnPropertyChanged(StringDecoder.DecodeString(1400920003));
            OnPropertyChanged(StringDecoder.DecodeString(1400919858));
        }
    }

    /// <summary>
    /// Gets or sets SelectedDisplay
    /// </summary>
    public int SelectedDisplay {
        // No equality check; BuildDisplayList guards its own assignment before calling this.
        get { return selectedDisplay; }

        set {
            selectedDisplay = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400919827));
        }
    }

    /// <summary>
    /// Rebuilds Displays in place, starting with one leading entry. Both indexes are incremented to
    /// line up with list positions, so a selectedIndex of -1 selects the leading entry. Display
    /// entries are added only when displayCount is above 1, and the one equal to currentIndex plus
    /// one uses the second format. For example selectedIndex 0, displayCount 2 and currentIndex 1
    /// give the leading entry, display 1 in the first format, display 2 in the other, and
    /// SelectedDisplay 1.
    /// </summary>
    public void BuildDisplayList(int selectedIndex, int displayCount, int currentIndex) {
        displays.Clear();
        displays.Add(StringDecoder.DecodeString(1400919813));
        currentIndex++;
        selectedIndex++;
        if (displayCount > 1) {
            for (int display = 1; display <= displayCount; display++) {
                if (display == currentIndex) {
                    displays.Add(string.Format(StringDecoder.DecodeString(1400919929), display));
                } else {
                    displays.Add(string.Format(StringDecoder.DecodeString(1400919893), display));
                }
            }
        }

        // Compares first, so SelectedDisplay's unconditional notification fires only on a real
        // change; the closing notification is raised regardless.
        if (SelectedDisplay != selectedIndex) {
            SelectedDisplay = selectedIndex;
        }

        OnPropertyChanged(StringDecoder.DecodeString(1400919858));
    }

    /// <summary>
    /// Builds a fresh collection instead of clearing the existing one, then assigns it through the
    /// Licenses setter so bindings get one batch of notifications. Each LicenseInfo receives the
    /// platform, flags and IsRouter as they stand at call time. licenseData must be non-null; an
    /// empty list yields an empty collection.
    /// </summary>
    private void LoadLicenses(List<LicenseData> licenseData, int platformId, uint flags) {
        var loaded = new ObservableCollection<LicenseInfo>();
        foreach (var data in licenseData) {
            var license = new LicenseInfo(data, platformId, flags, IsRouter);
            loaded.Add(license);
        }

        Licenses = loaded;
    }

    /// <summary>
    /// Matches on GetKey equality with the serial number, and only the first match is removed. With
    /// no match it returns without notifying. Otherwise the same instance is reassigned so the
    /// Licenses setter raises its notifications.
    /// </summary>
    public void RemoveLicense(string serialNumber) {
        var license = Licenses.FirstOrDefault(item => item.GetKey() == serialNumber);
        if (license == null) {
            return;
        }

        var updated = Licenses;
        updated.Remove(license);
        Licenses = updated;
    }

    /// <summary>
    /// Removes the first license with the same serial, if any, and appends a new one built from the
    /// arguments and the device's current platform, flags and IsRouter. The replacement therefore
    /// moves to the end of the list. Reassigning the same collection makes the setter notify.
    /// </summary>
    public void ReplaceLicense(LicenseKind kind, string serialNumber, int count) {
        var existing = Licenses.FirstOrDefault(item => item.GetKey() == serialNumber);

        if (existing != null) {
            Licenses.Remove(existing);
        }

        LicenseInfo license = new LicenseInfo(kind, serialNumber, count, OSPlatformID, ProtocolFlags, IsRouter);
        ObservableCollection<LicenseInfo> updated = Licenses;
        updated.Add(license);

        Licenses = updated;
    }

    /// <summary>
    /// Gets the keep alive time on this device
    /// </summary>
    public int PeerToPeerKeepAliveTime {
        // Prefers the live value from peer; a registration-built device has no peer and uses the
        // value passed to its constructor.
        get {
            if (peer == null) {
                return keepAliveTime;
            }

            return peer.PeerToPeerKeepAliveTime;
        }
    }

    /// <summary>
    /// Gets the response timeout on this device
    /// </summary>
    public int PeerResponseTimeout {
        get {
            if (peer == null) {
                return responseTimeout;
            }

            return peer.PeerResponseTimeout;
        }
    }

    private int selectedDisplay;

    /// <summary>
    /// Set only by the PeerConnection constructor and never reassigned. Status, StatusColor,
    /// IsBehindSameLAN, RequestRename and the two Edit setters dereference it.
    /// </summary>
    private PeerConnection peer;

    private readonly int keepAliveTime;

    private readonly int responseTimeout;

    private KeyCodeMapper.CpuArchitecture cpuArchitecture;

    private KeyCodeMapper.UpdateState updateStatus;

    private ObservableCollection<DesktopSession> desktopSessions;
    private ObservableCollection<string> displays;

    private bool runtimeRequireUserAuthorization;
    private bool canRequestAssistance;
    private Measurement devLocation;
    private DateTime? currentRequestAssistanceExpirationDate;
    private DateTime? requestAssistanceExpirationDate;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Public, so code outside the class can raise notifications for this object. It does nothing
    /// when no handler is attached.
    /// </summary>
    public void OnPropertyChanged(string propertyName) {
        if (PropertyChanged != null) {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Collects the required addresses that are not matched by any of the available addresses
    /// </summary>
    /// <param name="available">List of available addresses</param>
    /// <param name="required">List of addresses that must be reachable</param>
    /// <returns>the separated addresses that are not reachable</returns>
    private static string GetNonReachableAddresses(IEnumerable<IpAddressEntry> available, IEnumerable<IpAddressEntry> required) {
        var result = string.Empty;
        foreach (var candidate in required) {
            bool MatchesCandidate(IpAddressEntry entry) {
                return entry.IsSameAs(candidate);
            }

            if (available.Where(MatchesCandidate).Any()) {
                continue;
            }

            result += (!string.IsNullOrEmpty(result) ? StringDecoder.DecodeString(1400898164) : string.Empty) + candidate.ToString();
        }

        return result;
    }

    /// <summary>
    /// Struct defining an IP used for vpn compatibility validation
    /// </summary>
    private struct IpAddressEntry {
        /// <summary>
        /// When both the address and range are null, parsing failed; IsFirstEmpty reports that
        /// case, and ParseAddresses drops such entries.
        /// </summary>
        private string address;
        private string range;

        public IpAddressEntry(string text) {
            address = null;
            range = null;
            var parts = text.Split(new[] {
                '|'
            }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 2) {
                if (IsValidIpv4(parts[0]) && IsValidIpv4(parts[1])) {
                    SetAddress(parts[0]);
                    SetRange(parts[1]);
                    return;
                }
            }

            if (parts.Length == 1 && IsValidIpv4(parts[0])) {
                SetAddress(parts[0]);
            }
        }

        /// <summary>
        /// Gets Ip
        /// </summary>
        public string GetFirstAddress() {
            return address;
        }

        /// <summary>
        /// Sets Ip
        /// </summary>
        private void SetAddress(string value) {
            address = value;
        }

        /// <summary>
        /// Gets CIDRRange
        /// </summary>
        public string GetSecondAddress() {
            return range;
        }

        /// <summary>
        /// Sets CIDRRange
        /// </summary>
        private void SetRange(string value) {
            range = value;
        }

        /// <summary>
        /// Gets a value indicating whether Ip is null or empty. Cidr range is not taken into consideration
        /// </summary>
        public bool IsFirstEmpty() {
            return string.IsNullOrEmpty(GetFirstAddress());
        }

        /// <summary>
        /// Gets a value indicating whether there is a valid cidr range
        /// </summary>
        public bool HasSecondAddress() {
            return !string.IsNullOrEmpty(GetSecondAddress());
        }

        /// <summary>
        /// Method used to verify if this struct content is matching the passed value
        /// </summary>
        public bool IsSameAs(IpAddressEntry other) {
            if (IsFirstEmpty()
                || other.IsFirstEmpty()) {
                return false;
            }

            if (GetFirstAddress() == other.GetFirstAddress()) {
                return true;
            }

            if (HasSecondAddress()
                && other.HasSecondAddress()) {
                return IsSameNetwork(GetFirstAddress(), GetSecondAddress(), other.GetFirstAddress(), other.GetSecondAddress());
            }

            return false;
        }

        /// <summary>
        /// Verify if the value is a valid ip or not
        /// </summary>
        public static bool IsValidIpv4(string text) {
            if (string.IsNullOrEmpty(text)) {
                return false;
            }

            string[] segments = text.Trim().Split('.');
            if (segments.Length != 4) {
                return false;
            }

            foreach (var segment in segments) {
                uint value;
                if (!TryParseSegment(segment, out value)) {
                    return false;
                }

                if (value > 255u) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads a list of ips from a separated string
        /// </summary>
        public static IEnumerable<IpAddressEntry> ParseAddresses(string text) {
            // Splits on ';' and drops empty entries, then parses each and keeps only those with an
            // address. ToList materialises the result, so later repeated enumeration does not
            // parse again. text must not be null.
            return text.Split(new[] {
                ';'
            }, StringSplitOptions.RemoveEmptyEntries).Select(item => new IpAddressEntry(item)).Where(entry => !entry.IsFirstEmpty()).ToList();
        }

        /// <summary>
        /// For an Ip list merges every entry with the entries in the cidr list
        /// </summary>
        public static IEnumerable<IpAddressEntry> MergeWithFallback(IEnumerable<IpAddressEntry> addresses, IEnumerable<IpAddressEntry> fallback) {
            var merged = new List<IpAddressEntry>();
            foreach (var entry in addresses) {
                bool MatchesFirstAddress(IpAddressEntry other) {
                    return other.GetFirstAddress() == entry.GetFirstAddress();
                }

                if (entry.HasSecondAddress()) {
                    merged.Add(entry);
                } else {
                    var match = fallback.FirstOrDefault(MatchesFirstAddress);
                    if (!match.IsFirstEmpty()) {
                        merged.Add(match);
                    } else {
                        merged.Add(entry);
                    }
                }
            }

            bool IsNotInAddresses(IpAddressEntry other) {
                return !addresses.Select(item => item.GetFirstAddress()).Contains(other.GetFirstAddress());
            }

            // Concat and Where are lazy, so the appended fallback entries are selected only when
            // the caller enumerates the result.
            return merged.Concat(fallback.Where(IsNotInAddresses));
        }

        /// <summary>
        /// Returns the address alone when there is no mask; otherwise address, keyed separator,
        /// then mask.
        /// </summary>
        public override string ToString() {
            if (string.IsNullOrEmpty(GetSecondAddress())) {
                return GetFirstAddress();
            }

            return GetFirstAddress() + StringDecoder.DecodeString(1400900412) + GetSecondAddress();
        }

        /// <summary>Parses a single address segment</summary>
        private static bool TryParseSegment(string text, out uint value) {
            return uint.TryParse(text, out value);
        }

        /// <summary>
        /// Verifies whether two addresses belong to the same network using their masks
        /// </summary>
        private static bool IsSameNetwork(string firstAddress, string firstMask, string secondAddress, string secondMask) {
            // Converts all four strings to 32-bit values and compares the masked addresses. Any
            // parse exception yields false instead of propagating. Each side uses its own mask, so
            // entries with different masks match whenever their masked results coincide.
            try {
                uint firstValue = ToUInt32(firstAddress);
                uint firstMaskValue = ToUInt32(firstMask);
                uint secondValue = ToUInt32(secondAddress);
                uint secondMaskValue = ToUInt32(secondMask);
                return (firstValue & firstMaskValue) == (secondValue & secondMaskValue);
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Converts Ip to uint value
        /// </summary>
        private static uint ToUInt32(string text) {
            uint result = 0;
            string[] segments = text.Split('.');
            if (segments.Length == 4) {
                for (int index = 0; index < 3; index++) {
                    result += uint.Parse(segments[index]);
                    result <<= 8;
                }

                result += uint.Parse(segments[3]);
            }

            return result;
        }
    }

    /// <summary>
    /// Bindable record of one desktop session. Each setter raises its own name plus one key shared
    /// by all three, so the combined Description text can refresh when any part changes.
    /// </summary>
    internal sealed class DesktopSession: INotifyPropertyChanged {
        public DesktopSession() {
            sessionId = 0;
            sessionName = string.Empty;
            username = string.Empty;
        }

        /// <summary>
        /// Writes the fields directly, so no notifications are raised, unlike the SessionRecord
        /// constructor, which goes through LoadFrom and the setters.
        /// </summary>
        public DesktopSession(int sessionId, string sessionName, string username) {
            this.sessionId = sessionId;
            this.username = username;
            this.sessionName = sessionName;
        }

        public DesktopSession(SessionRecord record): this() {
            LoadFrom(record);
        }

        private int sessionId;

        private string username;

        private string sessionName;

        public int SessionID {
            get { return sessionId; }

            set {
                if (sessionId != value) {
                    sessionId = value;
                    OnPropertyChanged(StringDecoder.DecodeString(1400915824));
                    OnPropertyChanged(StringDecoder.DecodeString(1400911869));
                }
            }
        }

        public string Username {
            get { return username; }

            set {
                if (username != value) {
                    username = value;
                    OnPropertyChanged(StringDecoder.DecodeString(1400915808));
                    OnPropertyChanged(StringDecoder.DecodeString(1400911869));
                }
            }
        }

        public string SessionName {
            get { return sessionName; }

            set {
                if (sessionName != value) {
                    sessionName = value;
                    OnPropertyChanged(StringDecoder.DecodeString(1400915795));
                    OnPropertyChanged(StringDecoder.DecodeString(1400911869));
                }
            }
        }

        public string Description {
            get {
                // The keyed format string receives the username, session name and session ID as
                // arguments 0, 1 and 2.
                string format = StringDecoder.DecodeString(1400915777);
                string user = Username;
                string session = SessionName;
                return string.Format(format, user, session, SessionID);
            }
        }

        /// <summary>
        /// Copies ID, name and user through the setters, so only changed values notify; an existing
        /// session can be refreshed from a newer record this way.
        /// </summary>
        public void LoadFrom(SessionRecord record) {
            SessionID = record.cjn;
            SessionName = record.cjo;
            Username = record.cjp;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
