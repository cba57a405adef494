internal sealed class FaultState : StateBase
{
	public FaultState(SerialPortConfig state)
		: base(state)
	{
	}

	public override void OnCancel()
	{
		stateMachine.RemoveVirtualPort();
		stateMachine.CurrentState = new ConfirmState(stateMachine);
	}

	public override void OnError()
	{
		stateMachine.CurrentState = new ConfirmState(stateMachine);
	}
}
