/// <summary>
/// The state a close (OnExit) leaves while the virtual port's setup still runs (PausedState). No part holds
/// its body; it is written from its place in the machine: it waits for the setup's end, as FaultState does
/// after OnEnter, and then closes as the open port does on OnExit (OpenState) and a failed setup does
/// (PausedState.OnError): the port that was made is removed and the physical port status is sent.
/// </summary>
internal sealed class RetryState : StateBase
{
    public RetryState(SerialPortConfig state)
        : base(state)
    {
    }

    public override void OnCancel()
    {
        this.stateMachine.RemoveVirtualPort();
        this.stateMachine.ReapplyPhysicalConfig();
        this.stateMachine.CurrentState = new ConfirmState(this.stateMachine);
    }

    public override void OnError()
    {
        this.stateMachine.ReapplyPhysicalConfig();
        this.stateMachine.CurrentState = new ConfirmState(this.stateMachine);
    }
}
