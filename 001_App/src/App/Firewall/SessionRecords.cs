using System;
using System.Collections.Generic;
using ControlCenter;

// Records the server hub (App.Firewall.ServerManager) and its protocol client send to the server or read
// from its replies; each field's FieldId is its place in the binary form.

/// <summary>
/// A change to a user record (MessageKind.UpdateUser). Each Has* flag tells whether the value after it
/// is sent; the hub sets only the flags of the values it changes.
/// </summary>
[BinaryContract]
internal struct LoginRequest
{
    [FieldId(0)]
    public int AccountId;
    [FieldId(1)]
    public bool HasName;
    [FieldId(2)]
    public string Name;
    [FieldId(3)]
    public bool HasPassword;
    [FieldId(4)]
    public string Login;
    [FieldId(5)]
    public string Password;
    [FieldId(6)]
    public bool MustChangePassword;
    [FieldId(7)]
    public DateTime ExpirationDate;
    [FieldId(8)]
    public bool HasDescription;
    [FieldId(9)]
    public string Description;
    [FieldId(10)]
    public bool HasEmail;
    [FieldId(11)]
    public string Email;
    [FieldId(12)]
    public bool HasPhone;
    [FieldId(13)]
    public string Phone;
    [FieldId(14)]
    public bool HasCode;
    [FieldId(15)]
    public string Code;
}

/// <summary>
/// The four values a LoginOperation checks, under the names the hub writes them with: the server
/// address, the domain, the user name and the password (the order ProtocolClient.Connect takes them in
/// after the address).
/// </summary>
[BinaryContract]
internal struct LoginRequest2
{
    [FieldId(0)]
    public string btl;
    [FieldId(1)]
    public string btm;
    [FieldId(2)]
    public string btn;
    [FieldId(3)]
    public string bto;
}

/// <summary>
/// The sign-in request the protocol client sends once connected (MessageKind.SignIn): the domain, user
/// name and password the hub connects with; the reply (SignInResponse) names the same domain and user.
/// </summary>
[BinaryContract]
internal struct SignInRequest
{
    [FieldId(0)]
    public string Domain;
    [FieldId(1)]
    public string UserName;
    [FieldId(2)]
    public string Password;
}

/// <summary>The reply to a sign-in (MessageKind.SignIn); then what the protocol client keeps of it for
/// the devices (RemoteDevice, which takes it as its DeviceConnection): the public address the server sees
/// this client at, and the keep-alive time and response timeout of a peer-to-peer link.</summary>
[BinaryContract]
internal struct SignInResponse
{
    [FieldId(0)]
    public ResultCode Result;
    [FieldId(1)]
    public string Domain;
    [FieldId(2)]
    public string UserName;
    [FieldId(3)]
    public int AccountId;
    [FieldId(4)]
    public string PublicIP;
    [FieldId(5)]
    public int PeerToPeerKeepAliveTime;
    [FieldId(6)]
    public int PeerResponseTimeout;
}

/// <summary>What a sign-in attempt reported, as flags (ServerManager.ShowSignInResult).</summary>
[BinaryContract]
internal struct SignInResult
{
    [FieldId(0)]
    public SignInError Errors;
}

/// <summary>A request for the session state (MessageKind.SessionState).</summary>
[BinaryContract]
internal struct SessionStateRequest
{
    [FieldId(0)]
    public int State;
    [FieldId(1)]
    public ResolutionCode Resolution;
}

/// <summary>The server's report of the session state (MessageKind.SessionState).</summary>
[BinaryContract]
internal struct SessionStateMessage
{
    [FieldId(0)]
    public SessionStatus State;
}

/// <summary>
/// The reply to a request for a device session (MessageKind.Connect): a session id above zero, or the
/// error; the device is the one whose window the hub's ConnectHandler then shows.
/// </summary>
[BinaryContract]
internal struct ConnectResponse
{
    [FieldId(0)]
    public int SessionId;
    [FieldId(1)]
    public ConnectError Error;
    [FieldId(2)]
    public int DeviceId;
}

/// <summary>A single text, such as the account name the hub sends with MessageKind.AddAccount.</summary>
[BinaryContract]
internal struct TextPacket
{
    [FieldId(0)]
    public string Text;
}

/// <summary>An announcement of the server (MessageKind.Announcement): its text and severity (1 is a warning).</summary>
[BinaryContract]
internal struct ServerNotice
{
    [FieldId(0)]
    public string Text;
    [FieldId(1)]
    public int Severity;
}

