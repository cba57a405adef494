using System.Collections.Generic;

internal sealed partial class DeviceListEventArgs
{
    /// <summary>An event that carries no devices: its list is empty.</summary>
    public DeviceListEventArgs() : this(new List<Camera>())
    {
    }
}
