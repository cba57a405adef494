/// <summary>
/// Either way of closing the open port removes the virtual port first.
/// </summary>
internal sealed class OpenState : StateBase
{
    public OpenState(SerialPortConfig state)
        : base(state)
    {
    }

    public override void OnEnter()
    {
        stateMachine.RemoveVirtualPort();
    }

    public override void OnExit()
    {
        stateMachine.RemoveVirtualPort();
        // On exit, the physical port status is sent before the state switches to confirm.
        stateMachine.ReapplyPhysicalConfig();
        stateMachine.CurrentState = new ConfirmState(stateMachine);
    }
}
