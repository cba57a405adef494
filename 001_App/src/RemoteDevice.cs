/*
 * Holds one remote device as a bindable view-model: identity, network addresses, OS and protocol
 * data, the permission mask, licences, assistance-request state and the list of displays. Data
 * arrives in two ways. A constructor takes either a transfer record or a live connection, and the
 * UpdateFrom* methods copy one of four record shapes into the property setters. Each setter raises
 * change notifications for its own property and for the derived display and availability getters
 * that read it, and those getters compute their results on every read. Rename and firewall edits
 * are sent through the connection's Device_Rename; the local fields change only through a setter
 * or a later update. The nested NetworkAddress type parses "address|mask" entries to work out
 * which private addresses the bridge addresses cannot reach.
 */
using App.Views;
using ZENSATIA.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

internal sealed class RemoteDevice : INotifyPropertyChanged
{
	/// <summary>
	/// Builds a device with no connection, so the two peer timing getters return the keep-alive and
	/// timeout values passed here. The transfer's generic fields are reused positionally, for
	/// example Ticket becomes the permission mask and Started the protocol version. Only the peer
	/// timing getters check for a null connection.
	/// </summary>
	public RemoteDevice(Transfer transfer, int keepAliveTime, int responseTimeout, string name) : this()
	{
		this.peerToPeerKeepAliveTime = keepAliveTime;
		this.peerResponseTimeout = responseTimeout;
		// Ticket is cast straight to the permission flags, so its bits must follow the
		// AccessPermissions layout that the Is* getters test.
		this.PositivePermissionMask = (AccessPermissions)transfer.Ticket;
		this.ProtocolVersion = transfer.Started;
		this.ProtocolFlags = transfer.Ended;
		this.ClientVersion = transfer.Elapsed;
		this.SystemFamily = (SystemFamily)transfer.Retries;
		this.OSPlatformID = (int)transfer.MaxRetries;
		this.PrivateIP = transfer.Endpoint;
		this.PrivateBridgeIP = transfer.Agent;
		this.PrivateWANIP = transfer.Reason;
		this.TAP = transfer.Code;
		// The firmware version is built from the transfer's Bytes payload rather than from a
		// separate version field.
		this.FirmwareVersion = new ZENSATIAVersion(transfer.Bytes);
		// These defaults leave the device with an empty GUID array, an ID of 0 and empty public
		// address and anonymous credentials until an update record fills them in.
		this.IsOwn = false;
		this.GUID = Array.Empty<byte>();
		this.ID = 0;
		this.Name = name;
		this.PublicIP = string.Empty;
		this.AnonymousID = string.Empty;
		this.AnonymousPassword = string.Empty;
		this.Licenses = new ObservableCollection<LicenseInfo>();
		// No handler can be attached while the constructor runs, so this and every other setter
		// call here raises no visible event.
		this.IsOnline = true;
	}

	/// <summary>
	/// Keeps only the connection. All other fields keep their defaults, apart from the collections
	/// created by the private constructor and the field initializers.
	/// </summary>
	public RemoteDevice(DeviceConnection connection) : this()
	{
		this.connection = connection;
	}

	/// <summary>
	/// Shared setup that both public constructors run first through this(): the two-entry firewall
	/// choice map and the empty session and display collections.
	/// </summary>
	private RemoteDevice()
	{
		this.defaultFirewallActionOptions = new Dictionary<AccessDecision, string>();
		// Allow and Deny are the only keys, so a picker bound to DefaultFirewallActionOptions
		// offers just these two choices.
		this.defaultFirewallActionOptions.Add(AccessDecision.Allow, ResourceStrings.Get(739776991));
		this.defaultFirewallActionOptions.Add(AccessDecision.Deny, ResourceStrings.Get(739776971));
		this.desktopSessions = new ObservableCollection<RemoteDevice.DesktopSession>();
		this.displays = new ObservableCollection<string>();
	}

	/// <summary>
	/// Applies a device-list record. It leaves OS fields, online state, firmware and the notes
	/// untouched, so values from a richer update survive a later list refresh.
	/// </summary>
	public void UpdateFromRecord(DeviceRecord2 record)
	{
		this.GUID = record.Guid;
		this.Name = record.Name;
		this.PrivateIP = record.PrivateIP;
		this.PrivateBridgeIP = record.PrivateBridgeIP;
		this.PrivateWANIP = record.PrivateWANIP;
		this.PublicIP = record.PublicIP;
		this.TAP = record.TAP;
		this.IsOwn = record.IsOwn;
		this.ProtocolFlags = record.ProtocolFlags;
		this.ClientVersion = record.ClientVersion;
		this.ProtocolVersion = record.ProtocolVersion;
		this.PositivePermissionMask = record.PermissionMask;
		// Adds a placeholder licence only while the collection is empty and the type is neither 0
		// nor Expired, so repeated list updates never stack placeholders. It adds to the existing
		// collection without going through the Licenses setter.
		if (this.Licenses.Count == 0 && record.LicenseType != 0 && record.LicenseType != LicenseEdition.Expired)
		{
			// The placeholder has an empty serial, so FormattedSerialNumbers skips it while
			// FormattedLicensesTypes still lists its type.
			this.Licenses.Add(new LicenseInfo(record.LicenseType, string.Empty, 0, 0, 0U, false));
		}
	}

	/// <summary>
	/// Applies a directory entry, which carries the OS, licence, firewall, notes and update-status
	/// fields that the list and status records lack.
	/// </summary>
	public void UpdateFromDetails(CatalogEntry2 entry)
	{
		this.Name = entry.Name;
		this.ID = entry.Id;
		this.Name = entry.Name;
		this.PublicIP = entry.PublicIP;
		this.PrivateIP = entry.PrivateIP;
		this.PrivateBridgeIP = entry.PrivateBridgeIP;
		this.PrivateWANIP = entry.PrivateWANIP;
		this.ProtocolVersion = (uint)entry.ProtocolVersion;
		this.ProtocolFlags = (uint)entry.ProtocolFlags;
		this.ClientVersion = (uint)entry.ClientVersion;
		this.OEMID = entry.OemId;
		this.OSPlatformID = entry.OSPlatformID;
		this.OSMajor = entry.OSMajor;
		this.OSMinor = entry.OSMinor;
		this.OSBuild = entry.OSBuild;
		this.OSServicePack = entry.OSServicePack;
		this.OSSuiteMask = entry.OSSuiteMask;
		// SystemFamily is set before LoadLicenses because LoadLicenses reads IsRouter, which
		// depends on the family, for each new LicenseInfo.
		this.SystemFamily = (SystemFamily)entry.SystemFamily;
		// Replaces the whole licence collection, including any placeholder added by
		// UpdateFromRecord, and passes in the platform and flags that were just assigned above.
		this.LoadLicenses(entry.Licenses, this.OSPlatformID, this.ProtocolFlags);
		this.MacAddress = entry.MacAddress;
		this.DomainRegistrationTime = entry.DomainRegistrationTime;
		this.LastLoginTime = entry.LastLoginTime;
		this.LastLogOffTime = entry.LastLogOffTime;
		this.Path = this.Path;
		this.GUID = entry.Guid;
		this.PositivePermissionMask = (AccessPermissions)entry.PermissionMask;
		this.DontInheritFirewallPolicies = entry.DontInheritFirewallPolicies;
		this.DefaultFirewallAction = entry.DefaultFirewallAction;
		this.ClientBrandID = entry.ClientBrandId;
		this.TagSoftwareLicense = entry.TagSoftwareLicense;
		this.Notes = entry.Notes;
		this.UpdateStatus = (DeviceInfo.UpdateStatusKind)entry.UpdateStatus;
		this.CPUArchitecture = (DeviceInfo.CpuArchitecture)entry.CpuArchitecture;
		this.IsOnline = entry.IsOnline;
		// The assistance date becomes null when the entry carries no date object or its time
		// equals DateDefaults.NoDate; otherwise it becomes a DateTimeOffset built from the time
		// and its offset. IsAssistanceRequested is true only in that last case.
		this.RequestAssistanceDateOpen = ((entry.AssistanceRequestDate == null) ? null : ((entry.AssistanceRequestDate.Time == DateDefaults.NoDate) ? null : new DateTimeOffset?(new DateTimeOffset(entry.AssistanceRequestDate.Time, entry.AssistanceRequestDate.Offset))));
		// A new version object is built on every call and handed to the FirmwareVersion setter,
		// which compares it with the stored one.
		this.FirmwareVersion = new ZENSATIAVersion(entry.FirmwareVersion);
	}

	/// <summary>
	/// Applies the full record. It does the same copying as UpdateFromDetails and also sets the
	/// geolocation, the runtime authorization flag and the assistance request fields.
	/// </summary>
	public void UpdateFromFullDetails(DeviceFullDetails details)
	{
		this.Name = details.Name;
		this.ID = details.Id;
		this.Name = details.Name;
		this.PublicIP = details.PublicIP;
		this.PrivateIP = details.PrivateIP;
		this.PrivateBridgeIP = details.PrivateBridgeIP;
		this.PrivateWANIP = details.PrivateWANIP;
		this.ProtocolVersion = (uint)details.ProtocolVersion;
		this.ProtocolFlags = (uint)details.ProtocolFlags;
		this.ClientVersion = (uint)details.ClientVersion;
		this.OEMID = details.OemId;
		this.OSPlatformID = details.OSPlatformID;
		this.OSMajor = details.OSMajor;
		this.OSMinor = details.OSMinor;
		this.OSBuild = details.OSBuild;
		this.OSServicePack = details.OSServicePack;
		this.OSSuiteMask = details.OSSuiteMask;
		this.SystemFamily = (SystemFamily)details.SystemFamily;
		this.LoadLicenses(details.Licenses, this.OSPlatformID, this.ProtocolFlags);
		this.MacAddress = details.MacAddress;
		this.DomainRegistrationTime = details.DomainRegistrationTime;
		this.LastLoginTime = details.LastLoginTime;
		this.LastLogOffTime = details.LastLogOffTime;
		this.Path = this.Path;
		this.GUID = details.Guid;
		this.PositivePermissionMask = (AccessPermissions)details.PermissionMask;
		this.DontInheritFirewallPolicies = details.DontInheritFirewallPolicies;
		this.DefaultFirewallAction = details.DefaultFirewallAction;
		this.ClientBrandID = details.ClientBrandId;
		this.TagSoftwareLicense = details.TagSoftwareLicense;
		// The full record names the device's notes Location; its Notes field is the assistance request's name.
		this.Notes = details.Location;
		this.UpdateStatus = (DeviceInfo.UpdateStatusKind)details.UpdateStatus;
		this.CPUArchitecture = (DeviceInfo.CpuArchitecture)details.CpuArchitecture;
		this.IsOnline = details.IsOnline;
		// Latitude and longitude arrive as integers scaled by 10^7. For example 453000000 becomes
		// 45.3 and -736000000 becomes -73.6.
		this.DevLocation = new LabeledPoint((double)details.Latitude / 1E+07, (double)details.Longitude / 1E+07, details.LocationName);
		this.FirmwareVersion = new ZENSATIAVersion(details.FirmwareVersion);
		this.RuntimeRequireUserAuthorization = details.RuntimeRequireUserAuthorization;
		// If this turns CanRequestAssistance off, its setter clears the expiration date, and the
		// next line then sets it again from the record. The record's value therefore always wins.
		this.CanRequestAssistance = details.CanRequestAssistance;
		// A record value of DateDefaults.NoDate is stored as null and not as that sentinel date.
		this.CurrentRequestAssistanceExpirationDate = ((details.RequestAssistanceExpirationDate == DateDefaults.NoDate) ? null : new DateTime?(details.RequestAssistanceExpirationDate));
		// Unlike UpdateFromDetails, this line reads AssistanceRequestDate.Time with no null check,
		// so the full record must always carry a date object.
		this.RequestAssistanceDateOpen = ((details.AssistanceRequestDate.Time == DateDefaults.NoDate) ? null : new DateTimeOffset?(new DateTimeOffset(details.AssistanceRequestDate.Time, details.AssistanceRequestDate.Offset)));
		this.RequestAssistanceName = details.RequestAssistanceName;
		this.RequestAssistanceContactInformation = details.RequestAssistanceContactInformation;
		this.RequestAssistanceDescription = details.RequestAssistanceDescription;
	}

