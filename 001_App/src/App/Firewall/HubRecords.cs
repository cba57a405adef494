using System.Collections.Generic;
using App.Views;

// Server records that only the hub's tree and dialog updaters (ServerManager.7.cs) read, under the
// obfuscated names those updaters give them. No part declares them under a readable name. Each holds
// the members the updaters use; the field numbers follow the order of the obfuscated names, which the
// obfuscator gave in declaration order. Several wrap a payload the client itself sends (ServerManager.3):
// the server returns the change to every administrator.

/// <summary>A device update for the device whose GUID is <see cref="dfr"/>: its status, which the device
/// record takes (RemoteDevice.UpdateFromStatus, DeviceStatusRecord): name, ID, versions and flags, addresses,
/// whether it is online and its last log-in and log-off, in the order the device record reads them.</summary>
[BinaryContract]
internal struct ku
{
    [FieldId(0)]
    public byte[] dfr;
    [FieldId(1)]
    public string Name;
    [FieldId(2)]
    public int Id;
    [FieldId(3)]
    public uint ProtocolVersion;
    [FieldId(4)]
    public uint ProtocolFlags;
    [FieldId(5)]
    public uint ClientVersion;
    [FieldId(6)]
    public string PublicIP;
    [FieldId(7)]
    public string PrivateIP;
    [FieldId(8)]
    public string PrivateBridgeIP;
    [FieldId(9)]
    public string PrivateWANIP;
    [FieldId(10)]
    public bool IsOnline;
    [FieldId(11)]
    public TimeWithOffset LastLoginTime;
    [FieldId(12)]
    public TimeWithOffset LastLogOffTime;

    /// <summary>The name the device record reads dfr by.</summary>
    public byte[] Guid => dfr;
}

/// <summary>A device moved from folder <see cref="dxi"/> to folder <see cref="dxj"/>.</summary>
[BinaryContract]
internal struct ou
{
    [FieldId(0)]
    public int dxh;
    [FieldId(1)]
    public int dxi;
    [FieldId(2)]
    public int dxj;
}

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

/// <summary>A changed routing rule <see cref="blf"/> of device <see cref="blg"/>: subnet, mask, gateway.</summary>
[BinaryContract]
internal struct bw
{
    [FieldId(0)]
    public int blf;
    [FieldId(1)]
    public int blg;
    [FieldId(2)]
    public string blh;
    [FieldId(3)]
    public string bli;
    [FieldId(4)]
    public string blj;
}

/// <summary>A removed firewall rule: the rule and folder of the client's RangePayload.</summary>
[BinaryContract]
internal struct ck
{
    [FieldId(0)]
    public RangePayload bmf;
}

/// <summary>A changed firewall rule: the client's EthernetFramePayload.</summary>
[BinaryContract]
internal struct ua
{
    [FieldId(0)]
    public EthernetFramePayload fdc;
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

/// <summary>A renamed rules folder: folder, whether the name changes, the name.</summary>
[BinaryContract]
internal struct NodeNameChange
{
    [FieldId(0)]
    public int bqk;
    [FieldId(1)]
    public bool bql;
    [FieldId(2)]
    public string bqm;
}

[BinaryContract]
internal struct aky
{
    [FieldId(0)]
    public NodeNameChange igh;
}

/// <summary>The groups <see cref="icr"/> of user <see cref="icq"/>.</summary>
[BinaryContract]
internal struct ajy
{
    [FieldId(0)]
    public int icq;
    [FieldId(1)]
    public List<GroupAssignment> icr;
}

/// <summary>A user <see cref="igj"/> moved from folder <see cref="igk"/> to folder <see cref="igl"/>.</summary>
[BinaryContract]
internal struct akz
{
    [FieldId(0)]
    public int igj;
    [FieldId(1)]
    public int igk;
    [FieldId(2)]
    public int igl;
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

/// <summary>The whole rule list <see cref="hhq"/> of the folder in <see cref="hho"/>.</summary>
[BinaryContract]
internal struct agn
{
    [FieldId(0)]
    public EpochPayload hho;
    [FieldId(1)]
    public List<fl> hhq;
}

/// <summary>
/// A device's update state (DeviceInfo.UpdateStatus, which the update button shows). The members are
/// those the hub and 001's RemoteDevice name, in the order RemoteDevice's display switch lists them.
/// </summary>
internal static class sf
{
    internal enum UpdateStatus
    {
        Unknown,
        UpToDate,
        UpdateAvailable,
        Updating,
        UpdateFailed,
    }
}
