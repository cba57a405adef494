/// <summary>
/// State that reports the physical port status and then closes the port
/// </summary>
internal sealed class StateHandler : StateBase
{
    public override void OnEnter()
    {
        // Every hook hands the port to ClosedState, so this state never stays current.
        VirtualSerialPort port = Port;
        port.CurrentState = new ClosedState(Port);
    }

    public override void OnUpdate()
    {
        // The status goes out before the switch to ClosedState.
        Port.SendPhysicalPortStatus();
        VirtualSerialPort port = Port;
        port.CurrentState = new ClosedState(Port);
    }

    public override void OnExit()
    {
        VirtualSerialPort port = Port;
        port.CurrentState = new ClosedState(Port);
    }
}
