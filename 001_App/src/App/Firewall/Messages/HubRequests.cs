// The requests the server hub (App.Firewall.ServerManager) builds and sends through SendMessage and its
// protocol client; each field's FieldId is its place in the binary form.

/// <summary>The domain's name, company and contact (CommandCode.DomainInfo).</summary>
[BinaryContract]
internal struct DomainInfoRequest
{
    [FieldId(0)]
    public string DomainName;
    [FieldId(1)]
    public string CompanyName;
    [FieldId(2)]
    public string ContactName;
    [FieldId(3)]
    public string ContactEmail;
}

/// <summary>The address of the domain being edited, taken from the hub's CurrentDomainProperties.</summary>
[BinaryContract]
internal struct DomainContact
{
    [FieldId(0)]
    public string QName;
    [FieldId(1)]
    public string DomainAddress;
    [FieldId(2)]
    public string DomainCity;
    [FieldId(3)]
    public string DomainCompany;
    [FieldId(4)]
    public string DomainCountry;
    [FieldId(5)]
    public string DomainState;
    [FieldId(6)]
    public string DomainZip;
}

/// <summary>The session timeout (CommandCode.SessionTimeout).</summary>
[BinaryContract]
internal struct CommandIntA
{
    [FieldId(0)]
    public int Value;
}

/// <summary>The idle timeout (CommandCode.IdleTimeout).</summary>
[BinaryContract]
internal struct CommandIntB
{
    [FieldId(0)]
    public int Value;
}

/// <summary>The retry count (CommandCode.RetryCount).</summary>
[BinaryContract]
internal struct CommandIntC
{
    [FieldId(0)]
    public int Value;
}

/// <summary>The log level (CommandCode.LogLevel).</summary>
[BinaryContract]
internal struct CommandIntD
{
    [FieldId(0)]
    public int Value;
}

[BinaryContract]
internal struct ConnectionLimitRequest
{
    [FieldId(0)]
    public int Limit;
}

/// <summary>A group's policy flags; GroupIdSource tells whether GroupId was set on the group or inherited.</summary>
[BinaryContract]
internal struct PolicyFlagsRequest
{
    [FieldId(0)]
    public int ParentGroupId;
    [FieldId(1)]
    public int GroupId;
    [FieldId(2)]
    public BoolFlag GroupIdSource;
}

[BinaryContract]
internal struct RangeSetting
{
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public int Value;
}

[BinaryContract]
internal struct TrafficLimitRequest
{
    [FieldId(0)]
    public int Limit;
}

/// <summary>A text set on an item (CommandCode.AdminCode).</summary>
[BinaryContract]
internal struct NotificationText
{
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public string Text;
}

/// <summary>A unit's access rights (CommandCode.AccessRights).</summary>
[BinaryContract]
internal struct UserRecord
{
    [FieldId(0)]
    public int UnitID;
    [FieldId(1)]
    public string Name;
    [FieldId(2)]
    public bool DisableRemoteInput;
    [FieldId(3)]
    public bool DisableLocalInput;
    [FieldId(4)]
    public bool BlockLocalInputInactivity;
    [FieldId(5)]
    public DisplayFlags SoundSupport;
}

[BinaryContract]
internal struct GroupFlagRequest
{
    [FieldId(0)]
    public int UnitID;
    [FieldId(1)]
    public string Name;
    [FieldId(2)]
    public bool AutoSelectWindow;
}

/// <summary>A group's name and the messages shown after a failed and a successful login.</summary>
[BinaryContract]
internal struct AssistanceRecord
{
    [FieldId(0)]
    public int GroupId;
    [FieldId(1)]
    public string Name;
    [FieldId(2)]
    public string FailedLoginMessage;
    [FieldId(3)]
    public string SucceedLoginMessage;
}

[BinaryContract]
internal struct PortPair
{
    [FieldId(0)]
    public int First;
    [FieldId(1)]
    public int Second;
}

[BinaryContract]
internal struct SizePair
{
    [FieldId(0)]
    public int Width;
    [FieldId(1)]
    public int Height;
}

[BinaryContract]
internal struct BoundsPair
{
    [FieldId(0)]
    public int Lower;
    [FieldId(1)]
    public int Upper;
}

[BinaryContract]
internal struct SequencePair
{
    [FieldId(0)]
    public int First;
    [FieldId(1)]
    public int Second;
}

/// <summary>A value, then the id of the item it is for.</summary>
[BinaryContract]
internal struct RangeOrder
{
    [FieldId(0)]
    public int Value;
    [FieldId(1)]
    public int Id;
}

[BinaryContract]
internal struct CoordinatePair
{
    [FieldId(0)]
    public int X;
    [FieldId(1)]
    public int Y;
}

/// <summary>The owner account a device gets, from the password dialog (CommandCode.DeviceCredentials).</summary>
[BinaryContract]
internal struct DeviceOwnerRequest
{
    [FieldId(0)]
    public string Name;
    [FieldId(1)]
    public int DeviceId;
    [FieldId(2)]
    public string Password;
    [FieldId(3)]
    public string Email;
    [FieldId(4)]
    public bool MustChangePasswordNextLogin;
}

[BinaryContract]
internal struct DeviceTimeoutRequest
{
    [FieldId(0)]
    public string Timeout;
    [FieldId(1)]
    public int DeviceId;
}

/// <summary>
/// A group's remote options: TargetSource tells whether TargetId was set or inherited, LimitState whether
/// LimitId was set.
/// </summary>
[BinaryContract]
internal struct RemoteOptions
{
    [FieldId(0)]
    public int GroupId;
    [FieldId(1)]
    public int TargetId;
    [FieldId(2)]
    public BoolFlag TargetSource;
    [FieldId(3)]
    public int LimitId;
    [FieldId(4)]
    public BoolFlag LimitState;
    [FieldId(5)]
    public DisplayFlags BlockRemote;
}

/// <summary>RemoteOptions with the three display options and the level between them.</summary>
[BinaryContract]
internal struct DisplayOptions
{
    [FieldId(0)]
    public int GroupId;
    [FieldId(1)]
    public int TargetId;
    [FieldId(2)]
    public BoolFlag TargetSource;
    [FieldId(3)]
    public bool FirstOption;
    [FieldId(4)]
    public int Level;
    [FieldId(5)]
    public bool SecondOption;
    [FieldId(6)]
    public int LimitId;
    [FieldId(7)]
    public BoolFlag LimitState;
    [FieldId(8)]
    public bool ThirdOption;
    [FieldId(9)]
    public DisplayFlags BlockRemote;
}

[BinaryContract]
internal struct DisplayRectangle
{
    [FieldId(0)]
    public int Left;
    [FieldId(1)]
    public int Top;
    [FieldId(2)]
    public int Width;
    [FieldId(3)]
    public int Height;
    [FieldId(4)]
    public ConnectionFlags HorizontalFlags;
    [FieldId(5)]
    public ConnectionFlags VerticalFlags;
}

[BinaryContract]
internal struct HostCodeRequest
{
    [FieldId(0)]
    public int DeviceId;
}

[BinaryContract]
internal struct DualFlagRequest
{
    [FieldId(0)]
    public int DeviceId;
    [FieldId(1)]
    public ConnectionFlags FirstFlags;
    [FieldId(2)]
    public ConnectionFlags SecondFlags;
}

[BinaryContract]
internal struct PairValueRequest
{
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public int Value;
}