	/// <summary>
	/// Applies a status record, which touches only identity, versions, addresses, online state and
	/// login times. Permissions, OS data and licences keep their earlier values.
	/// </summary>
	public void UpdateFromStatus(DeviceStatusRecord status)
	{
		this.Name = status.Name;
		this.ID = status.Id;
		this.GUID = status.Guid;
		this.ProtocolVersion = status.ProtocolVersion;
		this.ProtocolFlags = status.ProtocolFlags;
		this.ClientVersion = status.ClientVersion;
		this.PublicIP = status.PublicIP;
		this.PrivateIP = status.PrivateIP;
		this.PrivateBridgeIP = status.PrivateBridgeIP;
		this.PrivateWANIP = status.PrivateWANIP;
		this.IsOnline = status.IsOnline;
		this.LastLoginTime = status.LastLoginTime;
		this.LastLogOffTime = status.LastLogOffTime;
	}

	/// <summary>
	/// The device node (App.Firewall.DeviceViewModel) calls the four updates by one name: the
	/// list record (SynchronizeDeviceInfo), the status (ku), the directory entry (DeviceRecord) and
	/// the full record (Router).
	/// </summary>
	public void UpdateParameters(DeviceRecord2 record)
	{
		this.UpdateFromRecord(record);
	}

	public void UpdateParameters(DeviceStatusRecord status)
	{
		this.UpdateFromStatus(status);
	}

	public void UpdateParameters(CatalogEntry2 entry)
	{
		this.UpdateFromDetails(entry);
	}

	public void UpdateParameters(DeviceFullDetails details)
	{
		this.UpdateFromFullDetails(details);
	}

	/// <summary>
	/// Updates only the permission mask; the mask setter raises every dependent notification.
	/// </summary>
	public void UpdatePermissions(PermissionUpdate record)
	{
		this.PositivePermissionMask = (AccessPermissions)record.PermissionMask;
	}

