/// <summary>
/// Every transition in this class resets the shared handler to a new ConnectedState. Finish
/// additionally stops any ongoing operation before doing so.
/// </summary>
internal sealed class RetryStateTransitions : ActionHandlerBase
{
    public override void Initialize()
    {
        handler.CurrentState = new ConnectedState(handler);
    }
    public override void Finish()
    {
        handler.StopAnyOngoingOperation();

        handler.CurrentState = new ConnectedState(handler);
    }
    public override void Reset()
    {
        handler.CurrentState = new ConnectedState(handler);
    }
}
