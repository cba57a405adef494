// Stand-in for the library of the virtual serial port driver, which creates and removes the COM ports that
// the Control Center bridges to a device's serial port over the network (SerialPortConfig's PortRegistry).
// This stand-in keeps the ports it is asked for in memory, for the whole process as the driver does for the
// machine: CreatePort holds a port under its name, RemovePort lets it go (a name it does not hold is nothing
// to remove). No COM port appears in the system's list (SerialPort.GetPortNames), so a bridge set up through
// it ends on SerialPortConfig's "not created" path.
using System.Collections.Generic;
using System.IO.Ports;

/// <summary>The side a bridged port takes: the Control Center's ports are clients.</summary>
public enum ConnectionRole
{
    Client,
}

/// <summary>
/// What the bridge carries besides the data: nothing, the port settings, or the settings and the control
/// signals. The numbers are those of the SDK's EncapsulationType.
/// </summary>
public enum EncapsulationMode
{
    DataOnly = 0,
    DataPortConfigCtrlSignals = 1,
    DataPortConfig = 2,
}

/// <summary>
/// The flow control of a bridged port: the serial page offers the Control Center's own flow controls
/// (App.Views.FlowControl) by name.
/// </summary>
public enum FlowControlMode
{
    None,
    XonXoff,
    Hardware,
}

/// <summary>A port to create: its name, the device's address and port, and the serial line's settings.</summary>
public sealed class VirtualPortRequest
{
    public ConnectionRole Role;
    public string PortName;
    public string Host;
    public int Port;
    public EncapsulationMode Encapsulation;
    public int Nagle;
    public int StrictBaudRate;
    public int BaudRate;
    public int DataBits;
    public Parity Parity;
    public StopBits StopBits;
    public FlowControlMode FlowControl;
    public int Timeout;
    public int Flags;
}

public sealed class PortRegistry
{
    private static readonly Dictionary<string, VirtualPortRequest> ports = new Dictionary<string, VirtualPortRequest>();

    public void CreatePort(VirtualPortRequest request)
    {
        lock (ports)
        {
            ports[request.PortName] = request;
        }
    }

    public void RemovePort(string portName)
    {
        lock (ports)
        {
            ports.Remove(portName);
        }
    }
}
