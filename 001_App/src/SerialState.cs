/// <summary>
/// The state of a device session's serial bridge (SerialPortBase.SerialStatus), with the members its
/// four states go by, several names to each: idle (ConfirmState; SerialPortConfig's Online, DeviceView's
/// Initializing, 005's Disconnected), open
/// (OpenState; SerialPortConfig's Offline, DeviceView's Connected, ConnectionViewModel's ConnectionStarted),
/// closing (StateTransitionHandler, RetryState, FaultState; Partial, 005's Disconnecting) and connecting
/// (every other state; Failed, 005's Connecting). Idle comes first: a new bridge is idle.
/// </summary>
internal enum SerialState
{
    Initializing,
    Offline,
    Online = Initializing,
    ConnectionStarted = Offline,
    Connected = Offline,
    Partial,
    Failed,
    Disconnected = Initializing,
    Connecting = Failed,
    Disconnecting = Partial,
}
