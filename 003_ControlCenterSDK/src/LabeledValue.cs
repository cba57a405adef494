using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class LabeledValue
{
	private string label;

	private EncapsulationMode source;

	public LabeledValue(string label, EncapsulationMode source)
	{
		this.label = label;
		this.source = source;
	}

	public string GetLabel()
	{
		return label;
	}

	public EncapsulationMode GetSource()
	{
		return source;
	}

	public override string ToString()
	{
		return label;
	}
}
