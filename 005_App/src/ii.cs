/*
 * Plain holder for a serial connection's settings, written and read field by field by other code.
 */
using System.IO.Ports;
using App;

internal sealed class ii
{
	public ConnectionState2 device;

	public string portName;

	public int id;

	public SerialDataMode handshake;

	public int readTimeout;

	public int writeTimeout;

	public int dataBits;

	public int bufferSize;

	public Parity parity;

	public StopBits stopBits;

	public FlowControl flowControl;

	public int retryCount;

	public int pollInterval;

	public string description;

	public override string ToString()
	{
		// Only the device, port name, handshake and the two timeouts appear; the remaining fields
		// are left out of the text.
		return string.Concat(new string[]
		{
			StringResolver.fgm(1213838287), device.ToString(),
			StringResolver.fgm(1213838334), portName,
			StringResolver.fgm(1213838309), handshake.ToString(),
			StringResolver.fgm(1213838095), readTimeout.ToString(),
			StringResolver.fgm(1213838128), writeTimeout.ToString(),
			StringResolver.fgm(1213839583)
		});
	}
}
