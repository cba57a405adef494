using System.Collections.Generic;
using App.Views;

// Server records that only the hub's tree and dialog updaters (ServerManager.TreeUpdaters.cs) read. The other
// replies are the dispatcher's records in Messages/ (a changed rule, for one, wraps the
// EthernetFramePayload the client sends: the server returns the change to every administrator).

/// <summary>A question the server asks: MessageDialog.Show's caption, text, image and buttons.</summary>
[BinaryContract]
internal struct jk
{
    [FieldId(0)]
    public string das;
    [FieldId(1)]
    public string dat;
    [FieldId(2)]
    public ImageKind dau;
    [FieldId(3)]
    public ButtonSet dav;
}

/// <summary>The answer to a <see cref="jk"/> question: the question and the button pressed.</summary>
[BinaryContract]
internal struct kv
{
    [FieldId(0)]
    public jk dgd;
    [FieldId(1)]
    public ModalResult dge;
}

/// <summary>A removed routing rule <see cref="dwo"/> of device <see cref="dwp"/>.</summary>
[BinaryContract]
internal struct oi
{
    [FieldId(0)]
    public int dwo;
    [FieldId(1)]
    public int dwp;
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
internal struct fl
{
    [FieldId(0)]
    public int bwx;
    [FieldId(1)]
    public byte[] bwz;
    [FieldId(2)]
    public uint bxa;
    [FieldId(3)]
    public uint bxb;
    [FieldId(4)]
    public IpAddressKind bxc;
    [FieldId(5)]
    public ushort bxd;
    [FieldId(6)]
    public ushort bxe;
    [FieldId(7)]
    public EthernetProtocol bxf;
    [FieldId(8)]
    public ProtocolKind bxg;
}

