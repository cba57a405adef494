/// <summary>
/// Maps each lifecycle call to a new state object on the shared handler, replacing the previous
/// state instead of changing it. Only Close stops any ongoing operation first and then returns to
/// ConnectedState.
/// </summary>
internal sealed class StateTransitions : ActionHandlerBase
{
    public override void Initialize()
    {
        handler.CurrentState = new StateTransitionHandler(handler);
    }
    public override void Update()
    {
        handler.CurrentState = new TransitionHandler(handler);
    }
    public override void Refresh()
    {
        handler.CurrentState = new SessionStateHandler(handler);
    }
    public override void Close()
    {
        handler.StopAnyOngoingOperation();

        handler.CurrentState = new ConnectedState(handler);
    }
}
