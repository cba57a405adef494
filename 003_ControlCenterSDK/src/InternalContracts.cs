/*
 * Declares internal wire and callback contracts: value-type structs marked BinaryContract whose
 * public fields each carry a FieldId, plus two interfaces, two delegates and one EventArgs class.
 * None of these types holds logic; they carry data between the session interface, its listener and
 * the handlers. Within each struct the FieldId values start at zero and rise in declaration order
 * with no gaps. Types such as LicenseKind, PermissionFlags and TimeWithOffset are reused across
 * several structs, so changing one of them affects every struct that embeds it.
 */
using System;
using System.Collections.Generic;
using App.ServerMessages;
using App.Views;

/// <summary>
/// Holds 13 fields with ids 0 to 12; copying this struct copies only the Payload array reference,
/// so both copies share the same bytes.
/// </summary>
[BinaryContract]
internal struct SessionHeader
{
    [FieldId(0)]
    public uint Version;
    [FieldId(1)]
    public uint Flags;
    [FieldId(2)]
    public byte[] Payload;
    [FieldId(3)]
    public string HostName;
    [FieldId(4)]
    public int Port;
    [FieldId(5)]
    public int Timeout;
    [FieldId(6)]
    public string UserName;
    [FieldId(7)]
    public string Domain;
    [FieldId(8)]
    public string Realm;
    [FieldId(9)]
    public string Token;
    [FieldId(10)]
    public string Nonce;
    [FieldId(11)]
    public string Salt;
    [FieldId(12)]
    public string Signature;
}

[BinaryContract]
internal struct EncryptedBlock
{
    [FieldId(0)]
    public byte[] Data;
    [FieldId(1)]
    public string Label;
    /// <summary>
    /// Length is stored apart from Data, and nothing here ties it to Data.Length, so the two values
    /// can differ.
    /// </summary>
    [FieldId(2)]
    public int Length;
}

[BinaryContract]
internal struct ConnectionState
{
    /// <summary>
    /// A default ConnectionState has IsActive set to false.
    /// </summary>
    [FieldId(0)]
    public bool IsActive;
}

[BinaryContract]
internal struct ActionRequest
{
    /// <summary>
    /// Pairs a SettingsField target with a command string; neither field is checked here.
    /// </summary>
    [FieldId(0)]
    public SettingsField Target;
    [FieldId(1)]
    public string Command;
}

[BinaryContract]
internal struct TransferRecord
{
    [FieldId(0)]
    public int Offset;
    [FieldId(1)]
    public int Size;
    [FieldId(2)]
    public int Count;
    [FieldId(3)]
    public string Path;
    /// <summary>
    /// Source and Destination share the PermissionFlags type, and in a default record IsComplete is
    /// false.
    /// </summary>
    [FieldId(4)]
    public PermissionFlags Source;
    [FieldId(5)]
    public PermissionFlags Destination;
    [FieldId(6)]
    public bool IsComplete;
}

[BinaryContract]
internal struct CredentialPair
{
    /// <summary>
    /// In a default CredentialPair both strings are null.
    /// </summary>
    [FieldId(0)]
    public string UserName;
    [FieldId(1)]
    public string Password;
}

[BinaryContract]
internal struct ValidationResult
{
    [FieldId(0)]
    public bool IsValid;
}

[BinaryContract]
internal struct RouteEntry
{
    [FieldId(0)]
    public int Metric;
    [FieldId(1)]
    public PermissionFlags Gateway;
    [FieldId(2)]
    public PermissionFlags Mask;
}

[BinaryContract]
internal struct PacketQueue
{
    /// <summary>
    /// In default(PacketQueue) Packets is null, so a list must be assigned before any packet is
    /// added.
    /// </summary>
    [FieldId(0)]
    public List<QueuedPacket> Packets;
    [FieldId(1)]
    public int Retries;
    /// <summary>
    /// Sequence is uint, so it cannot go negative, unlike the int Sequence in SignedMessage.
    /// </summary>
    [FieldId(2)]
    public uint Sequence;
}

