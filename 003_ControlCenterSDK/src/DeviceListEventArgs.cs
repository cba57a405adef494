using System;
using System.Collections.Generic;

internal sealed partial class DeviceListEventArgs : EventArgs
{
    /// <summary>
    /// The list is kept as passed in, not copied, so later changes by the caller show through
    /// GetDevices.
    /// </summary>
    private readonly List<Camera> _listCamera;

    public DeviceListEventArgs(List<Camera> cameras)
    {
        this._listCamera = cameras;
    }

    /// <summary>
    /// Shared instance for events that carry no device list.
    /// </summary>
    public static readonly DeviceListEventArgs Empty = new DeviceListEventArgs();

    public List<Camera> GetDevices()
    {
        return this._listCamera;
    }
}
