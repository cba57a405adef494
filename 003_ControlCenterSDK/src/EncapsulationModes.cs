/*
 * Converts between a DataFlowMode and a SerialPortConfig according to p. When p is at least
 * 3090004 the port's Encapsulation field is read and written directly. Otherwise only the Telnet
 * flag is used, and GetDataPorts leaves out the DataPortConfig choice.
 */
using System.Collections.Generic;

internal static class EncapsulationModes
{
	public static IList<LabeledValue> GetDataPorts(uint p)
	{
		IList<LabeledValue> list = new List<LabeledValue>();
		list.Add(new LabeledValue(StringDecoder.DecodeString(1400921223), DataFlowMode.DataOnly));
		if (p >= 3090004)
		{
			list.Add(new LabeledValue(StringDecoder.DecodeString(1400921335), DataFlowMode.DataPortConfig));
		}
		list.Add(new LabeledValue(StringDecoder.DecodeString(1400921303), DataFlowMode.DataPortConfigCtrlSignals));
		return list;
	}

	public static DataFlowMode GetEncapsulation(uint p, SerialPortConfig port)
	{
		if (p >= 3090004)
		{
			return port.Encapsulation;
		}
		if (!port.Telnet)
		{
			return DataFlowMode.DataOnly;
		}
		return DataFlowMode.DataPortConfigCtrlSignals;
	}

	public static void SetEncapsulation(uint p, SerialPortConfig port, DataFlowMode mode)
	{
		if (p >= 3090004)
		{
			port.Encapsulation = mode;
		}
		else
		{
			// Any mode other than DataOnly sets Telnet. So in this branch DataPortConfig reads
			// back from GetEncapsulation as DataPortConfigCtrlSignals.
			port.Telnet = mode != DataFlowMode.DataOnly;
		}
	}
}