[BinaryContract]
internal struct ErrorInfo
{
    [FieldId(0)]
    public string Message;
}

[BinaryContract]
internal struct CertificateBundle
{
    [FieldId(0)]
    public byte[] Certificate;
    /// <summary>
    /// As with the other list fields, Chain is null until it is assigned.
    /// </summary>
    [FieldId(1)]
    public List<string> Chain;
}

/// <summary>
/// Extends SessionBase and IDisposable, so every session is also disposable; the Send overloads
/// return bool and differ only in their arguments.
/// </summary>
internal interface IDeviceSession : SessionBase, IDisposable
{
    void OnStarted(Callback callback);
    void OnStopped(Callback callback);
    bool Send(byte[] header, byte[] payload, MessageType type, object state);
    /// <summary>
    /// Matches the first Send overload with an added RequestFlags argument.
    /// </summary>
    bool Send(byte[] header, byte[] payload, MessageType type, object state, RequestFlags flags);
    /// <summary>
    /// Sends a prebuilt CipherEnvelope instead of separate header and payload arrays.
    /// </summary>
    bool Send(CipherEnvelope message);
}

[BinaryContract]
internal struct ProtocolFlags
{
    [FieldId(0)]
    public bool Enabled;
    [FieldId(1)]
    public bool Verbose;
}

[BinaryContract]
internal struct Range
{
    [FieldId(0)]
    public int Start;
    [FieldId(1)]
    public int End;
}

[BinaryContract]
internal struct FileBlob
{
    [FieldId(0)]
    public string Name;
    [FieldId(1)]
    public byte[] Content;
}

/// <summary>
/// Receives one ReceivedData argument and returns nothing.
/// </summary>
internal delegate void DataReceivedHandler(ReceivedData data);

[BinaryContract]
internal struct TagInfo
{
    [FieldId(0)]
    public string Tag;
}

[BinaryContract]
internal partial struct DeviceConfiguration
{
    /// <summary>
    /// The part declared here holds 53 fields with ids 0 to 52; Mode (int, id 2) and Mode2
    /// (FirewallAction, id 34) are separate fields.
    /// </summary>
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public string DeviceName;
    [FieldId(2)]
    public int Mode;
    [FieldId(3)]
    public int Channel;
    [FieldId(4)]
    public byte[] Key;
    [FieldId(5)]
    public byte[] Iv;
    [FieldId(6)]
    public int Mtu;
    [FieldId(7)]
    public int Priority;
    [FieldId(8)]
    public int Retries;
    [FieldId(9)]
    public int Interval;
    [FieldId(10)]
    public string Vendor;
    [FieldId(11)]
    public string Model;
    [FieldId(12)]
    public string Serial;
    [FieldId(13)]
    public string Firmware;
    [FieldId(14)]
    public int Width;
    [FieldId(15)]
    public int Height;
    [FieldId(16)]
    public int Depth;
    [FieldId(17)]
    public int Rate;
    [FieldId(18)]
    public int MinValue;
    [FieldId(19)]
    public int MaxValue;
    [FieldId(20)]
    public int Index;
    [FieldId(21)]
    public DateTime CreatedAt;
    [FieldId(22)]
    public DateTime UpdatedAt;
    [FieldId(23)]
    public int Port;
    [FieldId(24)]
    public byte[] Hash;
    [FieldId(25)]
    public int Status;
    [FieldId(26)]
    public int Level;
    [FieldId(27)]
    public bool IsEnabled;
    /// <summary>
    /// Protocol is typed LicenseKind, the same type used by FirmwareImage.Format and
    /// ConnectionProfile.Protocol.
    /// </summary>
    [FieldId(28)]
    public LicenseKind Protocol;
    [FieldId(29)]
    public int Version;
    [FieldId(30)]
    public string Description;
    [FieldId(31)]
    public TimeWithOffset PrimaryAddress;
    [FieldId(32)]
    public TimeWithOffset SecondaryAddress;
    [FieldId(33)]
    public bool UseDhcp;
    [FieldId(34)]
    public FirewallAction Mode2;
    [FieldId(35)]
    public TimeWithOffset GatewayAddress;
    [FieldId(36)]
    public TimeWithOffset DnsAddress;
    [FieldId(37)]
    public string Location;
    [FieldId(38)]
    public int Weight;
    [FieldId(39)]
    public int Score;
    [FieldId(40)]
    public int Offset;
    /// <summary>
    /// Entries is null in a default DeviceConfiguration.
    /// </summary>
    [FieldId(41)]
    public List<LicenseData> Entries;
    [FieldId(42)]
    public string Owner;
    [FieldId(43)]
    public int Attempts;
    [FieldId(44)]
    public int Limit;
    [FieldId(45)]
    public long Bytes;
    [FieldId(46)]
    public bool IsLocked;
    [FieldId(47)]
    public bool IsHidden;
    [FieldId(48)]
    public DateTime ExpiresAt;
    [FieldId(49)]
    public TimeWithOffset MaskAddress;
    [FieldId(50)]
    public string Notes;
    [FieldId(51)]
    public string Alias;
    [FieldId(52)]
    public string Label;
}

