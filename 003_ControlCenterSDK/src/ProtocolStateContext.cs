internal sealed class PausedState : StateBase
{
	public PausedState(SerialPortConfig state)
		: base(state)
	{
	}

	public override void OnEnter()
	{
		stateMachine.CurrentState = new FaultState(stateMachine);
	}

	public override void OnExit()
	{
		stateMachine.CurrentState = new RetryState(stateMachine);
	}

	public override void OnCancel()
	{
		stateMachine.CurrentState = new OpenState(stateMachine);
	}

	/// <summary>
	/// The physical port status is sent before the confirm state is installed.
	/// </summary>
	public override void OnError()
	{
		stateMachine.ReapplyPhysicalConfig();
		stateMachine.CurrentState = new ConfirmState(stateMachine);
	}
}
