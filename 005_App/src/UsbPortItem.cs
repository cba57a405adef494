/*
 * Wraps one USB port entry for data binding. It holds the port details, a display name, a mount
 * state and a device class, and derives display text, a link label and flags from the mount state.
 * Setting Status raises several PropertyChanged notifications and then calls the separate status
 * handlers registered through AddStatusHandler. Equality and hashing use only the port details and
 * the device class.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using App.Views;
using DeviceKind = App.Views.UsbDeviceClass;
using PortDetails = UsbPortInfo;

internal sealed class UsbPortItem : INotifyPropertyChanged, IEquatable<UsbPortItem>
{
    /// <summary>
    /// Field initializers, including status starting as Unmounted and the type table, run before
    /// this body, so passing Unmounted raises nothing.
    /// </summary>
    public UsbPortItem(PortDetails portInfo, string portName, MountState mountState, DeviceKind deviceKind)
    {
        USBPortInfo = portInfo;
        Name = portName;
        Status = mountState;
        Type = deviceKind;
    }

    public PortDetails USBPortInfo { get; set; }

    public string Name
    {
        get => name;
        set
        {
            // Skips the notification when the new name has the same contents as the old one.
            if (name == value) return;
            name = value;
            OnPropertyChanged(StringResolver.fgm(1213833044));
        }
    }

    public MountState Status
    {
        get => status;
        set
        {
            // Unchanged states return early, so neither the notifications nor the status handlers
            // fire on repeated assignments.
            if (status == value) return;
            status = value;
            OnPropertyChanged(StringResolver.fgm(1213856730));
            OnPropertyChanged(StringResolver.fgm(1213800916));
            OnPropertyChanged(StringResolver.fgm(1213800903));
            OnPropertyChanged(StringResolver.fgm(1213800950));
            // The separate status handlers run only after all four property notifications have
            // been raised.
            statusChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public DeviceKind Type
    {
        get => type;
        // Unlike Name and Status, assigning the device class raises no change notification.
        set => type = value;
    }

    /// <summary>
    /// True while unmounting too, so a port counts as shared until it reaches Unmounted.
    /// </summary>
    public bool IsShared => Status == MountState.Mounted || Status == MountState.Unmounting;

    public string StatusLink
    {
        get
        {
            if (Status == MountState.Unmounted) return StringResolver.fgm(1213800728);
            if (Status == MountState.Mounted) return StringResolver.fgm(1213800716);
            // Mounting and Unmounting get an empty label, matching IsStatusLinkEnabled being false
            // for them.
            return String.Empty;
        }
    }

    public bool IsStatusLinkEnabled => Status == MountState.Unmounted || Status == MountState.Mounted;

    public string StatusText
    {
        get
        {
            return Status switch
            {
                MountState.Unmounted => StringResolver.fgm(1213800706),
                MountState.Mounted => StringResolver.fgm(1213800754),
                MountState.Mounting => StringResolver.fgm(1213800736),
                MountState.Unmounting => StringResolver.fgm(1213800786),
                _ => StringResolver.fgm(1213800830),
            };
        }
    }

    public string TypeText
    {
        get
        {
            // Device classes without a table entry fall back to a default text instead of throwing
            // on lookup.
            if (!TypeTable.ContainsKey(Type)) return StringResolver.fgm(1213800810);
            return TypeTable[Type];
        }
    }

    public void AddStatusHandler(EventHandler handler)
    {
        EventHandler? eventHandlerNotNull = statusChanged;
        EventHandler? eventHandler;
        // Lock-free add: builds a combined copy of the current list and swaps it in only if no
        // other thread changed the field meanwhile; otherwise it retries with the value
        // CompareExchange returned.
        do
        {
            eventHandler = eventHandlerNotNull;
            EventHandler? newEventHandler = (EventHandler?)Delegate.Combine(eventHandler, handler);
            eventHandlerNotNull = System.Threading.Interlocked.CompareExchange(ref statusChanged, newEventHandler, eventHandler);
        }
        while (eventHandlerNotNull != eventHandler);
    }

    public void RemoveStatusHandler(EventHandler handler)
    {
        EventHandler? eventHandlerNotNull = statusChanged;
        EventHandler? eventHandler;
        do
        {
            eventHandler = eventHandlerNotNull;
            // Removing a handler that is not in the list leaves the list unchanged, and removing
            // the last handler leaves the field null.
            EventHandler? newEventHandler = (EventHandler?)Delegate.Remove(eventHandler, handler);
            eventHandlerNotNull = System.Threading.Interlocked.CompareExchange(ref statusChanged, newEventHandler, eventHandler);
        }
        while (eventHandlerNotNull != eventHandler);
    }

    /// <summary>
    /// Built once per instance; maps each listed device class to its display text for TypeText.
    /// </summary>
    private Dictionary<DeviceKind, string> TypeTable = new()
    {
        { DeviceKind.Device, StringResolver.fgm(1213832380) },
        { DeviceKind.Audio, StringResolver.fgm(1213801242) },
        { DeviceKind.CommunicationsAndCDCControl, StringResolver.fgm(1213801230) },
        { DeviceKind.HID, StringResolver.fgm(1213801253) },
        { DeviceKind.Physical, StringResolver.fgm(1213801286) },
        { DeviceKind.Image, StringResolver.fgm(1213801335) },
        { DeviceKind.Printer, StringResolver.fgm(1213801323) },
        { DeviceKind.MassStorage, StringResolver.fgm(1213800601) },
        { DeviceKind.Hub, StringResolver.fgm(1213800586) },
        { DeviceKind.CDCData, StringResolver.fgm(1213800636) },
        { DeviceKind.SmartCard, StringResolver.fgm(1213800621) },
        { DeviceKind.ContentSecurity, StringResolver.fgm(1213800668) },
        { DeviceKind.Video, StringResolver.fgm(1213800645) },
        { DeviceKind.PersonalHealthcare, StringResolver.fgm(1213800697) },
        { DeviceKind.AudioVideoDevice, StringResolver.fgm(1213800675) },
        { DeviceKind.BillboardDevice, StringResolver.fgm(1213800458) },
        { DeviceKind.USBTypeCBridge, StringResolver.fgm(1213800489) },
        { DeviceKind.DiagnosticDevice, StringResolver.fgm(1213800527) },
        { DeviceKind.WirelessController, StringResolver.fgm(1213800567) },
        { DeviceKind.Miscellaneous, StringResolver.fgm(1213800857) },
        { DeviceKind.ApplicationSpecific, StringResolver.fgm(1213800837) },
        { DeviceKind.VendorSpecific, StringResolver.fgm(1213800878) },
    };
    public event PropertyChangedEventHandler? PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private string? name;
    private MountState status = MountState.Unmounted;
    private DeviceKind type;
    private EventHandler? statusChanged;

    public override bool Equals(object? obj)
    {
        return Equals(obj as UsbPortItem);
    }

    /// <summary>
    /// Name and Status are ignored, so the same port with the same class compares equal whether
    /// Mounted or Unmounted.
    /// </summary>
    public bool Equals(UsbPortItem? other)
    {
        return other is not null && EqualityComparer<PortDetails>.Default.Equals(USBPortInfo, other.USBPortInfo) && Type == other.Type;
    }

    public override int GetHashCode()
    {
        // Mixes the same two fields that Equals compares, so equal items get equal hash codes.
        return (897813423 + EqualityComparer<PortDetails>.Default.GetHashCode(USBPortInfo)) * -1521134295 + Type.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format(StringResolver.fgm(1213816465), Name, USBPortInfo);
    }
}