/// <summary>A GUI event of the server (MessageKind.GUIEventMessage): the devices whose location it reports.</summary>
[BinaryContract]
internal struct ProtocolMessage
{
    [FieldId(0)]
    public List<DeviceRecord> Devices;
}

/// <summary>A notification of the server that the hub takes in (ServerManager.OnNotificationReceived); it reads no field of it.</summary>
[BinaryContract]
internal struct ServerNotification
{
}

/// <summary>
/// The events the server logged for one connection (the connection details page's ConnectionLogsRequest),
/// which the hub lists on that page (ServerManager.ScheduleStatusUpdate).
/// </summary>
[BinaryContract]
internal struct StatusUpdate
{
    [FieldId(0)]
    public List<ConnectionEventRecord> Events;

    /// <summary>The events as the page lists them; none when the reply holds no list.</summary>
    public List<ConnectionEvent> GetEvents()
    {
        List<ConnectionEvent> events = new List<ConnectionEvent>();
        if (Events == null)
            return events;
        foreach (ConnectionEventRecord entry in Events)
        {
            events.Add(new ConnectionEvent
            {
                ConnectionID = entry.ConnectionID,
                DomainID = entry.DomainID,
                Operation = entry.Operation,
                Timestamp = new DateTimeOffset(entry.Timestamp.TimeStamp, entry.Timestamp.TimeZoneBias),
                Description = entry.Description
            });
        }
        return events;
    }
}

/// <summary>One logged event of a connection: ConnectionEvent's values, its time with the offset it was logged in.</summary>
[BinaryContract]
internal struct ConnectionEventRecord
{
    [FieldId(0)]
    public int ConnectionID;
    [FieldId(1)]
    public int DomainID;
    [FieldId(2)]
    public ConnectionOperation Operation;
    [FieldId(3)]
    public TimeWithOffset Timestamp;
    [FieldId(4)]
    public string Description;
}

/// <summary>An entry of a choice list: the value and the text shown for it (the VPN transport protocols).</summary>
internal sealed class ServerEntry
{
    public ServerEntry(VPNTransportProtocolEnum value, string display)
    {
        Value = value;
        Display = display;
    }

    public VPNTransportProtocolEnum Value { get; private set; }

    public string Display { get; private set; }
}

/// <summary>
/// A new domain (MessageKind.CreateDomain): its name, its first administrator and the company details
/// of the domain properties.
/// </summary>
[BinaryContract]
internal struct DomainCreationRequest
{
    [FieldId(0)]
    public string Domain;
    [FieldId(1)]
    public string AdminUserName;
    [FieldId(2)]
    public string AdminPassword;
    [FieldId(3)]
    public string AdminEmail;
    [FieldId(4)]
    public string AdminFirstName;
    [FieldId(5)]
    public string AdminLastName;
    [FieldId(6)]
    public string AdminPhone;
    [FieldId(7)]
    public string CompanyName;
    [FieldId(8)]
    public string Address;
    [FieldId(9)]
    public string City;
    [FieldId(10)]
    public string State;
    [FieldId(11)]
    public string Zip;
    [FieldId(12)]
    public string Country;
}

/// <summary>A finished device session for the connection log (MessageKind.SaveComment).</summary>
[BinaryContract]
internal struct ConnectionLogEntry
{
    [FieldId(0)]
    public int ConnectionId;
    [FieldId(1)]
    public string Comment;
    [FieldId(2)]
    public int Result;
    [FieldId(3)]
    public string SupervisorPublicIp;
    [FieldId(4)]
    public DateTime ConnectionTime;
    [FieldId(5)]
    public DateTime DisconnectionTime;
}

/// <summary>A request about one device (logging it out).</summary>
[BinaryContract]
internal struct DeviceRequest
{
    [FieldId(0)]
    public int DeviceId;
}

/// <summary>A text for one device, as the hub's device prompts return it.</summary>
[BinaryContract]
internal struct DeviceValueRequest
{
    [FieldId(0)]
    public int DeviceId;
    [FieldId(1)]
    public string Value;
}

/// <summary>The supervisor password for a device session, with the attempt it answers.</summary>
[BinaryContract]
internal struct SupervisorPassword
{
    [FieldId(0)]
    public byte[] SessionId;
    [FieldId(1)]
    public int AttemptId;
    [FieldId(2)]
    public string Password;
}

