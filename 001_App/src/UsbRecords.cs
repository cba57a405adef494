// The remote USB page's names for 005's classes: a listed device is 005's UsbPortItem, the mount tracker
// on u2ec_32.dll is 005's UsbPortSession.
global using PortDeviceInfo = UsbPortItem;
global using UsbMountTracker = UsbPortSession;

using System.Collections.Generic;

// The records of the remote USB page (RemoteUsbViewModel) and its mapper (UsbInfoMapper), with the field
// numbers in the order in which the mapper reads and writes them.

/// <summary>
/// The two keys the device gives a USB port, in the order the records carry them. The page compares
/// them as the port and its controller or hub, the mount tracker as the port key and the device key it
/// finds in the USB service's list, the mapper copies them as jta and jtb. Equal keys make equal ports,
/// which UsbPortItem's equality (a refreshed list keeps the states of the devices it had) rests on.
/// </summary>
internal readonly struct UsbPortInfo
{
    private readonly string port;
    private readonly string controllerOrHub;

    public UsbPortInfo(string port, string controllerOrHub)
    {
        this.port = port;
        this.controllerOrHub = controllerOrHub;
    }

    public string GetPort() => port;

    public string GetControllerOrHub() => controllerOrHub;

    public string GetPortKey() => port;

    public string GetDeviceKey() => controllerOrHub;

    public string jta() => port;

    public string jtb() => controllerOrHub;

    public override string ToString() => port + ", " + controllerOrHub;
}

/// <summary>The port's two keys as a record carries them (see <see cref="UsbPortInfo"/>).</summary>
[BinaryContract]
internal struct SectionHeader
{
    [FieldId(0)]
    public string hjv;
    [FieldId(1)]
    public string hjw;

    public string Port => hjv;

    public string ControllerOrHub => hjw;
}

/// <summary>
/// A USB port of the device: its keys, the name of the device in it and the device's USB class code
/// (Count).
/// </summary>
[BinaryContract]
internal struct Section
{
    [FieldId(0)]
    public SectionHeader Header;
    [FieldId(1)]
    public string Title;
    [FieldId(2)]
    public int Count;

    public override string ToString() => PortFormatter.Describe(this);
}

/// <summary>
/// The state the device gives a port in its port list: a device that is free to share (Disconnected)
/// or connected shows as Unmounted, one that is unavailable as NotAvailable.
/// </summary>
internal enum PortConnectionStatus
{
    Disconnected,
    Connected,
    Unavailable,
}

/// <summary>One entry of the device's port list: the port and its state.</summary>
[BinaryContract]
internal struct Package
{
    [FieldId(0)]
    public Section Header;
    [FieldId(1)]
    public PortConnectionStatus Body;
}

/// <summary>The reply to USBPortListRequest: the device's USB ports.</summary>
[BinaryContract]
internal struct PortListReply
{
    [FieldId(0)]
    public List<Package> Ports;
}

/// <summary>USBShareRequest: the port whose device the device is to share.</summary>
[BinaryContract]
internal struct PortShareRequest
{
    [FieldId(0)]
    public Section Device;
}

/// <summary>
/// One port: USBUnshareRequest, and the replies to USBShareRequest and USBUnshareRequest, which name the
/// port they answer for.
/// </summary>
[BinaryContract]
internal struct SectionHolder
{
    [FieldId(0)]
    public Section Section;
}

/// <summary>The text that names a port in the page's log lines and messages.</summary>
internal static class PortFormatter
{
    public static string Describe(Section section)
    {
        return string.Format("{0} ({1}, {2})", section.Title, section.Header.Port, section.Header.ControllerOrHub);
    }
}