	/// <summary>
	/// Setting ID raises no notification, so bindings to it refresh only through other events.
	/// </summary>
	public int ID
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
		}
	}

	/// <summary>
	/// The setter compares array references, so assigning a new array with identical bytes still
	/// counts as a change and raises both notifications.
	/// </summary>
	public byte[] GUID
	{
		get
		{
			return this.guid;
		}
		set
		{
			if (this.guid != value)
			{
				this.guid = value;
				this.OnPropertyChanged(ResourceStrings.Get(739831627));
				this.OnPropertyChanged(ResourceStrings.Get(739777014));
			}
		}
	}

	/// <summary>
	/// Derived on every read from the GUID bytes through Clock.ToHexString. It refreshes because
	/// the GUID setter raises a second notification.
	/// </summary>
	public string DisplayedGUID
	{
		get
		{
			return Clock.ToHexString(this.GUID);
		}
	}

	public string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			if (this.name != value)
			{
				this.name = value;
				this.OnPropertyChanged(ResourceStrings.Get(739809185));
				this.OnPropertyChanged(ResourceStrings.Get(739775499));
			}
		}
	}

	/// <summary>
	/// Stands in for an empty Name with a placeholder resource string. The setter maps that
	/// placeholder back to empty, so confirming it unchanged sends no rename.
	/// </summary>
	public string EditableName
	{
		get
		{
			return (string.IsNullOrEmpty(this.Name) ? ResourceStrings.Get(739774468) : this.Name);
		}
		set
		{
			// Any other text, including an empty string typed over a real name, counts as a new
			// name when it differs from Name.
			string text = ((value == ResourceStrings.Get(739774468)) ? string.Empty : value);
			if (text != this.Name)
			{
				// The request goes to the connection. Name itself stays unchanged until an update
				// record reports the new name.
				this.Rename(text);
			}
		}
	}

	/// <summary>
	/// The anonymous ID and password are plain stored values and raise no notifications.
	/// </summary>
	public string AnonymousID
	{
		get
		{
			return this.anonymousId;
		}
		set
		{
			this.anonymousId = value;
		}
	}

	public string AnonymousPassword
	{
		get
		{
			return this.anonymousPassword;
		}
		set
		{
			this.anonymousPassword = value;
		}
	}

	public string Path
	{
		get
		{
			return this.path;
		}
		set
		{
			if (this.path != value)
			{
				this.path = value;
				this.OnPropertyChanged(ResourceStrings.Get(739777002));
			}
		}
	}

	/// <summary>
	/// Exposes the fixed Allow/Deny map built in the private constructor. The map is readonly and
	/// never changes after construction.
	/// </summary>
	public Dictionary<AccessDecision, string> DefaultFirewallActionOptions
	{
		get
		{
			return this.defaultFirewallActionOptions;
		}
	}

	public AccessDecision DefaultFirewallAction
	{
		get
		{
			return this.defaultFirewallAction;
		}
		set
		{
			if (this.defaultFirewallAction != value)
			{
				this.defaultFirewallAction = value;
				this.OnPropertyChanged(ResourceStrings.Get(739776913));
				this.OnPropertyChanged(ResourceStrings.Get(739776909));
			}
		}
	}

	/// <summary>
	/// The getter reads the local value, while the setter only sends the choice through
	/// Device_Rename with an empty name and the third flag set. The local DefaultFirewallAction
	/// changes only when an update record reports it.
	/// </summary>
	public AccessDecision EditDefaultFirewallAction
	{
		get
		{
			return this.defaultFirewallAction;
		}
		set
		{
			this.connection.Device_Rename(this.GUID, string.Empty, false, false, true, value);
		}
	}

	public bool DontInheritFirewallPolicies
	{
		get
		{
			return this.dontInheritFirewallPolicies;
		}
		set
		{
			if (this.dontInheritFirewallPolicies != value)
			{
				this.dontInheritFirewallPolicies = value;
				this.OnPropertyChanged(ResourceStrings.Get(739776941));
				this.OnPropertyChanged(ResourceStrings.Get(739776883));
			}
		}
	}

	/// <summary>
	/// Reads like DontInheritFirewallPolicies, but setting it sends the value through Device_Rename
	/// with the first flag set and does not store it locally.
	/// </summary>
	public bool EditDontInheritFirewallPolicies
	{
		get
		{
			return this.dontInheritFirewallPolicies;
		}
		set
		{
			this.connection.Device_Rename(this.GUID, string.Empty, true, value, false, AccessDecision.Allow);
			// With the NetworkSecurity bit set, the setter also calls
			// SharedResources_DevicePermissions_Group with 0 and this device's ID right after the
			// rename request.
			if (this.IsNetworkSecurity)
			{
				this.connection.SharedResources_DevicePermissions_Group(0, this.ID);
			}
		}
	}

	/// <summary>
	/// The setter raises 31 notifications because most availability and Is* getters read this mask.
	/// A new getter that depends on the mask must have its name added here as well.
	/// </summary>
	public AccessPermissions PositivePermissionMask
	{
		get
		{
			return this.positivePermissionMask;
		}
		set
		{
			if (value == this.positivePermissionMask)
			{
				return;
			}
			this.positivePermissionMask = value;
			this.OnPropertyChanged(ResourceStrings.Get(739776789));
			this.OnPropertyChanged(ResourceStrings.Get(739776822));
			this.OnPropertyChanged(ResourceStrings.Get(739776726));
			this.OnPropertyChanged(ResourceStrings.Get(739776753));
			this.OnPropertyChanged(ResourceStrings.Get(739776660));
			this.OnPropertyChanged(ResourceStrings.Get(739776696));
			this.OnPropertyChanged(ResourceStrings.Get(739776686));
			this.OnPropertyChanged(ResourceStrings.Get(739776576));
			this.OnPropertyChanged(ResourceStrings.Get(739776608));
			this.OnPropertyChanged(ResourceStrings.Get(739776513));
			this.OnPropertyChanged(ResourceStrings.Get(739776546));
			this.OnPropertyChanged(ResourceStrings.Get(739777500));
			this.OnPropertyChanged(ResourceStrings.Get(739777524));
			this.OnPropertyChanged(ResourceStrings.Get(739777427));
			this.OnPropertyChanged(ResourceStrings.Get(739777416));
			this.OnPropertyChanged(ResourceStrings.Get(739777447));
			this.OnPropertyChanged(ResourceStrings.Get(739824774));
			this.OnPropertyChanged(ResourceStrings.Get(739777375));
			this.OnPropertyChanged(ResourceStrings.Get(739777405));
			this.OnPropertyChanged(ResourceStrings.Get(739824860));
			this.OnPropertyChanged(ResourceStrings.Get(739777300));
			this.OnPropertyChanged(ResourceStrings.Get(739777332));
			this.OnPropertyChanged(ResourceStrings.Get(739777233));
			this.OnPropertyChanged(ResourceStrings.Get(739777270));
			this.OnPropertyChanged(ResourceStrings.Get(739777260));
			this.OnPropertyChanged(ResourceStrings.Get(739777200));
			this.OnPropertyChanged(ResourceStrings.Get(739777105));
			this.OnPropertyChanged(ResourceStrings.Get(739777139));
			this.OnPropertyChanged(ResourceStrings.Get(739777133));
			this.OnPropertyChanged(ResourceStrings.Get(739777074));
			this.OnPropertyChanged(ResourceStrings.Get(739777067));
		}
	}

	/// <summary>
	/// Turns a permission mask into one joined, localized list. A fully set administrator or
	/// remote-access group collapses to a single label, and only a partial group lists its
	/// individual rights.
	/// </summary>
	public static string DescribePermissions(AccessPermissions mask)
	{
		List<string> list = new List<string>();
		// The test needs every bit of AdministratorAll, so a mask missing even one administrator
		// bit falls through to the per-right labels.
		if ((mask & AccessPermissions.AdministratorAll) == AccessPermissions.AdministratorAll)
		{
			list.Add(ResourceStrings.Get(739778009));
		}
		else
		{
			if ((mask & AccessPermissions.AdministratorReadUsers) == AccessPermissions.AdministratorReadUsers)
			{
				list.Add(ResourceStrings.Get(739778034));
			}
			if ((mask & AccessPermissions.AdministratorWriteUsers) == AccessPermissions.AdministratorWriteUsers)
			{
				list.Add(ResourceStrings.Get(739778017));
			}
			if ((mask & AccessPermissions.AdministratorManageFolders) == AccessPermissions.AdministratorManageFolders)
			{
				list.Add(ResourceStrings.Get(739777940));
			}
			if ((mask & AccessPermissions.AdministratorViewStatistics) == AccessPermissions.AdministratorViewStatistics)
			{
				list.Add(ResourceStrings.Get(739777929));
			}
			if ((mask & AccessPermissions.AdministratorViewDomainLogs) == AccessPermissions.AdministratorViewDomainLogs)
			{
				list.Add(ResourceStrings.Get(739777957));
			}
		}
		// NetworkSecurity and Installer sit outside both groups and are tested on their own,
		// whatever the group results are.
		if ((mask & AccessPermissions.NetworkSecurity) == AccessPermissions.NetworkSecurity)
		{
			list.Add(ResourceStrings.Get(739777856));
		}
		if ((mask & AccessPermissions.Installer) == AccessPermissions.Installer)
		{
			list.Add(ResourceStrings.Get(739777915));
		}
		if ((mask & AccessPermissions.RemoteAccessAll) == AccessPermissions.RemoteAccessAll)
		{
			list.Add(ResourceStrings.Get(739777810));
		}
		else
		{
			if ((mask & AccessPermissions.RemoteAccessDesktopRead) == AccessPermissions.RemoteAccessDesktopRead)
			{
				list.Add(ResourceStrings.Get(739777798));
			}
			if ((mask & AccessPermissions.RemoteAccessDesktopWrite) == AccessPermissions.RemoteAccessDesktopWrite)
			{
				list.Add(ResourceStrings.Get(739777849));
			}
			if ((mask & AccessPermissions.RemoteAccessVPN) == AccessPermissions.RemoteAccessVPN)
			{
				list.Add(ResourceStrings.Get(739777753));
			}
			if ((mask & AccessPermissions.RemoteAccessSerialAndUSB) == AccessPermissions.RemoteAccessSerialAndUSB)
			{
				list.Add(ResourceStrings.Get(739777780));
			}
			if ((mask & AccessPermissions.RemoteAccessFileRead) == AccessPermissions.RemoteAccessFileRead)
			{
				list.Add(ResourceStrings.Get(739777684));
			}
			if ((mask & AccessPermissions.RemoteAccessFileWrite) == AccessPermissions.RemoteAccessFileWrite)
			{
				list.Add(ResourceStrings.Get(739777676));
			}
			if ((mask & AccessPermissions.RemoteAccessChat) == AccessPermissions.RemoteAccessChat)
			{
				list.Add(ResourceStrings.Get(739777701));
			}
			if ((mask & AccessPermissions.RemoteAccessSystem) == AccessPermissions.RemoteAccessSystem)
			{
				list.Add(ResourceStrings.Get(739777616));
			}
		}
		string text = string.Empty;
		foreach (string item in list)
		{
			// The separator goes before each item that differs from the first label, which gives
			// "first" + separator + "second" + separator + "third" for distinct labels.
			text = text + ((item == list.First<string>()) ? string.Empty : ResourceStrings.Get(739777615)) + item;
		}
		if (!string.IsNullOrWhiteSpace(text))
		{
			return text;
		}
		// A mask with none of the tested bits, for example 0, gives the fallback resource string
		// in place of an empty result.
		return ResourceStrings.Get(739805225);
	}

	/// <summary>
	/// Recomputed on every read from the current mask. The mask setter's notification list is what
	/// refreshes bindings to it.
	/// </summary>
	public string PositivePermissionMaskDisplay
	{
		get
		{
			return RemoteDevice.DescribePermissions(this.PositivePermissionMask);
		}
	}

	public bool IsAdministratorWriteUsers
	{
		get
		{
			return (this.positivePermissionMask & AccessPermissions.AdministratorWriteUsers) == AccessPermissions.AdministratorWriteUsers;
		}
	}

	public bool IsAdministratorReadUsers
	{
		get
		{
			return (this.positivePermissionMask & AccessPermissions.AdministratorReadUsers) == AccessPermissions.AdministratorReadUsers;
		}
	}

	public bool IsAdministratorManageFolders
	{
		get
		{
			return (this.positivePermissionMask & AccessPermissions.AdministratorManageFolders) == AccessPermissions.AdministratorManageFolders;
		}
	}

	public bool IsAdministratorViewStatistics
	{
		get
		{
			return (this.positivePermissionMask & AccessPermissions.AdministratorViewStatistics) == AccessPermissions.AdministratorViewStatistics;
		}
	}

	/// <summary>
	/// Tests bit value 2 of the mask directly as an int. Any bit set in the masked value makes the
	/// result true.
	/// </summary>
	public bool IsInstaller
	{
		get
		{
			return ((int)this.positivePermissionMask & 2) > 0;
		}
	}

	public bool IsRemoteDesktop
	{
		get
		{
			// 4080 is the sum 16+32+64+128+256+512+1024+2048, which covers all eight remote-access
			// bits tested by the getters below. Any one of them makes this true.
			return ((int)this.positivePermissionMask & 4080) > 0;
		}
	}

	public bool IsRemoteAccessDesktopRead
	{
		get
		{
			return ((int)this.positivePermissionMask & 64) > 0;
		}
	}

	public bool IsRemoteAccessDesktopWrite
	{
		get
		{
			return ((int)this.positivePermissionMask & 128) > 0;
		}
	}

	public bool IsRemoteAccessFileRead
	{
		get
		{
			return ((int)this.positivePermissionMask & 16) > 0;
		}
	}

	public bool IsRemoteAccessFileWrite
	{
		get
		{
			return ((int)this.positivePermissionMask & 32) > 0;
		}
	}

	public bool IsRemoteAccessVPN
	{
		get
		{
			return ((int)this.positivePermissionMask & 256) > 0;
		}
	}

	public bool IsRemoteAccessSerial
	{
		get
		{
			return ((int)this.positivePermissionMask & 512) > 0;
		}
	}

	public bool IsRemoteAccessChat
	{
		get
		{
			return ((int)this.positivePermissionMask & 1024) > 0;
		}
	}

	public bool IsRemoteAccessSystem
	{
		get
		{
			return ((int)this.positivePermissionMask & 2048) > 0;
		}
	}

	public bool IsNetworkSecurity
	{
		get
		{
			return ((int)this.positivePermissionMask & 8) > 0;
		}
	}

	/// <summary>
	/// True for a device where the user has remote-access or installer rights but neither
	/// user-writing administration nor network security.
	/// </summary>
	public bool ShowOnlyDevicePanel
	{
		get
		{
			return !this.IsAdministratorWriteUsers && !this.IsNetworkSecurity && (this.IsRemoteDesktop || this.IsInstaller);
		}
	}

	public bool IsRemoteDesktopOrInstaller
	{
		get
		{
			return this.IsRemoteDesktop || this.IsInstaller;
		}
	}

	public bool IsMobileRuntime
	{
		get
		{
			// Bit 2^19 of ProtocolFlags. It turns off serial, USB, process and file explorer
			// availability further down.
			return (this.ProtocolFlags & 524288U) != 0U;
		}
	}

	public bool SupportsAugmentedReality
	{
		get
		{
			// Bit 2^20 of ProtocolFlags. SystemCapabilities also lists this same bit.
			return (this.ProtocolFlags & 1048576U) != 0U;
		}
	}

	public bool IsCADEnable
	{
		get
		{
			// Requires desktop write rights and a platform ID other than 4, the value that IsLinux
			// tests.
			return this.IsRemoteAccessDesktopWrite && !this.IsLinux;
		}
	}

	public string Notes
	{
		get
		{
			return this.notes;
		}
		set
		{
			if (this.notes != value)
			{
				this.notes = value;
				this.OnPropertyChanged(ResourceStrings.Get(739777653));
			}
		}
	}

	public int OSPlatformID
	{
		get
		{
			return this.osPlatformId;
		}
		set
		{
			if (this.osPlatformId != value)
			{
				this.osPlatformId = value;
				// The six names raised here include one that each OS field setter also raises, so
				// a display built from all the OS numbers refreshes whichever part changes.
				this.OnPropertyChanged(ResourceStrings.Get(739777633));
				this.OnPropertyChanged(ResourceStrings.Get(739777556));
				this.OnPropertyChanged(ResourceStrings.Get(739777540));
				this.OnPropertyChanged(ResourceStrings.Get(739777590));
				this.OnPropertyChanged(ResourceStrings.Get(739777573));
				this.OnPropertyChanged(ResourceStrings.Get(739778508));
			}
		}
	}

	public int OSMajor
	{
		get
		{
			return this.osMajor;
		}
		set
		{
			if (this.osMajor != value)
			{
				this.osMajor = value;
				this.OnPropertyChanged(ResourceStrings.Get(739778451));
				this.OnPropertyChanged(ResourceStrings.Get(739777556));
			}
		}
	}

	public int OSMinor
	{
		get
		{
			return this.osMinor;
		}
		set
		{
			if (this.osMinor != value)
			{
				this.osMinor = value;
				this.OnPropertyChanged(ResourceStrings.Get(739778461));
				this.OnPropertyChanged(ResourceStrings.Get(739777556));
			}
		}
	}

	public int OSServicePack
	{
		get
		{
			return this.osServicePack;
		}
		set
		{
			if (this.osServicePack != value)
			{
				this.osServicePack = value;
				this.OnPropertyChanged(ResourceStrings.Get(739778447));
				this.OnPropertyChanged(ResourceStrings.Get(739777556));
			}
		}
	}

	public int OSSuiteMask
	{
		get
		{
			return this.osSuiteMask;
		}
		set
		{
			if (this.osSuiteMask != value)
			{
				this.osSuiteMask = value;
				this.OnPropertyChanged(ResourceStrings.Get(739778467));
				this.OnPropertyChanged(ResourceStrings.Get(739777556));
			}
		}
	}

	public int OSBuild
	{
		get
		{
			return this.osBuild;
		}
		set
		{
			if (this.osBuild != value)
			{
				this.osBuild = value;
				this.OnPropertyChanged(ResourceStrings.Get(739778385));
				this.OnPropertyChanged(ResourceStrings.Get(739777556));
			}
		}
	}

	/// <summary>
	/// A platform ID of 0 or below gives an empty string. IDs 2 and 3 are formatted by
	/// OsVersionInfo, and every other ID becomes a prefix followed by major, separator, minor,
	/// separator, build.
	/// </summary>
	public string OSDisplay
	{
		get
		{
			if (this.OSPlatformID <= 0)
			{
				return string.Empty;
			}
			string separator = ResourceStrings.Get(739807519);
			switch (this.OSPlatformID)
			{
			case 2:
			case 3:
			{
				// The platform ID is cast to System.PlatformID for OsVersionInfo, which also gets
				// the suite mask. The other branches ignore the suite mask.
				OsVersionInfo versionInfo = new OsVersionInfo((PlatformID)this.OSPlatformID, this.OSMajor, this.OSMinor, this.OSBuild, this.OSSuiteMask);
				if (this.OSServicePack > 0)
				{
					// The service pack is appended only when it is above 0. For example, pack 2
					// adds the suffix resource and then "2".
					return versionInfo.ToString() + ResourceStrings.Get(739778371) + this.OSServicePack.ToString();
				}
				return versionInfo.ToString();
			}
			case 4:
				return string.Concat(new string[]
				{
					ResourceStrings.Get(739778377),
					this.OSMajor.ToString(),
					separator,
					this.OSMinor.ToString(),
					separator,
					this.OSBuild.ToString()
				});
			case 101:
				return string.Concat(new string[]
				{
					ResourceStrings.Get(739778426),
					this.OSMajor.ToString(),
					separator,
					this.OSMinor.ToString(),
					separator,
					this.OSBuild.ToString()
				});
			case 102:
				return string.Concat(new string[]
				{
					ResourceStrings.Get(739778405),
					this.OSMajor.ToString(),
					separator,
					this.OSMinor.ToString(),
					separator,
					this.OSBuild.ToString()
				});
			// Covers any positive ID other than 2, 3, 4, 101 and 102. For example, ID 7 with 5.4.0
			// gives the fallback prefix + "5" + sep + "4" + sep + "0".
			default:
				return string.Concat(new string[]
				{
					ResourceStrings.Get(739778320),
					this.OSMajor.ToString(),
					separator,
					this.OSMinor.ToString(),
					separator,
					this.OSBuild.ToString()
				});
			}
		}
	}

	public SystemFamily SystemFamily
	{
		get
		{
			return this.systemFamily;
		}
		set
		{
			if (this.systemFamily != value)
			{
				this.systemFamily = value;
				this.OnPropertyChanged(ResourceStrings.Get(739778307));
				this.OnPropertyChanged(ResourceStrings.Get(739778358));
				this.OnPropertyChanged(ResourceStrings.Get(739778337));
				this.OnPropertyChanged(ResourceStrings.Get(739777300));
				this.OnPropertyChanged(ResourceStrings.Get(739777332));
				this.OnPropertyChanged(ResourceStrings.Get(739824860));
				this.OnPropertyChanged(ResourceStrings.Get(739824774));
				this.OnPropertyChanged(ResourceStrings.Get(739778271));
				this.OnPropertyChanged(ResourceStrings.Get(739778508));
			}
		}
	}

	/// <summary>
	/// Maps each family to a localized label. BrandedRouter is the one case that also looks at
	/// ClientBrandID and shows a different label when it equals 2.
	/// </summary>
	public string SystemFamilyDisplay
	{
		get
		{
			switch (this.SystemFamily)
			{
			case SystemFamily.Panel:
				return ResourceStrings.Get(739778067);
			case SystemFamily.Gateway:
				return ResourceStrings.Get(739770840);
			case SystemFamily.Router:
				return LocalizationResources.AppResources.RouterDisplayName;
			case SystemFamily.BrandedRouter:
				if (this.ClientBrandID != 2)
				{
					return ResourceStrings.Get(739778272);
				}
				return ResourceStrings.Get(739778207);
			case SystemFamily.EdgeController:
				return ResourceStrings.Get(739778126);
			case SystemFamily.HmiPanel:
				return ResourceStrings.Get(739778086);
			case SystemFamily.BoxPc:
				return ResourceStrings.Get(739778076);
			case SystemFamily.PanelPc:
				return ResourceStrings.Get(739778114);
			case SystemFamily.Workstation:
				return ResourceStrings.Get(739778107);
			case SystemFamily.CompactRouter:
				return ResourceStrings.Get(739778226);
			case SystemFamily.IndustrialRouter:
				return ResourceStrings.Get(739778218);
			case SystemFamily.MobileDevice:
				return ResourceStrings.Get(739778170);
			case SystemFamily.ThinClient:
				return ResourceStrings.Get(739778093);
			case SystemFamily.LinuxDevice:
				return ResourceStrings.Get(739770820);
			case SystemFamily.Display:
				return ResourceStrings.Get(739770850);
			case SystemFamily.WebRuntime:
				return ResourceStrings.Get(739770755);
			default:
				if (!this.IsRouter)
				{
					return ResourceStrings.Get(739770786);
				}
				return LocalizationResources.AppResources.RouterDisplayName;
			}
		}
	}

	public int OEMID
	{
		get
		{
			return this.oemId;
		}
		set
		{
			if (this.oemId != value)
			{
				this.oemId = value;
				this.OnPropertyChanged(ResourceStrings.Get(739770711));
				this.OnPropertyChanged(ResourceStrings.Get(739770691));
			}
		}
	}

	/// <summary>
	/// Only OEM ID 1 shows the company name resource; every other value, including 0, shows an
	/// empty string.
	/// </summary>
	public string OEMIDDisplay
	{
		get
		{
			if (this.oemId != 1)
			{
				return string.Empty;
			}
			return LocalizationResources.AppResources.CompanyName;
		}
	}

	/// <summary>
	/// The setter refreshes several availability getters because IsAvailableForDesktop,
	/// SupportsCanRequestAssistance and IsAvailableForMultiMonitor all compare ClientVersion
	/// against version codes.
	/// </summary>
	public uint ClientVersion
	{
		get
		{
			return this.clientVersion;
		}
		set
		{
			if (this.clientVersion != value)
			{
				this.clientVersion = value;
				this.OnPropertyChanged(ResourceStrings.Get(739831553));
				this.OnPropertyChanged(ResourceStrings.Get(739770742));
				this.OnPropertyChanged(ResourceStrings.Get(739824774));
				this.OnPropertyChanged(ResourceStrings.Get(739824860));
				this.OnPropertyChanged(ResourceStrings.Get(739770733));
				this.OnPropertyChanged(ResourceStrings.Get(739777405));
				this.OnPropertyChanged(ResourceStrings.Get(739778508));
			}
		}
	}

	public ZENSATIAVersion FirmwareVersion
	{
		get
		{
			return this.firmwareVersion;
		}
		set
		{
			if (this.firmwareVersion != value)
			{
				this.firmwareVersion = value;
				this.OnPropertyChanged(ResourceStrings.Get(739770633));
				this.OnPropertyChanged(ResourceStrings.Get(739770659));
				this.OnPropertyChanged(ResourceStrings.Get(739770588));
				this.OnPropertyChanged(ResourceStrings.Get(739770609));
			}
		}
	}

	public string FirmwareVersionDisplay
	{
		get
		{
			return this.firmwareVersion.ToString();
		}
	}

	public string ClientVersionDisplay
	{
		get
		{
			// The packed uint version is turned into text by VersionCodes.FormatVersionCode, the
			// same helper family whose BuildVersionCode the support checks use.
			return VersionCodes.FormatVersionCode(this.clientVersion);
		}
	}

	public uint ProtocolVersion
	{
		get
		{
			return this.protocolVersion;
		}
		set
		{
			if (this.protocolVersion == value)
			{
				return;
			}
			this.protocolVersion = value;
			this.OnPropertyChanged(ResourceStrings.Get(739778508));
		}
	}

	/// <summary>
	/// The setter raises the most names of any setter because VPN, desktop, mobile, data logging
	/// and webpage availability all test bits of these flags.
	/// </summary>
	public uint ProtocolFlags
	{
		get
		{
			return this.protocolFlags;
		}
		set
		{
			if (this.protocolFlags == value)
			{
				return;
			}
			this.protocolFlags = value;
			this.OnPropertyChanged(ResourceStrings.Get(739831605));
			this.OnPropertyChanged(ResourceStrings.Get(739824774));
			this.OnPropertyChanged(ResourceStrings.Get(739824860));
			this.OnPropertyChanged(ResourceStrings.Get(739777300));
			this.OnPropertyChanged(ResourceStrings.Get(739777332));
			this.OnPropertyChanged(ResourceStrings.Get(739770522));
			this.OnPropertyChanged(ResourceStrings.Get(739770733));
			this.OnPropertyChanged(ResourceStrings.Get(739777590));
			this.OnPropertyChanged(ResourceStrings.Get(739777405));
			this.OnPropertyChanged(ResourceStrings.Get(739770547));
			this.OnPropertyChanged(ResourceStrings.Get(739778271));
			this.OnPropertyChanged(ResourceStrings.Get(739778508));
			this.OnPropertyChanged(ResourceStrings.Get(739770529));
			this.OnPropertyChanged(ResourceStrings.Get(739777200));
			this.OnPropertyChanged(ResourceStrings.Get(739777105));
			this.OnPropertyChanged(ResourceStrings.Get(739777139));
			this.OnPropertyChanged(ResourceStrings.Get(739777133));
			this.OnPropertyChanged(ResourceStrings.Get(739777074));
			this.OnPropertyChanged(ResourceStrings.Get(739770459));
			this.OnPropertyChanged(ResourceStrings.Get(739770489));
		}
	}

	/// <summary>
	/// Lists a label for each of bits 1, 2, 8, 256, 1024 and 1048576 that is set. For example,
	/// flags 257 give the bit-1 label, a separator and the bit-256 label.
	/// </summary>
	public string SystemCapabilities
	{
		get
		{
			List<string> list = new List<string>();
			if ((this.protocolFlags & 1U) > 0U)
			{
				list.Add(ResourceStrings.Get(739770392));
			}
			if ((this.protocolFlags & 2U) > 0U)
			{
				list.Add(ResourceStrings.Get(739770374));
			}
			if ((this.protocolFlags & 8U) > 0U)
			{
				list.Add(ResourceStrings.Get(739770428));
			}
			if ((this.protocolFlags & 256U) > 0U)
			{
				list.Add(ResourceStrings.Get(739771350));
			}
			if ((this.protocolFlags & 1024U) > 0U)
			{
				list.Add(ResourceStrings.Get(739771333));
			}
			if ((this.protocolFlags & 1048576U) > 0U)
			{
				list.Add(ResourceStrings.Get(739771377));
			}
			string text = string.Empty;
			foreach (string item in list)
			{
				// The separator is skipped only for entries equal to the first label, so each
				// later distinct label is preceded by one separator.
				if (item != list[0])
				{
					text += ResourceStrings.Get(739817480);
				}
				text += item;
			}
			return text;
		}
	}

	/// <summary>
	/// Compares array references, and on a change it also recomputes MacAddressDisplay through
	/// MacAddressFormatter.
	/// </summary>
	public byte[] MacAddress
	{
		get
		{
			return this.macAddress;
		}
		set
		{
			if (this.macAddress != value)
			{
				this.macAddress = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771369));
				this.MacAddressDisplay = MacAddressFormatter.ConvertMacHexaToString(this.macAddress);
			}
		}
	}

	public string MacAddressDisplay
	{
		get
		{
			return this.macAddressDisplay;
		}
		// The private setter always raises its notification and is assigned only from the
		// MacAddress setter.
		private set
		{
			this.macAddressDisplay = value;
			this.OnPropertyChanged(ResourceStrings.Get(739771294));
		}
	}

	/// <summary>
	/// Sends the name with all three flags false and Allow as the action, which sets this call
	/// apart from the two firewall edit calls.
	/// </summary>
	private void Rename(string newName)
	{
		this.connection.Device_Rename(this.GUID, newName, false, false, false, AccessDecision.Allow);
	}

	public DateTime DateConnected
	{
		get
		{
			return this.dateConnected;
		}
		set
		{
			if (this.dateConnected != value)
			{
				this.dateConnected = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771318));
				this.OnPropertyChanged(ResourceStrings.Get(739771306));
			}
		}
	}

	public int ClientBrandID
	{
		get
		{
			return this.clientBrandId;
		}
		private set
		{
			if (this.clientBrandId != value)
			{
				this.clientBrandId = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771207));
			}
		}
	}

	public int TagSoftwareLicense
	{
		get
		{
			return this.tagSoftwareLicense;
		}
		private set
		{
			if (this.tagSoftwareLicense != value)
			{
				this.tagSoftwareLicense = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771259));
			}
		}
	}

	/// <summary>
	/// Blank serials are skipped and the separator goes only between kept ones. Serials "A", "" and
	/// "B" give "A" + separator + "B".
	/// </summary>
	public string FormattedSerialNumbers
	{
		get
		{
			string text = string.Empty;
			foreach (LicenseInfo license in this.Licenses)
			{
				if (string.IsNullOrWhiteSpace(license.SerialNumber))
				{
					continue;
				}
				if (!string.IsNullOrEmpty(text))
				{
					text += ResourceStrings.Get(739771152);
				}
				text += license.SerialNumber;
			}
			return text;
		}
	}

	/// <summary>
	/// Unlike the serial list, this includes every licence, even placeholders with no serial, and
	/// separates them by index position.
	/// </summary>
	public string FormattedLicensesTypes
	{
		get
		{
			string text = string.Empty;
			for (int i = 0; i < this.Licenses.Count; i++)
			{
				if (i != 0)
				{
					text += ResourceStrings.Get(739771152);
				}
				text += this.Licenses[i].TypeDisplay;
			}
			return text;
		}
	}

	public ObservableCollection<LicenseInfo> Licenses
	{
		get
		{
			return this.licenses;
		}
		// Always raises the four licence notifications, even for the same instance. RemoveLicense
		// and AddOrReplaceLicense rely on this by assigning back the collection they just changed.
		set
		{
			this.licenses = value;
			this.OnPropertyChanged(ResourceStrings.Get(739771161));
			this.OnPropertyChanged(ResourceStrings.Get(739771144));
			this.OnPropertyChanged(ResourceStrings.Get(739771178));
			this.OnPropertyChanged(ResourceStrings.Get(739771079));
		}
	}

	public bool HasValidUbiquityLicense
	{
		get
		{
			// True when at least one licence type passes LicenseRules.IsActiveLicense, so an
			// expired licence alone gives false.
			return this.Licenses.Count((LicenseInfo license) => LicenseRules.IsActiveLicense(license.Type)) != 0;
		}
	}

	public bool IsBehindSameLAN
	{
		get
		{
			// Compares the device's public IP string with the connection's own public IP. An exact
			// text match counts as being behind the same LAN.
			return this.connection.PublicIP == this.PublicIP;
		}
	}

	public bool HasSoftwareLicense
	{
		get
		{
			// Routers and devices with a non-zero TagSoftwareLicense never report a software
			// licence, whatever licences they hold.
			if (this.IsRouter || this.TagSoftwareLicense != 0)
			{
				return false;
			}
			return this.Licenses.Count((LicenseInfo license) => license.Type == LicenseEdition.Basic || license.Type == LicenseEdition.Pro) != 0;
		}
	}

	public bool IsOnline
	{
		get
		{
			return this.isOnline;
		}
		set
		{
			if (this.isOnline != value)
			{
				this.isOnline = value;
				// These ten names cover the status text, colour, icon, log-off display and every
				// availability getter that requires the device to be online.
				this.OnPropertyChanged(ResourceStrings.Get(739771104));
				this.OnPropertyChanged(ResourceStrings.Get(739771027));
				this.OnPropertyChanged(ResourceStrings.Get(739771036));
				this.OnPropertyChanged(ResourceStrings.Get(739824774));
				this.OnPropertyChanged(ResourceStrings.Get(739824860));
				this.OnPropertyChanged(ResourceStrings.Get(739777375));
				this.OnPropertyChanged(ResourceStrings.Get(739777300));
				this.OnPropertyChanged(ResourceStrings.Get(739777332));
				this.OnPropertyChanged(ResourceStrings.Get(739771058));
				this.OnPropertyChanged(ResourceStrings.Get(739771054));
			}
		}
	}

	public bool IsAvailableForVPN
	{
		get
		{
			return this.IsOnline && this.IsRemoteAccessVPN && this.SupportsVPN;
		}
	}

	public bool SupportsVPN
	{
		get
		{
			// Bit value 1 of ProtocolFlags. IsAvailableForDesktop checks the same bit for its
			// client-version rule.
			return (this.ProtocolFlags & 1U) == 1U;
		}
	}

	public bool SupportsRemoteDesktop
	{
		get
		{
			// Protocol versions below 1010 are assumed to support remote desktop, and only newer
			// ones must set bit value 4. For example, 1009 gives true with flags 0, while 1015
			// with flags 1 gives false.
			if (this.ProtocolVersion < 1010U)
			{
				return true;
			}
			return (this.ProtocolFlags & 4U) == 4U;
		}
	}

	public bool SupportsChat
	{
		get
		{
			return this.SupportsRemoteDesktop && !this.IsLinux && !this.IsRouter;
		}
	}

	/// <summary>
	/// Below protocol 1020 the answer is always false. From 1020 on, platform 2 is enough;
	/// otherwise the family must be mobile, web runtime or Linux device.
	/// </summary>
	public bool SupportsRuntimeUserAuthorization
	{
		get
		{
			if (this.ProtocolVersion < 1020U)
			{
				return false;
			}
			if (this.OSPlatformID == 2)
			{
				return true;
			}
			return this.SystemFamily == SystemFamily.MobileDevice || this.SystemFamily == SystemFamily.WebRuntime || this.SystemFamily == SystemFamily.LinuxDevice;
		}
	}

	public bool SupportsCanRequestAssistance
	{
		get
		{
			// The mobile runtime and platform 2 are judged by protocol version 1023 or later; the
			// other checks below use the client version.
			if (this.IsMobileRuntime || this.OSPlatformID == 2)
			{
				return this.ProtocolVersion >= 1023U;
			}
			if (this.OSPlatformID == 3 && !this.IsRouter)
			{
				// For platform 3 the client must reach the code built from 11.9.0, and for
				// platform 4 the code from 11.10.0. Routers are excluded on both platforms.
				return this.ClientVersion >= VersionCodes.BuildVersionCode(11U, 9U, 0U);
			}
			return this.OSPlatformID == 4 && !this.IsRouter && this.ClientVersion >= VersionCodes.BuildVersionCode(11U, 10U, 0U);
		}
	}

	public bool CanRemoteDesktop
	{
		get
		{
			return (this.IsRemoteAccessDesktopRead || this.IsRemoteAccessDesktopWrite) && this.SupportsRemoteDesktop;
		}
	}

	public bool IsAvailableForDesktop
	{
		get
		{
			// A router that is already available for VPN is never offered the desktop route, so
			// the VPN route takes precedence for it.
			if (this.IsRouter && this.IsAvailableForVPN)
			{
				return false;
			}
			if (this.IsOnline && (this.CanRemoteDesktop || this.IsRemoteAccessFileRead || this.IsRemoteAccessFileWrite || this.IsRemoteAccessSerial || this.IsRemoteAccessSystem || this.IsRemoteAccessChat))
			{
				// A client below 1020000 still qualifies if it lacks the VPN bit. Client 1019999
				// with flags 1 gives false, and with flags 0 gives true.
				return this.ClientVersion >= 1020000U || (this.ProtocolFlags & 1U) != 1U;
			}
			return false;
		}
	}

	public bool IsAvailableForUpdateActions
	{
		get
		{
			if (!this.IsInstaller)
			{
				return false;
			}
			// Updating is the only named status left out, so no update action is offered while an
			// update is running.
			return this.updateStatus == DeviceInfo.UpdateStatusKind.UpToDate || this.updateStatus == DeviceInfo.UpdateStatusKind.UpdateAvailable || this.updateStatus == DeviceInfo.UpdateStatusKind.Unknown || this.updateStatus == DeviceInfo.UpdateStatusKind.UpdateFailed;
		}
	}

	public bool IsAvailableForMultiMonitor
	{
		get
		{
			// RefreshDisplays adds one leading entry plus one per display, so Count > 2 means at
			// least two displays. Two displays give a count of 3 and true.
			return this.ClientVersion >= VersionCodes.VersionCode17 && this.Displays.Count > 2;
		}
	}

	public bool IsAvailableForDataLogging
	{
		get
		{
			// Needs a router with bit 256 set that is online and has VPN, file read and file write
			// rights. Missing any one of them gives false.
			return this.IsRouter && (this.ProtocolFlags & 256U) == 256U && this.IsOnline && this.IsRemoteAccessVPN && this.IsRemoteAccessFileRead && this.IsRemoteAccessFileWrite;
		}
	}

	public bool IsAvailableForWebpages
	{
		get
		{
			// Same router, bit 256, online and VPN conditions as data logging, but it needs
			// desktop read or write in place of file rights.
			return this.IsRouter && (this.ProtocolFlags & 256U) == 256U && this.IsOnline && this.IsRemoteAccessVPN && (this.IsRemoteAccessDesktopRead || this.IsRemoteAccessDesktopWrite);
		}
	}

	public bool IsAvailableForRemoteSerial
	{
		get
		{
			return this.IsRemoteAccessSerial && !this.IsMobileRuntime;
		}
	}

	public bool IsAvailableForRemoteUSB
	{
		get
		{
			// USB uses the same serial permission bit as remote serial, so the two always agree.
			return this.IsRemoteAccessSerial && !this.IsMobileRuntime;
		}
	}

	public bool IsAvailableForProcesses
	{
		get
		{
			return this.IsRemoteAccessSystem && !this.IsMobileRuntime;
		}
	}

	public bool IsAvailableForFileExplorer
	{
		get
		{
			return (this.IsRemoteAccessFileRead || this.IsRemoteAccessFileWrite) && !this.IsMobileRuntime;
		}
	}

	public bool IsAvailableForChat
	{
		get
		{
			return this.IsRemoteAccessChat;
		}
	}

	public bool IsAvailableForRemoteDesktop
	{
		get
		{
			return this.IsRemoteAccessDesktopRead || this.IsRemoteAccessDesktopWrite;
		}
	}

	public bool IsRouter
	{
		get
		{
			// Exactly four families count as routers. IsRouter drives licence creation,
			// software-licence checks and several availability rules.
			return this.SystemFamily == SystemFamily.Router || this.SystemFamily == SystemFamily.BrandedRouter || this.SystemFamily == SystemFamily.CompactRouter || this.SystemFamily == SystemFamily.IndustrialRouter;
		}
	}

	public bool IsLinux
	{
		get
		{
			return this.OSPlatformID == 4;
		}
	}

	public bool IsFirmwareZero
	{
		get
		{
			// A null version counts as zero, so export of device logs stays unavailable until a
			// firmware version is known.
			return this.FirmwareVersion == null || this.FirmwareVersion.ToNumber() == 0L;
		}
	}

	public bool IsRouterWithRemoteDesktopOrVPN
	{
		get
		{
			return this.IsRouter && (this.SupportsRemoteDesktop || this.SupportsVPN);
		}
	}

	public bool IsAvailableForExportDeviceLogs
	{
		get
		{
			// Needs protocol version 1027 or later in addition to a non-zero firmware version.
			return this.protocolVersion >= 1027U && !this.IsFirmwareZero;
		}
	}

	public string ImagePath
	{
		get
		{
			if (!this.IsOnline)
			{
				return ResourceStrings.Get(739770974);
			}
			return ResourceStrings.Get(739770977);
		}
	}

	public string Status
	{
		get
		{
			// Connection state is checked before device state, so a lost connection shows its own
			// text even for a device marked online.
			if (!this.connection.IsConnected)
			{
				return ResourceStrings.Get(739809967);
			}
			if (!this.IsOnline)
			{
				return ResourceStrings.Get(739770932);
			}
			return ResourceStrings.Get(739770891);
		}
	}

	public bool IsAssistanceRequested
	{
		get
		{
			// True only while the open date is set. The update methods clear it to null when the
			// record carries the no-date sentinel.
			return this.RequestAssistanceDateOpen.HasValue;
		}
	}

	public DateTimeOffset? RequestAssistanceDateOpen
	{
		get
		{
			return this.requestAssistanceDateOpen;
		}
		set
		{
			if (this.requestAssistanceDateOpen != value)
			{
				this.requestAssistanceDateOpen = value;
				this.OnPropertyChanged(ResourceStrings.Get(739770918));
				this.OnPropertyChanged(ResourceStrings.Get(739771846));
			}
		}
	}

	public string RequestAssistanceName
	{
		get
		{
			return this.requestAssistanceName;
		}
		set
		{
			if (this.requestAssistanceName != value)
			{
				this.requestAssistanceName = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771874));
			}
		}
	}

	public string RequestAssistanceContactInformation
	{
		get
		{
			return this.requestAssistanceContactInformation;
		}
		set
		{
			if (this.requestAssistanceContactInformation != value)
			{
				this.requestAssistanceContactInformation = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771806));
			}
		}
	}

	public string RequestAssistanceDescription
	{
		get
		{
			return this.requestAssistanceDescription;
		}
		set
		{
			if (this.requestAssistanceDescription != value)
			{
				this.requestAssistanceDescription = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771812));
			}
		}
	}

	public SolidColorBrush StatusColor
	{
		get
		{
			if (this.connection.IsConnected && this.IsOnline)
			{
				// A new brush is built on every read. The green-ish colour needs both the
				// connection and the device to be online.
				return new SolidColorBrush(Color.FromRgb(0, 153, 0));
			}
			return new SolidColorBrush(Color.FromRgb(85, 85, 85));
		}
	}

	public string PrivateIP
	{
		get
		{
			return this.privateIp;
		}
		set
		{
			if (this.privateIp != value)
			{
				this.privateIp = value;
				// All three private address setters raise the same two shared names, so the
				// derived reachability views refresh whichever list changes.
				this.OnPropertyChanged(ResourceStrings.Get(739835767));
				this.OnPropertyChanged(ResourceStrings.Get(739771723));
				this.OnPropertyChanged(ResourceStrings.Get(739835674));
				this.OnPropertyChanged(ResourceStrings.Get(739771746));
			}
		}
	}

	public string PrivateIPDisplay
	{
		get
		{
			// The value is passed through EmailValidator.TrimSegments and each ';' becomes a line
			// break, so every address shows on its own line.
			return EmailValidator.TrimSegments(this.PrivateIP).Replace(';', '\n');
		}
	}

	public string PrivateBridgeIP
	{
		get
		{
			return this.privateBridgeIp;
		}
		set
		{
			if (this.privateBridgeIp != value)
			{
				this.privateBridgeIp = value;
				this.OnPropertyChanged(ResourceStrings.Get(739831649));
				this.OnPropertyChanged(ResourceStrings.Get(739775418));
				this.OnPropertyChanged(ResourceStrings.Get(739835729));
				this.OnPropertyChanged(ResourceStrings.Get(739835674));
				this.OnPropertyChanged(ResourceStrings.Get(739771746));
			}
		}
	}

	public string PrivateBridgeIPDisplay
	{
		get
		{
			return EmailValidator.TrimSegments(this.PrivateBridgeIP).Replace(';', '\n');
		}
	}

	public string PrivateWANIP
	{
		get
		{
			return this.privateWanIp;
		}
		set
		{
			if (this.privateWanIp != value)
			{
				this.privateWanIp = value;
				this.OnPropertyChanged(ResourceStrings.Get(739835751));
				this.OnPropertyChanged(ResourceStrings.Get(739771678));
				this.OnPropertyChanged(ResourceStrings.Get(739835674));
				this.OnPropertyChanged(ResourceStrings.Get(739771746));
			}
		}
	}

	public string PrivateWANIPDisplay
	{
		get
		{
			return EmailValidator.TrimSegments(this.PrivateWANIP).Replace(';', '\n');
		}
	}

	public string NonReachableIP
	{
		get
		{
			// A null address list counts as empty, so this getter can be read before the
			// addresses are set.
			IEnumerable<RemoteDevice.NetworkAddress> reachable = RemoteDevice.NetworkAddress.ParseList(this.PrivateBridgeIP);
			// The private list is used both as a candidate source and as the mask lookup when WAN
			// entries carry no mask.
			IEnumerable<RemoteDevice.NetworkAddress> privateAddresses = RemoteDevice.NetworkAddress.ParseList(this.PrivateIP);
			// WAN entries come first and borrow the private entry's mask when they have none of
			// their own. Private addresses not already in the WAN list follow after them.
			IEnumerable<RemoteDevice.NetworkAddress> candidates = RemoteDevice.NetworkAddress.MergeAddresses(RemoteDevice.NetworkAddress.ParseList(this.PrivateWANIP), privateAddresses);
			return RemoteDevice.FormatUnreachable(reachable, candidates);
		}
	}

	public string ReachableIP
	{
		get
		{
			// Returns the raw bridge string without parsing, unlike NonReachableIP.
			return this.PrivateBridgeIP;
		}
	}

	public string NonReachableIPDisplay
	{
		get
		{
			// Swaps the same separator resource that FormatUnreachable puts between entries for a
			// display separator resource.
			return EmailValidator.TrimSegments(this.NonReachableIP).Replace(ResourceStrings.Get(739810722), ResourceStrings.Get(739815225));
		}
	}

	public string PublicIP
	{
		get
		{
			return this.publicIp;
		}
		set
		{
			if (value != this.publicIp)
			{
				this.publicIp = value;
				this.OnPropertyChanged(ResourceStrings.Get(739831670));
			}
		}
	}

	public RequestContext DomainRegistrationTime
	{
		get
		{
			return this.domainRegistrationTime;
		}
		set
		{
			if (this.domainRegistrationTime != value)
			{
				this.domainRegistrationTime = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771700));
				this.OnPropertyChanged(ResourceStrings.Get(739771601));
			}
		}
	}

	public string DomainRegistrationTimeDisplay
	{
		get
		{
			// A null time object, NoDate and InvalidDate all show as an empty string and not as a
			// sentinel date.
			if (this.DomainRegistrationTime == null || this.DomainRegistrationTime.Time == DateDefaults.NoDate || this.DomainRegistrationTime.Time == DateDefaults.InvalidDate)
			{
				return string.Empty;
			}
			return this.DomainRegistrationTime.ToString();
		}
	}

	public RequestContext LastLoginTime
	{
		get
		{
			return this.lastLoginTime;
		}
		set
		{
			if (this.lastLoginTime != value)
			{
				this.lastLoginTime = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771637));
				this.OnPropertyChanged(ResourceStrings.Get(739771625));
			}
		}
	}

	public string LastLoginTimeDisplay
	{
		get
		{
			if (this.LastLoginTime == null || this.LastLoginTime.Time == DateDefaults.NoDate || this.LastLoginTime.Time == DateDefaults.InvalidDate)
			{
				return string.Empty;
			}
			return this.LastLoginTime.ToString();
		}
	}

	public RequestContext LastLogOffTime
	{
		get
		{
			return this.lastLogOffTime;
		}
		set
		{
			if (this.lastLogOffTime != value)
			{
				this.lastLogOffTime = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771524));
				this.OnPropertyChanged(ResourceStrings.Get(739771058));
			}
		}
	}

	public string LastLogOffTimeDisplay
	{
		get
		{
			// While the device is online the log-off time is hidden whatever it holds, which is
			// why the IsOnline setter refreshes this display.
			if (this.isOnline)
			{
				return string.Empty;
			}
			if (this.LastLogOffTime == null || this.LastLogOffTime.Time == DateDefaults.NoDate || this.LastLogOffTime.Time == DateDefaults.InvalidDate)
			{
				return string.Empty;
			}
			return this.LastLogOffTime.ToString();
		}
	}

	public bool IsOwn
	{
		get
		{
			return this.isOwn;
		}
		set
		{
			this.isOwn = value;
		}
	}

	public int TAP
	{
		get
		{
			return this.tap;
		}
		set
		{
			if (this.tap != value)
			{
				this.tap = value;
				this.OnPropertyChanged(ResourceStrings.Get(739831579));
			}
		}
	}

	public LabeledPoint DevLocation
	{
		get
		{
			return this.devLocation;
		}
		set
		{
			// When no location is stored yet, any assignment raises the notifications; otherwise
			// only a value that is not Equal to the stored one does.
			if (this.devLocation == null || !this.devLocation.Equals(value))
			{
				this.devLocation = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771577));
				this.OnPropertyChanged(ResourceStrings.Get(739771567));
			}
		}
	}

	public bool HasGeoLocation
	{
		get
		{
			// Both coordinates must be non-zero, so a point exactly on either zero line counts as
			// having no location.
			return this.DevLocation != null && this.DevLocation.GetX() != 0.0 && this.DevLocation.GetY() != 0.0;
		}
	}

	public bool RuntimeRequireUserAuthorization
	{
		get
		{
			return this.runtimeRequireUserAuthorization;
		}
		set
		{
			if (this.runtimeRequireUserAuthorization != value)
			{
				this.runtimeRequireUserAuthorization = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771456));
			}
		}
	}

	public bool CanRequestAssistance
	{
		get
		{
			return this.canRequestAssistance;
		}
		set
		{
			if (this.canRequestAssistance != value)
			{
				this.canRequestAssistance = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771498));
				// Turning the flag off also clears the current expiration date, which in turn
				// clears RequestAssistanceExpirationDate.
				if (!this.canRequestAssistance)
				{
					this.CurrentRequestAssistanceExpirationDate = null;
				}
			}
		}
	}

	public DateTime? CurrentRequestAssistanceExpirationDate
	{
		get
		{
			return this.currentRequestAssistanceExpirationDate;
		}
		set
		{
			if (this.currentRequestAssistanceExpirationDate != value)
			{
				this.currentRequestAssistanceExpirationDate = value;
				// Every change to the current date is copied into RequestAssistanceExpirationDate.
				// Setting the latter directly leaves the current date unchanged.
				this.RequestAssistanceExpirationDate = value;
				this.OnPropertyChanged(ResourceStrings.Get(739771393));
			}
		}
	}

	public DateTime? RequestAssistanceExpirationDate
	{
		get
		{
			return this.requestAssistanceExpirationDate;
		}
		set
		{
			if (this.requestAssistanceExpirationDate != value)
			{
				this.requestAssistanceExpirationDate = value;
				this.OnPropertyChanged(ResourceStrings.Get(739772370));
			}
		}
	}

	public string FormattedDateConnected
	{
		get
		{
			return this.DateConnected.ToString();
		}
	}

	public DeviceInfo.CpuArchitecture CPUArchitecture
	{
		get
		{
			return this.cpuArchitecture;
		}
		set
		{
			// Unlike most setters, this one and UpdateStatus raise notifications even when the
			// value is unchanged.
			this.cpuArchitecture = value;
			this.OnPropertyChanged(ResourceStrings.Get(739772404));
			this.OnPropertyChanged(ResourceStrings.Get(739772398));
		}
	}

	public string CPUArchitectureDisplay
	{
		get
		{
			// Any architecture value other than the four named ones falls back to one shared
			// resource string.
			switch (this.cpuArchitecture)
			{
			case DeviceInfo.CpuArchitecture.X86:
				return ResourceStrings.Get(739772299);
			case DeviceInfo.CpuArchitecture.Arm64:
				return ResourceStrings.Get(739772337);
			case DeviceInfo.CpuArchitecture.X64:
				return ResourceStrings.Get(739772349);
			case DeviceInfo.CpuArchitecture.Arm:
				return ResourceStrings.Get(739772331);
			default:
				return ResourceStrings.Get(739809967);
			}
		}
	}

	public DeviceInfo.UpdateStatusKind UpdateStatus
	{
		get
		{
			return this.updateStatus;
		}
		set
		{
			this.updateStatus = value;
			this.OnPropertyChanged(ResourceStrings.Get(739772244));
			this.OnPropertyChanged(ResourceStrings.Get(739772235));
			this.OnPropertyChanged(ResourceStrings.Get(739772257));
			this.OnPropertyChanged(ResourceStrings.Get(739777375));
		}
	}

	public string UpdateStatusDisplay
	{
		get
		{
			switch (this.updateStatus)
			{
			case DeviceInfo.UpdateStatusKind.Unknown:
				return ResourceStrings.Get(739772191);
			case DeviceInfo.UpdateStatusKind.UpToDate:
				return ResourceStrings.Get(739772172);
			case DeviceInfo.UpdateStatusKind.UpdateAvailable:
				return ResourceStrings.Get(739772220);
			case DeviceInfo.UpdateStatusKind.Updating:
				return ResourceStrings.Get(739772204);
			case DeviceInfo.UpdateStatusKind.UpdateFailed:
				return ResourceStrings.Get(739772126);
			default:
				return ResourceStrings.Get(739809967);
			}
		}
	}

	public string UpdateActionDisplay
	{
		get
		{
			switch (this.updateStatus)
			{
			// Update-available and update-failed share one action label, and every other status,
			// including Updating, gets the other label.
			case DeviceInfo.UpdateStatusKind.UpdateAvailable:
			case DeviceInfo.UpdateStatusKind.UpdateFailed:
				return ResourceStrings.Get(739819711);
			default:
				return ResourceStrings.Get(739772107);
			}
		}
	}

	public ObservableCollection<RemoteDevice.DesktopSession> DesktopSessions
	{
		get
		{
			return this.desktopSessions;
		}
	}

	public ObservableCollection<string> Displays
	{
		get
		{
			return this.displays;
		}
		// Replaces the whole collection. RefreshDisplays instead changes the current instance in
		// place.
		set
		{
			this.displays = value;
			this.OnPropertyChanged(ResourceStrings.Get(739772148));
			this.OnPropertyChanged(ResourceStrings.Get(739772135));
		}
	}

	public int SelectedDisplay
	{
		get
		{
			return this.selectedDisplay;
		}
		set
		{
			this.selectedDisplay = value;
			this.OnPropertyChanged(ResourceStrings.Get(739772036));
		}
	}

	/// <summary>
	/// Takes zero-based indices. Slot 0 of the list is a fixed leading entry, so both indices are
	/// shifted up by one to address the per-display entries.
	/// </summary>
	public void RefreshDisplays(int selectedIndex, int displayCount, int primaryIndex)
	{
		this.displays.Clear();
		this.displays.Add(ResourceStrings.Get(739772094));
		primaryIndex++;
		selectedIndex++;
		// With one display or none, only the leading entry is added. Per-display entries appear
		// only for two or more displays.
		if (displayCount > 1)
		{
			// Example: selectedIndex 0, displayCount 3, primaryIndex 1 give the leading entry,
			// display 1, display 2 in the primary format and display 3, with SelectedDisplay set
			// to 1.
			for (int i = 1; i <= displayCount; i++)
			{
				if (i == primaryIndex)
				{
					this.displays.Add(string.Format(ResourceStrings.Get(739771986), i));
				}
				else
				{
					this.displays.Add(string.Format(ResourceStrings.Get(739771982), i));
				}
			}
		}
		if (this.SelectedDisplay != selectedIndex)
		{
			this.SelectedDisplay = selectedIndex;
		}
		// Raised unconditionally because the list was changed in place and its instance did not
		// change.
		this.OnPropertyChanged(ResourceStrings.Get(739772135));
	}

	/// <summary>
	/// Builds a fresh collection and assigns it through the setter, so the licence-derived displays
	/// are notified once and not once per item.
	/// </summary>
	private void LoadLicenses(List<LicenseRecord> records, int platformId, uint protocolFlags)
	{
		ObservableCollection<LicenseInfo> collection = new ObservableCollection<LicenseInfo>();
		foreach (LicenseRecord record in records)
		{
			// Each licence takes its platform, flags and router state from the device at load
			// time. A later family change does not rebuild them.
			collection.Add(new LicenseInfo(record, platformId, protocolFlags, this.IsRouter));
		}
		this.Licenses = collection;
	}

	public void RemoveLicense(string serialNumber)
	{
		// Matches on serial number and removes only the first match. A serial that is not found
		// leaves the collection unchanged and raises nothing.
		LicenseInfo license = this.Licenses.FirstOrDefault((LicenseInfo item) => item.SerialNumber == serialNumber);
		if (license == null)
		{
			return;
		}
		ObservableCollection<LicenseInfo> collection = this.Licenses;
		collection.Remove(license);
		// Assigning back the same instance is done only to make the Licenses setter raise its
		// derived notifications.
		this.Licenses = collection;
	}

	public void AddOrReplaceLicense(LicenseEdition type, string serialNumber, int quantity)
	{
		// Only the first licence with this serial is removed, so this replaces an existing entry
		// or adds a new one that ends up at the end of the collection.
		LicenseInfo existing = this.Licenses.FirstOrDefault((LicenseInfo item) => item.SerialNumber == serialNumber);
		if (existing != null)
		{
			this.Licenses.Remove(existing);
		}
		// The new licence uses the device's current platform, flags and router state, as
		// LoadLicenses does.
		LicenseInfo license = new LicenseInfo(type, serialNumber, quantity, this.OSPlatformID, this.ProtocolFlags, this.IsRouter);
		ObservableCollection<LicenseInfo> collection = this.Licenses;
		collection.Add(license);
		this.Licenses = collection;
	}

	public int PeerToPeerKeepAliveTime
	{
		get
		{
			// A connected device reports the connection's live value; the value stored by the
			// transfer constructor is used only when there is no connection.
			DeviceConnection deviceConnection = this.connection;
			if (deviceConnection == null)
			{
				return this.peerToPeerKeepAliveTime;
			}
			return deviceConnection.PeerToPeerKeepAliveTime;
		}
	}

	public int PeerResponseTimeout
	{
		get
		{
			DeviceConnection deviceConnection = this.connection;
			if (deviceConnection == null)
			{
				return this.peerResponseTimeout;
			}
			return deviceConnection.PeerResponseTimeout;
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Public so that outside code can raise refreshes too. With no subscribers the call does
	/// nothing.
	/// </summary>
	public void OnPropertyChanged(string propertyName)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Keeps each candidate that is on no network in the reachable list and joins the kept
	/// candidates with a separator resource. An empty candidate list gives an empty string.
	/// </summary>
	private static string FormatUnreachable(IEnumerable<RemoteDevice.NetworkAddress> reachable, IEnumerable<RemoteDevice.NetworkAddress> candidates)
	{
		string text = string.Empty;
		foreach (RemoteDevice.NetworkAddress candidate in candidates)
		{
			if (reachable.Where((RemoteDevice.NetworkAddress address) => address.IsSameNetwork(candidate)).Any<RemoteDevice.NetworkAddress>())
			{
				continue;
			}
			text = text + ((!string.IsNullOrEmpty(text)) ? ResourceStrings.Get(739810722) : string.Empty) + candidate.ToString();
		}
		return text;
	}

	private int id;

	private byte[] guid;

	private string name;

	private string anonymousId;

	private string anonymousPassword;

	private string path;

	/// <summary>
	/// Allow is the starting value until a directory or full record reports the device's firewall
	/// action.
	/// </summary>
	private AccessDecision defaultFirewallAction = AccessDecision.Allow;

	private readonly Dictionary<AccessDecision, string> defaultFirewallActionOptions;

	private bool dontInheritFirewallPolicies;

	private AccessPermissions positivePermissionMask;

	private string notes;

	private int osPlatformId;

	private int osMajor;

	private int osMinor;

	private int osServicePack;

	private int osSuiteMask;

	private int osBuild;

	private SystemFamily systemFamily;

	private int oemId;

	private uint clientVersion;

	private ZENSATIAVersion firmwareVersion;

	private uint protocolVersion;

	private uint protocolFlags;

	private byte[] macAddress;

	private string macAddressDisplay = string.Empty;

	private DateTime dateConnected;

	private int clientBrandId;

	private int tagSoftwareLicense;

	/// <summary>
	/// Initialized here so that a device built from a connection still has an empty, non-null
	/// licence collection.
	/// </summary>
	private ObservableCollection<LicenseInfo> licenses = new ObservableCollection<LicenseInfo>();

	private bool isOnline;

	private static SolidColorBrush onlineBrush = new SolidColorBrush(Color.FromRgb(0, 153, 0));

	private static SolidColorBrush offlineBrush = new SolidColorBrush(Color.FromRgb(85, 85, 85));

	private DateTimeOffset? requestAssistanceDateOpen;

	private string requestAssistanceName;

	private string requestAssistanceContactInformation;

	private string requestAssistanceDescription;

	private string privateIp;

	private string privateBridgeIp;

	private string privateWanIp;

	private string publicIp;

	private RequestContext domainRegistrationTime;

	private RequestContext lastLoginTime;

	private RequestContext lastLogOffTime;

	private bool isOwn;

	private int tap;

	private LabeledPoint devLocation;

	private bool runtimeRequireUserAuthorization;

	private bool canRequestAssistance;

	private DateTime? currentRequestAssistanceExpirationDate;

	private DateTime? requestAssistanceExpirationDate;

	private DeviceInfo.CpuArchitecture cpuArchitecture;

	private DeviceInfo.UpdateStatusKind updateStatus;

	private ObservableCollection<RemoteDevice.DesktopSession> desktopSessions;

	private ObservableCollection<string> displays;

	private int selectedDisplay;

	/// <summary>
	/// Null for devices built from a transfer record. Set only by the connection constructor.
	/// </summary>
	private DeviceConnection connection;

	/// <summary>
	/// Read only when there is no connection; only the transfer constructor sets these two values.
	/// </summary>
	private readonly int peerToPeerKeepAliveTime;

	private readonly int peerResponseTimeout;

	/// <summary>
	/// A value type, so default(NetworkAddress) has a null address and counts as empty.
	/// MergeAddresses relies on this when FirstOrDefault finds no match.
	/// </summary>
	private struct NetworkAddress
	{
		public NetworkAddress(string text) : this()
		{
			this.SetAddress(null);
			this.SetMask(null);
			string[] parts = text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 2 && RemoteDevice.NetworkAddress.IsValidIpv4(parts[0]) && RemoteDevice.NetworkAddress.IsValidIpv4(parts[1]))
			{
				this.SetAddress(parts[0]);
				this.SetMask(parts[1]);
				return;
			}
			if (parts.Length == 1 && RemoteDevice.NetworkAddress.IsValidIpv4(parts[0]))
			{
				this.SetAddress(parts[0]);
			}
		}

		public string Address()
		{
			return this.address;
		}

		private void SetAddress(string value)
		{
			this.address = value;
		}

		public string Mask()
		{
			return this.mask;
		}

		private void SetMask(string value)
		{
			this.mask = value;
		}

		public bool IsAddressEmpty()
		{
			return string.IsNullOrEmpty(this.Address());
		}

		public bool HasMask()
		{
			return !string.IsNullOrEmpty(this.Mask());
		}

		/// <summary>
		/// Identical address text matches even without masks. Otherwise both sides need a mask, and
		/// each address is masked by its own mask before comparing.
		/// </summary>
		public bool IsSameNetwork(RemoteDevice.NetworkAddress other)
		{
			if (this.IsAddressEmpty() || other.IsAddressEmpty())
			{
				return false;
			}
			if (this.Address() == other.Address())
			{
				return true;
			}
			if (!this.HasMask() || !other.HasMask())
			{
				return false;
			}
			return RemoteDevice.NetworkAddress.MasksMatch(this.Address(), this.Mask(), other.Address(), other.Mask());
		}

		public static bool IsValidIpv4(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			// The text is trimmed first, and it must then split into exactly four dot-separated
			// parts. For example, "1.2.3" and "1.2.3.4.5" both fail.
			string[] octets = text.Trim().Split(new char[] { '.' });
			if (octets.Length != 4)
			{
				return false;
			}
			foreach (string octet in octets)
			{
				uint value;
				if (!RemoteDevice.NetworkAddress.TryParseOctet(octet, out value))
				{
					return false;
				}
				// Each part must parse as an unsigned number no larger than 255, so "256" fails
				// while "0" and "255" pass.
				if (value > 255U)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Splits on ';' and keeps only entries that parsed to a non-empty address. ToList
		/// materialises the result so that callers enumerating it several times do not re-parse. A
		/// null text gives an empty list.
		/// </summary>
		public static IEnumerable<RemoteDevice.NetworkAddress> ParseList(string text)
		{
			string[] items = (text ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			// Entries are parsed lazily here, and the Where and ToList on the next line run the
			// whole chain once.
			IEnumerable<RemoteDevice.NetworkAddress> addresses = items.Select((string item) => new RemoteDevice.NetworkAddress(item));
			return addresses.Where((RemoteDevice.NetworkAddress address) => !address.IsAddressEmpty()).ToList<RemoteDevice.NetworkAddress>();
		}

		/// <summary>
		/// Keeps primary entries that have a mask. A maskless primary entry is swapped for a
		/// secondary entry with the same address if one exists, and the remaining secondary entries
		/// are appended.
		/// </summary>
		public static IEnumerable<RemoteDevice.NetworkAddress> MergeAddresses(IEnumerable<RemoteDevice.NetworkAddress> primary, IEnumerable<RemoteDevice.NetworkAddress> secondary)
		{
			List<RemoteDevice.NetworkAddress> list = new List<RemoteDevice.NetworkAddress>();
			foreach (RemoteDevice.NetworkAddress address in primary)
			{
				if (address.HasMask())
				{
					list.Add(address);
				}
				else
				{
					// When nothing matches, FirstOrDefault returns the default struct with an
					// empty address, which the next test detects.
					RemoteDevice.NetworkAddress match = secondary.FirstOrDefault((RemoteDevice.NetworkAddress other) => other.Address() == address.Address());
					if (!match.IsAddressEmpty())
					{
						list.Add(match);
					}
					else
					{
						list.Add(address);
					}
				}
			}
			return list.Concat(secondary.Where((RemoteDevice.NetworkAddress other) => !primary.Select((RemoteDevice.NetworkAddress item) => item.Address()).Contains(other.Address())));
		}

		public override string ToString()
		{
			// Entries with a mask print as address, separator resource, mask. Entries without one
			// print as the bare address.
			if (!string.IsNullOrEmpty(this.Mask()))
			{
				return this.Address() + ResourceStrings.Get(739803828) + this.Mask();
			}
			return this.Address();
		}

		private static bool TryParseOctet(string text, out uint value)
		{
			return uint.TryParse(text, out value);
		}

		/// <summary>
		/// Any exception thrown while converting, such as a part uint.Parse cannot read, makes the
		/// networks count as different instead of propagating.
		/// </summary>
		private static bool MasksMatch(string firstAddress, string firstMask, string secondAddress, string secondMask)
		{
			bool flag;
			try
			{
				uint num = RemoteDevice.NetworkAddress.ToUInt32(firstAddress);
				uint num2 = RemoteDevice.NetworkAddress.ToUInt32(firstMask);
				uint num3 = RemoteDevice.NetworkAddress.ToUInt32(secondAddress);
				uint num4 = RemoteDevice.NetworkAddress.ToUInt32(secondMask);
				flag = (num & num2) == (num3 & num4);
			}
			catch
			{
				flag = false;
			}
			return flag;
		}

		private static uint ToUInt32(string text)
		{
			uint num = 0U;
			string[] octets = text.Split(new char[] { '.' });
			// Text without exactly four parts converts to 0. Two such values compare equal in
			// MasksMatch.
			if (octets.Length == 4)
			{
				for (int i = 0; i < 3; i++)
				{
					num += uint.Parse(octets[i]);
					num <<= 8;
				}
				num += uint.Parse(octets[3]);
			}
			return num;
		}

		private string address;

		private string mask;
	}

	/// <summary>
	/// One desktop session on the remote device. Each setter raises its own name plus one name
	/// shared by all three, so a view combining them refreshes on any change.
	/// </summary>
	internal sealed class DesktopSession : INotifyPropertyChanged
	{
		public DesktopSession()
		{
			this.sessionId = 0;
			this.sessionName = string.Empty;
			this.username = string.Empty;
		}

		/// <summary>
		/// Sets the fields directly without this(), so all three values come from the caller,
		/// including any null strings.
		/// </summary>
		public DesktopSession(int sessionId, string sessionName, string username)
		{
			this.sessionId = sessionId;
			this.username = username;
			this.sessionName = sessionName;
		}

		/// <summary>
		/// Starts from the defaults of 0 and empty strings, then copies the record. The record's
		/// Path goes into Username.
		/// </summary>
		public DesktopSession(SessionRecord node) : this()
		{
			this.CopyFrom(node);
		}

		public int SessionID
		{
			get
			{
				return this.sessionId;
			}
			set
			{
				if (this.sessionId != value)
				{
					this.sessionId = value;
					this.OnPropertyChanged(ResourceStrings.Get(739776017));
					this.OnPropertyChanged(ResourceStrings.Get(739826437));
				}
			}
		}

		public string Username
		{
			get
			{
				return this.username;
			}
			set
			{
				if (this.username != value)
				{
					this.username = value;
					this.OnPropertyChanged(ResourceStrings.Get(739823740));
					this.OnPropertyChanged(ResourceStrings.Get(739826437));
				}
			}
		}

		public string SessionName
		{
			get
			{
				return this.sessionName;
			}
			set
			{
				if (this.sessionName != value)
				{
					this.sessionName = value;
					this.OnPropertyChanged(ResourceStrings.Get(739776001));
					this.OnPropertyChanged(ResourceStrings.Get(739826437));
				}
			}
		}

		public string Description
		{
			get
			{
				// Formats username, session name and ID through one resource pattern, in that
				// argument order.
				return string.Format(ResourceStrings.Get(739776055), this.Username, this.SessionName, this.SessionID);
			}
		}

		public void CopyFrom(SessionRecord node)
		{
			this.SessionID = node.Id;
			this.SessionName = node.Name;
			this.Username = node.Path;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private int sessionId;

		private string username;

		private string sessionName;
	}
}
