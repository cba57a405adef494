/// <summary>
/// Entering or leaving monitoring always cancels any pending check first.
/// </summary>
internal sealed class MonitoringState : StateBase
{
    public override void OnEnter()
    {
        parent.CancelCheck();
    }

    public override void OnExit()
    {
        parent.CancelCheck();
        // On exit, login is started before the state switches to closed.
        parent.startLogin();
        parent.CurrentState = new ClosedState(parent);
    }
}
