/// <summary>
/// Moves the inherited handler to a fresh ConnectedState. Refresh refreshes the connection first,
/// while Close switches without refreshing.
/// </summary>
internal sealed class StateTransitionHandler : ActionHandlerBase
{
    public override void Refresh()
    {
        handler.RefreshConnection();
        handler.CurrentState = new ConnectedState(handler);
    }

    public override void Close()
    {
        handler.CurrentState = new ConnectedState(handler);
    }
}
