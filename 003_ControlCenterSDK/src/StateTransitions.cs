using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class StateTransitions : StateBase
{
	public override void ToStartState()
	{
		base.dln.CurrentState = new ClosedState(base.dln);
	}

	public override void ToWaitState()
	{
		base.dln.CurrentState = new StateHandler(base.dln);
	}

	public override void ToErrorState()
	{
		base.dln.StartVirtualPortSetup();
		base.dln.CurrentState = new ProtocolStateContext(base.dln);
	}

	public override void ToRestartState()
	{
		base.dln.CurrentState = new ClosedState(base.dln);
	}
}
