/// <summary>
/// Advance sends the physical configuration through the shared state machine, then switches it to a
/// new AuthStateTransitions state.
/// </summary>
internal sealed class ConfirmState : StateBase
{
    public ConfirmState(SerialPortConfig state)
        : base(state)
    {
    }

    public override void Advance()
    {
        this.stateMachine.SendPhysicalConfig();
        this.stateMachine.CurrentState = new AuthStateTransitions(this.stateMachine);
    }
}
