/// <summary>
/// State whose handlers each replace the machine's current state: entering and resuming go to
/// ConfirmState, and exiting goes to StateTransitionHandler. Pausing first queues virtual-port
/// setup and then moves to PausedState.
/// </summary>
internal sealed class AuthStateTransitions : StateBase
{
    public AuthStateTransitions(SerialPortConfig state)
        : base(state)
    {
    }

    public override void OnEnter()
    {
        this.stateMachine.CurrentState = new ConfirmState(this.stateMachine);
    }

    public override void OnExit()
    {
        this.stateMachine.CurrentState = new StateTransitionHandler(this.stateMachine);
    }

    public override void OnPause()
    {
        this.stateMachine.QueueVirtualPortSetup();
        this.stateMachine.CurrentState = new PausedState(this.stateMachine);
    }

    public override void OnResume()
    {
        this.stateMachine.CurrentState = new ConfirmState(this.stateMachine);
    }
}
