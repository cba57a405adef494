// The payloads the server hub (App.Firewall.ServerManager) sends.

/// <summary>
/// A request for the records of one object over a time window (MessageKind.SessionRecordRequest): hwi the
/// object's id and hwj its kind, hwl and hwm the category and severity filters, hwn and hwo the start and
/// end of the window; hwh and hwk are sent empty.
/// </summary>
[BinaryContract]
internal struct TimeWindowRecord
{
    [FieldId(0)]
    public string hwh;
    [FieldId(1)]
    public int hwi;
    [FieldId(2)]
    public ObjectKind hwj;
    [FieldId(3)]
    public string hwk;
    [FieldId(4)]
    public RecordCategory hwl;
    [FieldId(5)]
    public RecordSeverity hwm;
    [FieldId(6)]
    public OffsetTimestamp hwn;
    [FieldId(7)]
    public OffsetTimestamp hwo;
}

/// <summary>
/// One error log the hub uploads (MessageKind.ErrorLog): dgs the log's text, then what LogFileReader
/// gives: dgw the machine's name, dgu the OS version, dgv the program's version, and dgt, dgx and dgy
/// the program file's name, version and date.
/// </summary>
[BinaryContract]
internal struct ConfigPayload
{
    [FieldId(0)]
    public string dgs;
    [FieldId(1)]
    public string dgt;
    [FieldId(2)]
    public string dgu;
    [FieldId(3)]
    public string dgv;
    [FieldId(4)]
    public string dgw;
    [FieldId(5)]
    public string dgx;
    [FieldId(6)]
    public System.DateTime dgy;
}

/// <summary>A file's bytes (duk) and its name (dul).</summary>
[BinaryContract]
internal struct AttachmentPayload
{
    [FieldId(0)]
    public byte[] duk;
    [FieldId(1)]
    public string dul;
}

/// <summary>Bytes (fiq) under a name (fir).</summary>
[BinaryContract]
internal struct BinaryPayload
{
    [FieldId(0)]
    public byte[] fiq;
    [FieldId(1)]
    public string fir;
}

[BinaryContract]
internal struct RawDataPayload
{
    [FieldId(0)]
    public byte[] hhn;
}

/// <summary>A host (haz), a name (hba) and a port (hbb).</summary>
[BinaryContract]
internal struct EndpointPayload
{
    [FieldId(0)]
    public string haz;
    [FieldId(1)]
    public string hba;
    [FieldId(2)]
    public int hbb;
}

[BinaryContract]
internal struct DeviceNamePayload
{
    [FieldId(0)]
    public string fip;
}

[BinaryContract]
internal struct CounterPayload
{
    [FieldId(0)]
    public int ixp;
}

[BinaryContract]
internal struct FlagPayload
{
    [FieldId(0)]
    public int hgf;
}

[BinaryContract]
internal struct RetryPayload
{
    [FieldId(0)]
    public int bcj;
}

[BinaryContract]
internal struct BufferSizePayload
{
    [FieldId(0)]
    public int bqn;
}

[BinaryContract]
internal struct EpochPayload
{
    [FieldId(0)]
    public int iep;
}

/// <summary>
/// A range from gtp to gtq. The server sends it back in a CommentResponse, whose handler reads it as the
/// rule gtp (Id) of the rule set gtq (RuleSetId) and removes that rule.
/// </summary>
[BinaryContract]
internal struct RangePayload
{
    [FieldId(0)]
    public int gtp;
    [FieldId(1)]
    public int gtq;

    public int Id => gtp;
    public int RuleSetId => gtq;
}

/// <summary>
/// A packet-filter rule (MessageKind.EthernetFrame): ikz the rule's id, ila the id of its rule folder,
/// then each value behind the flag that says whether it is set: the MAC address (ilb, ilc), the EtherType
/// (ild, ile), the first IPv4 address (ilf, ilg), the second (ilh, ili) and whether it is a range or a
/// subnet (ilj, ilk), the IP protocol (ill, ilm) and the two ports (iln, ilo; ilp, ilq).
/// </summary>
[BinaryContract]
internal struct EthernetFramePayload
{
    [FieldId(0)]
    public int ikz;
    [FieldId(1)]
    public int ila;
    [FieldId(2)]
    public bool ilb;
    [FieldId(3)]
    public byte[] ilc;
    [FieldId(4)]
    public bool ild;
    [FieldId(5)]
    public EthernetProtocol ile;
    [FieldId(6)]
    public bool ilf;
    [FieldId(7)]
    public uint ilg;
    [FieldId(8)]
    public bool ilh;
    [FieldId(9)]
    public uint ili;
    [FieldId(10)]
    public bool ilj;
    [FieldId(11)]
    public IpAddressKind ilk;
    [FieldId(12)]
    public bool ill;
    [FieldId(13)]
    public ProtocolKind ilm;
    [FieldId(14)]
    public bool iln;
    [FieldId(15)]
    public ushort ilo;
    [FieldId(16)]
    public bool ilp;
    [FieldId(17)]
    public ushort ilq;

    // The names the hub's rule handlers read them by, when the server returns the rule (UpdateRuleResponse,
    // AddFirewallRuleResponse).
    public int Id => ikz;
    public int RuleSetId => ila;
    public bool MacChanged => ilb;
    public byte[] MacAddress => ilc;
    public bool EthernetTypeChanged => ild;
    public EthernetProtocol EthernetType => ile;
    public bool Address1Changed => ilf;
    public uint Address1 => ilg;
    public bool Address2Changed => ilh;
    public uint Address2 => ili;
    public bool SubnetChanged => ilj;
    public IpAddressKind Address2Kind => ilk;
    public bool ProtocolChanged => ill;
    public ProtocolKind Protocol => ilm;
    public bool Port1Changed => iln;
    public ushort Port1 => ilo;
    public bool Port2Changed => ilp;
    public ushort Port2 => ilq;
}

/// <summary>An object's id (buj) and what it is (buk).</summary>
[BinaryContract]
internal struct FolderRequestPayload
{
    [FieldId(0)]
    public int buj;
    [FieldId(1)]
    public BoolFlag buk;
}

/// <summary>A folder's or a drive's id (cap) and which of the two it is (caq).</summary>
[BinaryContract]
internal struct CapacityRequestPayload
{
    [FieldId(0)]
    public int cap;
    [FieldId(1)]
    public BoolFlag caq;
}

/// <summary>A folder's or a drive's id (awb) and which of the two it is (awc).</summary>
[BinaryContract]
internal struct WriteRequestPayload
{
    [FieldId(0)]
    public int awb;
    [FieldId(1)]
    public BoolFlag awc;
}

/// <summary>A range from bti to btj, of the kind btk.</summary>
[BinaryContract]
internal struct TimeRangePayload
{
    [FieldId(0)]
    public int bti;
    [FieldId(1)]
    public int btj;
    [FieldId(2)]
    public BoolFlag btk;
}

[BinaryContract]
internal struct EhfPayload
{
    [FieldId(0)]
    public int ehf;
}
