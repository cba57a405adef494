internal sealed class ProtocolStateContext : StateBase
{
	public override void MoveToReady()
	{
		port.CurrentState = new ActiveState(port);
	}

	public override void MoveToActive()
	{
		port.CurrentState = new ActiveState2(port);
	}

	public override void MoveToWaiting()
	{
		port.CurrentState = new MonitoringState(port);
	}

	/// <summary>
	/// The physical port status is sent before the closed state is installed.
	/// </summary>
	public override void MoveToFinished()
	{
		port.SendPhysicalPortStatus();
		port.CurrentState = new ClosedState(port);
	}
}
