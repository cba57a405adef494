internal sealed class ActiveState : StateBase
{
	public override void Enter()
	{
		dln.TryRemoveVirtualPort();
		dln.CurrentState = new ClosedState(dln);
	}

	public override void Exit()
	{
		dln.CurrentState = new ClosedState(dln);
	}
}
