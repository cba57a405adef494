internal sealed class StateTransitionHandler : StateBase
{
	public StateTransitionHandler(SerialPortConfig state)
		: base(state)
	{
	}

	/// <summary>
	/// Each callback moves straight on to a new confirm state; only a pause reapplies the physical
	/// config first.
	/// </summary>
	public override void OnEnter()
	{
		stateMachine.CurrentState = new ConfirmState(stateMachine);
	}

	public override void OnPause()
	{
		stateMachine.ReapplyPhysicalConfig();
		stateMachine.CurrentState = new ConfirmState(stateMachine);
	}

	public override void OnResume()
	{
		stateMachine.CurrentState = new ConfirmState(stateMachine);
	}
}
