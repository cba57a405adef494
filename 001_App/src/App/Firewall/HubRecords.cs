using System.Collections.Generic;
using App.Views;

// Server records that only the hub's tree and dialog updaters (ServerManager.TreeUpdaters.cs) read. The other
// replies are the dispatcher's records in Messages/ (a changed rule, for one, wraps the
// EthernetFramePayload the client sends: the server returns the change to every administrator).

/// <summary>A question the server asks: MessageDialog.Show's caption, text, image and buttons.</summary>
[BinaryContract]
internal struct ServerQuestion
{
    [FieldId(0)]
    public string Caption;
    [FieldId(1)]
    public string Text;
    [FieldId(2)]
    public ImageKind Image;
    [FieldId(3)]
    public ButtonSet Buttons;
}

/// <summary>The answer to a <see cref="ServerQuestion"/> question: the question and the button pressed.</summary>
[BinaryContract]
internal struct ServerQuestionAnswer
{
    [FieldId(0)]
    public ServerQuestion Question;
    [FieldId(1)]
    public ModalResult Result;
}

/// <summary>A removed routing rule <see cref="RuleId"/> of device <see cref="DeviceId"/>.</summary>
[BinaryContract]
internal struct RoutingRuleRemoval
{
    [FieldId(0)]
    public int RuleId;
    [FieldId(1)]
    public int DeviceId;
}

/// <summary>The whole routing rule list <see cref="fes"/> of device <see cref="fer"/>.</summary>
[BinaryContract]
internal struct RoutingSource
{
    [FieldId(0)]
    public int fer;
    [FieldId(1)]
    public List<RouteDefinition> fes;
}

/// <summary>One routing rule of a list: its id, then the subnet, its mask and the gateway.</summary>
[BinaryContract]
internal struct RouteDefinition
{
    [FieldId(0)]
    public int hqz;
    [FieldId(1)]
    public string hra;
    [FieldId(2)]
    public string hrb;
    [FieldId(3)]
    public string hrc;
}

/// <summary>A routing rule <see cref="daz"/> created on device <see cref="dba"/>: the subnet, its mask and the gateway.</summary>
[BinaryContract]
internal struct RoutingRequest
{
    [FieldId(0)]
    public int daz;
    [FieldId(1)]
    public int dba;
    [FieldId(2)]
    public string dbb;
    [FieldId(3)]
    public string dbc;
    [FieldId(4)]
    public string dbd;
}

/// <summary>A firewall rule of a rule list, with the fields of the client's EthernetFramePayload.</summary>
[BinaryContract]
internal struct RuleListEntry
{
    [FieldId(0)]
    public int Id;
    [FieldId(1)]
    public byte[] MacAddress;
    [FieldId(2)]
    public uint IpAddress1;
    [FieldId(3)]
    public uint IpAddress2;
    [FieldId(4)]
    public IpAddressKind AddressKind;
    [FieldId(5)]
    public ushort Port1;
    [FieldId(6)]
    public ushort Port2;
    [FieldId(7)]
    public EthernetProtocol EthernetType;
    [FieldId(8)]
    public ProtocolKind Protocol;
}

