/*
 * Initialize closes the handler's session. Update reopens it by closing and then opening it, and
 * switches the handler to a new ConnectedState.
 */
using System.Timers;

internal sealed class SessionStateHandler : ActionHandlerBase
{
    public override void Initialize()
    {
        handler.CloseSession();
    }

    public override void Update()
    {
        handler.CloseSession();
        handler.OpenSession();
        handler.CurrentState = new ConnectedState(handler);
    }
}