/// <summary>A request for a remote-desktop session with a device (MessageKind.Connect; the reply is ConnectResponse).</summary>
[BinaryContract]
internal struct RemoteDesktopRequest
{
    [FieldId(0)]
    public byte[] SessionId;
    [FieldId(1)]
    public string MachineName;
    [FieldId(2)]
    public string UserName;
    [FieldId(3)]
    public bool Interactive;
    [FieldId(4)]
    public uint Encoding;
}

/// <summary>The signed-in user's password change (MessageKind.ChangePassword).</summary>
[BinaryContract]
internal struct PasswordChange
{
    [FieldId(0)]
    public string CurrentPassword;
    [FieldId(1)]
    public string NewPassword;
}

/// <summary>A request about the signed-in user's account (its data, or a new activation e-mail).</summary>
[BinaryContract]
internal struct UserInfoRequest
{
    [FieldId(0)]
    public int AccountId;
}

/// <summary>A request for the details of one object of the directory tree.</summary>
[BinaryContract]
internal struct ObjectRequest
{
    [FieldId(0)]
    public int Id;
}

/// <summary>The filters of a connection log search (MessageKind.LoadSessions).</summary>
[BinaryContract]
internal struct ConnectionSearch
{
    [FieldId(0)]
    public int UserId;
    [FieldId(1)]
    public string UserName;
    [FieldId(2)]
    public int DeviceId;
    [FieldId(3)]
    public string DeviceName;
    [FieldId(4)]
    public DateTime From;
    [FieldId(5)]
    public DateTime To;
}

/// <summary>
/// The comment of a connection: asked for by its id alone, or sent with the device and the text the
/// user typed when the session ended.
/// </summary>
[BinaryContract]
internal struct ConnectionCommentRequest
{
    [FieldId(0)]
    public int ConnectionId;
    [FieldId(1)]
    public byte[] DeviceGuid;
    [FieldId(2)]
    public string Comment;
}

/// <summary>The devices a request applies to (MessageKind.InstallUpdate).</summary>
[BinaryContract]
internal struct DeviceIdBatch
{
    [FieldId(0)]
    public List<int> DeviceIds;
}

/// <summary>A notice that a user left a folder (ServerManager.PendingChangeContext removes the user's node).</summary>
[BinaryContract]
internal struct FolderMemberNotice
{
    [FieldId(0)]
    public int FolderId;
    [FieldId(1)]
    public int UserId;
}

/// <summary>A new rule set with the name and kind of the one copied (MessageKind.SaveRuleSet).</summary>
[BinaryContract]
internal struct RuleSetRequest
{
    [FieldId(0)]
    public string Name;
    [FieldId(1)]
    public int ItemType;
}

/// <summary>
/// A change to a device's settings (MessageKind.RenameDevice): its name (blank keeps it), and each
/// setting with the flag that says it is sent. The reply of the same kind carries the same values, which
/// the hub's RenameDeviceHandler reads.
/// </summary>
[BinaryContract]
internal struct DeviceSettingsRequest
{
    [FieldId(0)]
    public byte[] DeviceGuid;
    [FieldId(1)]
    public string DeviceName;
    [FieldId(2)]
    public bool InheritanceChanged;
    [FieldId(3)]
    public bool DontInherit;
    [FieldId(4)]
    public bool DefaultActionChanged;
    [FieldId(5)]
    public PolicyAction DefaultAction;
    [FieldId(6)]
    public bool UserAuthorizationChanged;
    [FieldId(7)]
    public bool RequireUserAuthorization;
    [FieldId(8)]
    public bool AssistanceChanged;
    [FieldId(9)]
    public bool CanRequestAssistance;
    [FieldId(10)]
    public DateTime AssistanceExpiration;
}

/// <summary>A request about a folder or a device; the other id is 0 (the reply names both the same way).</summary>
[BinaryContract]
internal struct FolderDeviceRequest
{
    [FieldId(0)]
    public int FolderId;
    [FieldId(1)]
    public int DeviceId;
}

/// <summary>A device licence to release: the device and the licence's serial number (MessageKind.DeleteFolder).</summary>
[BinaryContract]
internal struct DeviceLicenseRelease
{
    [FieldId(0)]
    public byte[] DeviceGuid;
    [FieldId(1)]
    public string SerialNumber;
}
