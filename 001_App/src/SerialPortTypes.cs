/// <summary>
/// Why the setup of a session's virtual serial port stopped (SerialPortBase's errorCode, which
/// SerialPortConfig sets as StartupState); 005's SerialDeviceBase shows a text for each of the first seven.
/// SerialPortConfig's Failed is the port that exists and is held elsewhere, its Offline the bridge to the
/// device that could not be made (no address, or the driver did not create the port).
/// </summary>
internal enum SerialErrorCode
{
    None,
    ConnectionFailed,
    PortNotFound,
    PortInUse,
    ConfigurationError,
    Timeout,
    DeviceNotConnected,
    Failed = PortInUse,
    Offline = ConnectionFailed,
}

/// <summary>
/// A serial port's settings, sent to the device (RequestKind.SerialPortConfig): tagged as the request when
/// the bridge opens, as the answer when it closes. A binary record like the SDK's, with the fields in the
/// order SerialPortConfig writes them.
/// </summary>
[BinaryContract]
internal struct PortConfigRecord
{
    [FieldId(0)]
    public SettingsField Kind;
    [FieldId(1)]
    public string PortName;
    [FieldId(2)]
    public int Encapsulation;
    [FieldId(3)]
    public int Nagle;
    [FieldId(4)]
    public int StrictBaudRate;
    [FieldId(5)]
    public int BaudRate;
    [FieldId(6)]
    public int DataBits;
    [FieldId(7)]
    public int Parity;
    [FieldId(8)]
    public int StopBits;
    [FieldId(9)]
    public int FlowControl;
}

/// <summary>
/// The device's answer to a serial port's settings sent as the request (RequestKind.SerialPortConfig):
/// whether it took them. It leads with the tag of what it answers, as PortConfigRecord does, since the
/// device's report of its port (asked for by the settings tagged as the status, DeviceModel.cln) comes
/// under the same kind.
/// </summary>
[BinaryContract]
internal struct PortConfigAnswer
{
    [FieldId(0)]
    public SettingsField Kind;
    [FieldId(1)]
    public bool Accepted;
}
