/// <summary>
/// The state a close (OnExit) leaves while the virtual port's setup still runs (PausedState). Its body is
/// 005's TransitionHandler (005_App/src/CompiledFromVisualBasic.cs) under the session client's names, whose
/// Initialize, Refresh and Close are OnEnter, OnCancel and OnError: entered again, it hands the wait for the
/// setup's end to FaultState; at the setup's end it closes as the open port does on OnExit (OpenState) and a
/// failed setup does (PausedState.OnError): the port that was made is removed and the physical port status
/// is sent.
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