[BinaryContract]
internal struct SecretHolder
{
    /// <summary>
    /// Wraps a single SecretValue so it can travel as its own contract.
    /// </summary>
    [FieldId(0)]
    public SecretValue Secret;
}

[BinaryContract]
internal struct ServiceEndpoint
{
    [FieldId(0)]
    public string Host;
    [FieldId(1)]
    public EndpointProtocol Protocol;
}

/// <summary>
/// A sealed class rather than a struct, exposing Item as a public field, not a property.
/// </summary>
internal sealed class ItemEventArgs : EventArgs
{
    /// <summary>
    /// Null until a sender assigns it.
    /// </summary>
    public CipherEnvelope Item;
}

[BinaryContract]
internal struct ScheduledTask
{
    [FieldId(0)]
    public TaskDefinition Task;
    [FieldId(1)]
    public int Priority;
}

/// <summary>
/// Holds 25 fields: Reserved1 to Reserved8 take ids 16 to 23, and Signature follows at id 24.
/// </summary>
[BinaryContract]
internal struct FirmwareImage
{
    [FieldId(0)]
    public int Version;
    [FieldId(1)]
    public byte[] Data;
    [FieldId(2)]
    public string Checksum;
    [FieldId(3)]
    public uint Address;
    /// <summary>
    /// Address, Length and Crc are uint, so they hold values from 0 up to 4294967295.
    /// </summary>
    [FieldId(4)]
    public uint Length;
    [FieldId(5)]
    public uint Crc;
    [FieldId(6)]
    public string Vendor;
    [FieldId(7)]
    public string Model;
    [FieldId(8)]
    public string Build;
    [FieldId(9)]
    public string Release;
    [FieldId(10)]
    public LicenseKind Format;
    [FieldId(11)]
    public bool IsSigned;
    [FieldId(12)]
    public string Signer;
    [FieldId(13)]
    public int Major;
    [FieldId(14)]
    public int Minor;
    [FieldId(15)]
    public int Patch;
    [FieldId(16)]
    public int Reserved1;
    [FieldId(17)]
    public int Reserved2;
    [FieldId(18)]
    public int Reserved3;
    [FieldId(19)]
    public int Reserved4;
    [FieldId(20)]
    public int Reserved5;
    [FieldId(21)]
    public int Reserved6;
    [FieldId(22)]
    public int Reserved7;
    [FieldId(23)]
    public int Reserved8;
    [FieldId(24)]
    public byte[] Signature;
}

