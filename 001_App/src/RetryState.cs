/// <summary>
/// The state a close (OnExit) leaves while the virtual port's setup still runs (PausedState). Entered again
/// (OnEnter), it hands the wait for the setup's end to FaultState; at the setup's end it closes as the open
/// port does on OnExit (OpenState) and a failed setup does (PausedState.OnError): the physical port status
/// is sent, after OnCancel has removed the port that was made.
/// </summary>
internal sealed class RetryState : StateBase
{
    public RetryState(SerialPortConfig state)
        : base(state)
    {
    }

    public override void OnEnter()
    {
        this.stateMachine.CurrentState = new FaultState(this.stateMachine);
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
