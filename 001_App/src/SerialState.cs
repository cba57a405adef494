/// <summary>
/// The state of a device session's serial bridge (SerialPortBase.SerialStatus), with the members its
/// callers name; the code shows no values.
/// </summary>
internal enum SerialState
{
    Initializing,
    Offline,
    Online,
    ConnectionStarted,
    Connected,
    Partial,
    Failed,
    Disconnected,
}