/// <summary>
/// Declares twelve members, most of them callbacks plus the Reset, Start, IsReady and SetOptions
/// controls.
/// </summary>
internal interface IConfigurationListener
{
    void OnConfigChanged(DeviceSession session);
    bool IsReady();
    void SetOptions(string name, bool enabled, bool persist);
    void OnStatusChanged(StatusInfo status);
    void OnMessage(string message);
    /// <summary>
    /// Reports one operation's status together with a FileErrorKind and the source and destination
    /// strings.
    /// </summary>
    void OnItemUpdated(DeviceSession.OperationStatus status, FileErrorKind error, string source, string destination);
    void OnError(ErrorEvent error);
    void OnRequest(RequestEvent request);
    void OnResponse(ResponseEvent response);
    void Reset();
    void Start();
    void OnWarning(string warning);
}

[BinaryContract]
internal struct ItemHolder
{
    [FieldId(0)]
    public ItemData Item;
}

/// <summary>
/// Receives the old policy, the new policy and a flag telling whether the change was applied.
/// </summary>
internal delegate void ItemChangedHandler(TrafficPolicy oldPolicy, TrafficPolicy newPolicy, bool applied);

[BinaryContract]
internal struct LogEntry
{
    [FieldId(0)]
    public int Code;
    [FieldId(1)]
    public string Text;
}

[BinaryContract]
internal struct ConnectionProfile
{
    [FieldId(0)]
    public TransportKind Transport;
    [FieldId(1)]
    public string Host;
    [FieldId(2)]
    public int Port;
    [FieldId(3)]
    public bool UseTls;
    [FieldId(4)]
    public byte[] Certificate;
    /// <summary>
    /// Timeout, KeepAlive and Retry are uint here, so they cannot be negative, unlike the int
    /// Timeout in SessionHeader.
    /// </summary>
    [FieldId(5)]
    public uint Timeout;
    [FieldId(6)]
    public uint KeepAlive;
    [FieldId(7)]
    public uint Retry;
    [FieldId(8)]
    public string UserName;
    [FieldId(9)]
    public string Password;
    [FieldId(10)]
    public string Domain;
    [FieldId(11)]
    public string Profile;
    [FieldId(12)]
    public LicenseKind Protocol;
    /// <summary>
    /// In a default profile IsDefault is false and UseTls is false.
    /// </summary>
    [FieldId(13)]
    public bool IsDefault;
}

[BinaryContract]
internal struct KeyMaterial
{
    [FieldId(0)]
    public byte[] Key;
}

[BinaryContract]
internal struct BlockList
{
    [FieldId(0)]
    public List<RoutingRule> Blocks;
}

[BinaryContract]
internal struct SignedMessage
{
    [FieldId(0)]
    public byte[] Payload;
    [FieldId(1)]
    public string Sender;
    [FieldId(2)]
    public int Sequence;
    /// <summary>
    /// Algorithm is typed ResultKind, which names how Signature was produced.
    /// </summary>
    [FieldId(3)]
    public ResultKind Algorithm;
    [FieldId(4)]
    public byte[] Signature;
}

[BinaryContract]
internal struct FirmwareHeader
{
    /// <summary>
    /// Magic, Size and Crc are uint; the Digest array is held apart from Crc.
    /// </summary>
    [FieldId(0)]
    public uint Magic;
    [FieldId(1)]
    public uint Size;
    [FieldId(2)]
    public uint Crc;
    [FieldId(3)]
    public byte[] Digest;
    [FieldId(4)]
    public string Vendor;
    [FieldId(5)]
    public string Model;
}

[BinaryContract]
internal struct RetryPolicy
{
    /// <summary>
    /// MaxAttempts and DelayMs are int, so nothing in the type rules out negative values.
    /// </summary>
    [FieldId(0)]
    public int MaxAttempts;
    [FieldId(1)]
    public int DelayMs;
    [FieldId(2)]
    public BackoffMode Backoff;
}

[BinaryContract]
internal struct SettingsHolder
{
    [FieldId(0)]
    public SettingsData Settings;
}

[BinaryContract]
internal struct MemberList
{
    [FieldId(0)]
    public MemberOwner Owner;
    /// <summary>
    /// Count is stored apart from Members, so it need not equal Members.Count.
    /// </summary>
    [FieldId(1)]
    public int Count;
    [FieldId(2)]
    public List<MemberEntry> Members;
}
