/*
 * Holds one port-forward rule's settings as bindable properties that raise PropertyChanged on
 * every set. Several read-only properties (Description, IsNameEmpty, the port-80/443 checks) are
 * computed from the stored fields rather than stored, so some setters raise more than one
 * notification to refresh them. A static constructor builds two-way lookup tables between the
 * nested enums and their names. IsInternalIpValid and ArePortsValid check the text fields on
 * demand; nothing is validated when a value is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

sealed class PortForwardRule : INotifyPropertyChanged
{
    private string name;
    private NetworkInterfaceType internalAdapter;
    private string internalIp;
    private string internalPort;
    private NetworkInterfaceType externalAdapter;
    private string externalPort;
    private ProtocolType protocolType;
    private bool translateSource;
    private bool enable;

    /// <summary>
    /// Filled once by the static constructor, with names taken from each member's ToString, so
    /// AdapterTypeByName["WAN"] yields NetworkInterfaceType.WAN and AdapterTypeNames[WAN] yields
    /// "WAN".
    /// </summary>
    public static readonly Dictionary<NetworkInterfaceType, string> AdapterTypeNames = new Dictionary<NetworkInterfaceType, string>();
    public static readonly Dictionary<string, NetworkInterfaceType> AdapterTypeByName = new Dictionary<string, NetworkInterfaceType>();
    public static readonly Dictionary<ProtocolType, string> ProtocolNames = new Dictionary<ProtocolType, string>();
    public static readonly Dictionary<string, ProtocolType> ProtocolByName = new Dictionary<string, ProtocolType>();
    static PortForwardRule()
    {
        // Dictionary.Add throws on a repeated key, so this depends on every enum member having its
        // own value and name; both enums below meet that.
        foreach (NetworkInterfaceType e in Enum.GetValues(typeof(NetworkInterfaceType)))
        {
            AdapterTypeNames.Add(e, e.ToString());
            AdapterTypeByName.Add(e.ToString(), e);
        }

        foreach (ProtocolType e in Enum.GetValues(typeof(ProtocolType)))
        {
            ProtocolNames.Add(e, e.ToString());
            ProtocolByName.Add(e.ToString(), e);
        }
    }

    /// <summary>
    /// A new rule forwards TCP from WAN to LAN, enabled, with source translation. Its text fields
    /// are empty rather than null, which IsNameEmpty and Description depend on.
    /// </summary>
    public PortForwardRule()
    {
        this.name = string.Empty;
        this.internalAdapter = NetworkInterfaceType.LAN;
        this.internalIp = string.Empty;
        this.internalPort = string.Empty;
        this.externalAdapter = NetworkInterfaceType.WAN;
        this.externalPort = string.Empty;
        this.protocolType = ProtocolType.TCP;
        this.translateSource = true;
        this.enable = true;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// 規則名，唯一的識別號
    /// </summary>
    public string Name
    {
        get { return this.name; }
        set
        {
            // Three notifications are raised because read-only properties such as Description and
            // IsNameEmpty read this field and have no setter of their own to announce a change.
            this.name = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400898683));
            OnPropertyChanged(StringDecoder.DecodeString(1400911759));
            OnPropertyChanged(StringDecoder.DecodeString(1400911869));
        }
    }

    /// <summary>
    /// 外部連接埠
    /// </summary>
    public string ExternalPort
    {
        get { return this.externalPort; }
        set
        {
            // Raises extra notifications because IsExternalPort80Used and IsExternalPort443Used
            // are computed from this field.
            this.externalPort = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899334));
            OnPropertyChanged(StringDecoder.DecodeString(1400911827));
            OnPropertyChanged(StringDecoder.DecodeString(1400911822));
        }
    }

    /// <summary>
    /// 外部網路接口 WAN 或 LAN
    /// </summary>
    public NetworkInterfaceType ExternalAdapter
    {
        get { return this.externalAdapter; }
        set
        {
            this.externalAdapter = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899372));
        }
    }

    /// <summary>
    /// 內部網路接口 WAN 或 LAN
    /// </summary>
    public NetworkInterfaceType InternalAdapter
    {
        get { return this.internalAdapter; }
        set
        {
            this.internalAdapter = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899407));
        }
    }

    /// <summary>
    /// 內部 IP 位置
    /// </summary>
    public string InternalIp
    {
        get { return this.internalIp; }
        set
        {
            this.internalIp = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899422));
        }
    }

    /// <summary>
    /// 內部連接埠
    /// </summary>
    public string InternalPort
    {
        get { return this.internalPort; }
        set
        {
            this.internalPort = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899407));
        }
    }

    /// <summary>
    /// Protocol 類型 TCP/UDP/FTP/HTTP
    /// </summary>
    public ProtocolType Protocol
    {
        get { return this.protocolType; }
        set
        {
            this.protocolType = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899445));
        }
    }

    /// <summary>
    /// 是否執行來源位址轉譯
    /// </summary>
    public bool TranslateSource
    {
        get { return this.translateSource; }
        set
        {
            this.translateSource = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899323));
        }
    }

    /// <summary>
    /// 是否啟用
    /// </summary>
    public bool Enable
    {
        get { return this.enable; }
        set
        {
            // Also notifies for a derived property, since Description changes with the enabled
            // state.
            this.enable = value;
            OnPropertyChanged(StringDecoder.DecodeString(1400899309));
            OnPropertyChanged(StringDecoder.DecodeString(1400911869));
        }
    }

    /// <summary>
    /// 轉送規則的描述
    /// </summary>
    public string Description
    {
        get
        {
            // The name is returned unchanged while the rule is enabled; a fixed suffix is appended
            // only when it is disabled.
            return this.name +
                (Enable ? string.Empty : StringDecoder.DecodeString(1400911658));
        }
    }

    /// <summary>
    /// 名字是否為空
    /// </summary>
    public bool IsNameEmpty
    {
        // Throws NullReferenceException if Name has been set to null, because the length is read
        // without a check.
        get { return this.name.Length == 0; }
    }

    /// <summary>
    /// 外部連接埠是不是 80
    /// </summary>
    public bool IsExternalPort80Used
    {
        // Exact string equality with no parsing, so a different spelling of the same number, such
        // as one with a leading zero or a space, does not match.
        get { return this.externalPort == StringDecoder.DecodeString(1400911640); }
    }

    /// <summary>
    /// 外部連接埠是不是 443
    /// </summary>
    public bool IsExternalPort443Used
    {
        get { return this.externalPort == StringDecoder.DecodeString(1400911617); }
    }

    public static string GetSeparatorLabel(string name)
    {
        // string.IndexOf(string) compares culture-sensitively and throws on a null name; the
        // result is one of two fixed labels.
        if (name.IndexOf(StringDecoder.DecodeString(1400911631)) != -1)
            return StringDecoder.DecodeString(1400911738);
        return StringDecoder.DecodeString(1400911712);
    }

    public static string GetAdapterLabel(NetworkInterfaceType type)
    {
        // LAN gets one label, and every other value (here only WAN) gets the other.
        if (type == NetworkInterfaceType.LAN)
            return StringDecoder.DecodeString(1400911726);
        return StringDecoder.DecodeString(1400911705);
    }

    /// <summary>
    /// 內部 IP 是否成立
    /// </summary>
    public bool IsInternalIpValid()
    {
        return IpValidator.IsValid(this.internalIp);
    }

    /// <summary>
    /// 內外部連接埠是否成立
    /// </summary>
    public bool ArePortsValid()
    {
        int i1, i2;
        // Both ports must parse as int and lie in 1–65535. For example, "8080"/"80" passes; "0",
        // "65536" and "" each fail, the last because it does not parse at all.
        if (int.TryParse(this.internalPort, out i1) &&
            int.TryParse(this.externalPort, out i2))
        {
            if (i1 >= 1 && i1 <= 65535 && i2 >= 1 && i2 <= 65535)
                return true;
        }
        return false;
    }

    protected void OnPropertyChanged(string propertyName)
    {
        // The handler is copied first so that a subscriber removed between the null check and the
        // call cannot leave a null delegate to invoke.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// LAN is 0, so a default-initialised NetworkInterfaceType reads as LAN.
    /// </summary>
    public enum NetworkInterfaceType
    {
        LAN = 0,
        WAN = 1,
    }

    public enum ProtocolType
    {
        TCP = 0,
        UDP = 1,
        FTP = 2,
        HTTP = 3,
    }
}
