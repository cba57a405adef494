using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using App.Views;

internal sealed partial class RemoteUsbViewModel : INotifyPropertyChanged, IDisposable, IDeviceView
{
    /// <summary>
    /// The most devices that may be Mounted at the same time. The check happens when a mount is
    /// requested.
    /// </summary>
    private const int MaxMountedDevices = 4;

    //This is what we use to track the remote vs local connections + list
    ObservableCollection<PortDeviceInfo> _RemoteUSBDevices = new ObservableCollection<PortDeviceInfo>();

    readonly UsbMountTracker _usbaForHire = new UsbMountTracker();

    RelayCommand _mountUnmountCommand;
    RelayCommand _installCommand;
    RelayCommand _uninstallCommand;
    bool _disposed;

    DeviceModel _Device;
    public RemoteUsbViewModel(DeviceModel Device)
    {
        this.Device = Device;

        this.Device.ControlMessageReceived += Device_ControlMessageReceived;
        this.Device.VpnConnectionStateChanged += Device_PropertyChanged;
        this.Device.vpnInitiator.VpnStarted += VpnInitiator_VpnStarted;
    }

    public ObservableCollection<PortDeviceInfo> RemoteUSBDevices
    {
        get => _RemoteUSBDevices;
        set => _RemoteUSBDevices = value;
    }

    PortDeviceInfo _SelectedDevice;
    public PortDeviceInfo SelectedDevice
    {
        get => _SelectedDevice;
        set
        {
            if (_SelectedDevice == value)
                return;

            _SelectedDevice = value;
            OnPropertyChanged(ResourceStrings.Get(739773952));
        }
    }

    public DeviceModel Device { get => _Device; set => _Device = value; }

    /// <summary>
    /// This reads the driver flag on every access, so it reflects installs done outside this view
    /// model once a property-change is raised.
    /// </summary>
    public bool IsUECInstalled => UsbDeviceNative.ReadServiceFlag();

    /// <summary>
    /// Updating needs the driver installed, a registry value below 2 and an OS major version of 10
    /// or higher. For example, version 1 on major 10 qualifies, and version 2 does not.
    /// </summary>
    public bool CanUECBeUpdated => UsbDeviceNative.ReadServiceFlag() && UsbDeviceNative.GetRegistryValue() < 2 && OsVersionInfo2.GetMajorVersion() >= 10;

    public bool CanUECBeUsed => UsbDeviceNative.ShouldUseService();

    public bool IsUECSupportedForOS => Clock.IsUsbSharingSupported();

    /// <summary>
    /// These properties are computed from device status. SetDeviceStatus raises their change
    /// notifications.
    /// </summary>
    public bool ShowConnectionFlow => RemoteUSBDevices.Any(d => d.Status == MountState.Mounted);

    public string OverallStatusDisplay => RemoteUSBDevices.Any(d => d.Status == MountState.Mounted) ? ResourceStrings.Get(739891141) : ResourceStrings.Get(739891157);

    public bool MountUnmountEnumerateAvailable => !RemoteUSBDevices.Any(d => d.Status == MountState.Mounting || d.Status == MountState.Unmounting);

    /// <summary>
    /// This will request the remote computer to update what USB devices are available for sharing
    /// </summary>
    public void RequestPortList()
    {
        // The list is not requested while any device is mounting or unmounting, and not until the
        // sharing driver is installed and the device supports remote USB.
        if (IsUECInstalled && Device.SupportsRemoteUSB && MountUnmountEnumerateAvailable)
            Device.SendControlMessage(RequestKind.USBPortListRequest, null, CommandOptions.None);
    }

    void UpdateRemoteUSBInfo(IEnumerable<PortDeviceInfo> portList)
    {
        // Snapshot the old entries before clearing. The new entries arrive with fresh status, and
        // the old state has to be copied onto them.
        var oldList = RemoteUSBDevices.ToList();
        RemoteUSBDevices.Clear();
        foreach (var usbDevice in portList)
        {
            //$ skip to next iteration if this guy is the 'mass-storage'
            if (usbDevice.Type == UsbDeviceClass.MassStorage)
                continue;

            RemoteUSBDevices.Add(usbDevice);

            //$ carry over any transitional or mounted state from the previous list
            if (oldList.Any(d => d.Status == MountState.Unmounting && d.Equals(usbDevice)))
                SetDeviceStatus(usbDevice, MountState.Unmounting);

            if (oldList.Any( d=> d.Status == MountState.Mounting && d.Equals(usbDevice)))
                SetDeviceStatus(usbDevice, MountState.Mounting);

            if (oldList.Any(d => d.Status == MountState.Mounted && d.Equals(usbDevice)))
                SetDeviceStatus(usbDevice, MountState.Mounted);
        }
    }

    void SetDeviceStatus(PortDeviceInfo usbDevice, MountState status)
    {
        usbDevice.Status = status;

        OnPropertyChanged(ResourceStrings.Get(739891897));
        OnPropertyChanged(ResourceStrings.Get(739891798));
        OnPropertyChanged(ResourceStrings.Get(739891789));
    }
    /// <summary>
    /// This overload takes a section from a remote reply and resolves it to the listed device.
    /// </summary>
    void SetDeviceStatus(Section PortInfo, MountState status)
    {
        // A reply is matched to a listed device by port, by controller or hub, and by the device
        // type compared with the section's Count. If nothing matches, the event is only logged and
        // no status changes.
        var foundDevice = RemoteUSBDevices.FirstOrDefault(d => d.USBPortInfo.GetPort() == PortInfo.Header.Port && d.USBPortInfo.GetControllerOrHub() == PortInfo.Header.ControllerOrHub && (int)d.Type == PortInfo.Count);
        if (foundDevice == null)
        {
            Logger.Warn(string.Format(ResourceStrings.Get(739891734), PortInfo));
            return;
        }

        SetDeviceStatus(foundDevice, status);
    }

    bool IsMountLimitReached()
    {
        return RemoteUSBDevices.Count(d => d.Status == MountState.Mounted) >= MaxMountedDevices;
    }

    /// <summary>
    /// Checks a device the remote agent reports as shared against the local mount state
    /// </summary>
    void ConfirmShare(Section PortInfo)
    {
        // This uses the same three-field match as SetDeviceStatus. An unmatched reply is shown to
        // the user as an error.
        var foundDevice = RemoteUSBDevices.FirstOrDefault(d => d.USBPortInfo.GetPort() == PortInfo.Header.Port && d.USBPortInfo.GetControllerOrHub() == PortInfo.Header.ControllerOrHub && (int)d.Type == PortInfo.Count);
        if (foundDevice == null)
        {
            ShowDeviceError(PortInfo);
            Logger.Warn(ResourceStrings.Get(739891380) + PortFormatter.Describe(PortInfo) + ResourceStrings.Get(739892702));
            return;
        }

        // The remote agent says the device is shared, but it only counts as mounted if the local
        // tracker agrees. Otherwise the remote share is undone so both sides end up unmounted.
        if (_usbaForHire.EnablePort(foundDevice))
        {
            SetDeviceStatus(foundDevice, MountState.Mounted);
        }
        else
        {
            SendUnshareRequest(foundDevice);
            SetDeviceStatus(foundDevice, MountState.Unmounted);
            ShowDeviceError(PortInfo);
            Logger.Warn(ResourceStrings.Get(739891380) + PortFormatter.Describe(PortInfo));
            return;
        }

        Logger.Info(ResourceStrings.Get(739892707) + PortFormatter.Describe(PortInfo));
    }

    /// <summary>
    /// Unmounts the device from the local machine
    /// </summary>
    void UnmountLocalDevice(PortDeviceInfo selectedDevice)
    {
        // The tracker reports whether the unmount succeeded. A failure is only logged, and the
        // caller still sends the unshare request.
        if (_usbaForHire.ClearPortStatus(selectedDevice))
        {
            Logger.Info(string.Format(ResourceStrings.Get(739892639), selectedDevice));
            return;
        }

        Logger.Warn(string.Format(ResourceStrings.Get(739892565), selectedDevice));
    }

    /// <summary>
    /// Unmounts the device locally and tells the remote agent to stop sharing it
    /// </summary>
    void UnmountDevice(PortDeviceInfo selectedDevice)
    {
        // The local unmount comes first, then the remote agent is told to stop sharing, whether or
        // not the local step succeeded.
        UnmountLocalDevice(selectedDevice);
        SendUnshareRequest(selectedDevice);
        Logger.Info(string.Format(ResourceStrings.Get(739892576), selectedDevice));
    }

    /// <summary>
    /// This is the control command used for the user facing mount/unmount selected device button/command.
    /// </summary>
    void MountUnmountSelectedDevice()
    {
        if (SelectedDevice == null)
            return;

        // Mounting and Unmounting fall to the default case and are ignored, so pressing the button
        // again while a request is pending does nothing.
        switch (SelectedDevice.Status)
        {
            case MountState.NotAvailable:
                Logger.Info(string.Format(ResourceStrings.Get(739892529), SelectedDevice));
                return;

            case MountState.Unmounted:
                // The limit counts only devices already Mounted. With four mounted, a fifth mount
                // is refused and a warning is shown.
                if (IsMountLimitReached())
                {
                    Logger.Info(string.Format(ResourceStrings.Get(739892464), SelectedDevice, MaxMountedDevices));
                    ShowMountLimitWarning(SelectedDevice);
                    return;
                }

                //Set UI Waiting Status
                SetDeviceStatus(SelectedDevice, MountState.Mounting);
                SendShareRequest(SelectedDevice);
                return;

            case MountState.Mounted:
                break;

            default:
                return;
        }

        //Set UI Waiting Status
        SetDeviceStatus(SelectedDevice, MountState.Unmounting);
        Task.Factory.StartNew(UnmountDeviceTask, SelectedDevice);
    }

    /// <summary>
    /// Unmounts all shared devices on a background task
    /// </summary>
    void UnmountAllMachineDevicesInBackground()
    {
        Task.Factory.StartNew(UnmountAllMachineDevices);
    }

    void UnmountDeviceTask(object device)
    {
        UnmountDevice(device as PortDeviceInfo);
    }

    /// <summary>
    /// Unmounts every shared device
    /// </summary>
    void UnmountAllMachineDevices()
    {
        // The list is copied first, on the UI dispatcher where RemoteUSBDevices is rebuilt, so later
        // changes to RemoteUSBDevices do not affect this pass.
        List<PortDeviceInfo> list = new List<PortDeviceInfo>();
        AppDispatcher.Current().Invoke(new Action(() => list = RemoteUSBDevices.Where(d => d.IsShared).ToList()));
        // Every shared device is marked Unmounting before any unmount starts. This blocks
        // port-list refreshes and new mount clicks for the whole batch.
        list.ForEach(d => SetDeviceStatus(d, MountState.Unmounting));
        list.ForEach(d => UnmountDevice(d));
    }

    //INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    
    #region EventHookups
    void Device_ControlMessageReceived(object sender, ControlMessageReceivedEventArgs e)
    {
        var controlMessage = e.ControlMessage;
        var deviceId       = Device.DeviceID;

        // Replies are accepted from a local connection, or from an agent whose ID matches this
        // device. When the device ID is null on a remote connection, every message is dropped.
        if (Device.IsLocalConnection || deviceId != null && Clock.IdsMatch(controlMessage.MessageHeader.AgentID, deviceId))
            switch (controlMessage.MessageHeader.MessageType)
            {
                case RequestKind.USBPortListReply:
                    HandlePortListReply(controlMessage.Body);
                    break;
                case RequestKind.USBShareReply:
                    HandleShareReply(controlMessage.Body);
                    break;
                case RequestKind.USBUnshareReply:
                    HandleUnshareReply(controlMessage.Body);
                    break;
            }
    }

    void VpnInitiator_VpnStarted(object sender)
    {
        // A new VPN session invalidates the current shares, so everything is unmounted.
        UnmountAllMachineDevicesInBackground();
    }

    void Device_PropertyChanged()
    {
        // A change of the device's VPN connection state unmounts every shared device.
        UnmountAllMachineDevicesInBackground();
    }

    void SendShareRequest(PortDeviceInfo device)
    {
        PortShareRequest request = new PortShareRequest()
        {
            Device = UsbInfoMapper.ToDeviceRecord(device),
        };
        
        Device.SendControlMessage(RequestKind.USBShareRequest, request, CommandOptions.None);
    }

    void SendUnshareRequest(Section device)
    {
        SectionHolder request = new SectionHolder()
        {
            Section = device,
        };

        Device.SendControlMessage(RequestKind.USBUnshareRequest, request, CommandOptions.None);
    }

    void SendUnshareRequest(PortDeviceInfo device)
    {
        SendUnshareRequest(UsbInfoMapper.ToDeviceRecord(device));
    }

    void ShowDeviceError(Section device)
    {
        // This can be called from a background task, so the message box is queued onto the UI
        // dispatcher instead of being shown directly.
        AppDispatcher.Current().BeginInvoke(new Action(() =>
        {
            MessageBoxes.Show(ResourceStrings.Get(739891380) + PortFormatter.Describe(device), ShellApplication.AppTitle, MessageBoxImage.Exclamation);
        }));
    }

    void ShowMountLimitWarning(PortDeviceInfo device)
    {
        // This is queued on the dispatcher so it does not block the command handler.
        AppDispatcher.Current().BeginInvoke(new Action(() =>
        {
            MessageBoxes.Show(string.Format(ResourceStrings.Get(739891267), device.Name, MaxMountedDevices), ShellApplication.AppTitle, MessageBoxImage.Exclamation);
        }));
    }
    #endregion EventHookups

    #region INotifyPropertyChanged_OnPropertyChanged
    protected void OnPropertyChanged(string propertyName)
    {
        // ReSharper disable once InconsistentlySynchronizedField
        if (PropertyChanged != null)
        {
            // ReSharper disable once InconsistentlySynchronizedField
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion

    #region Dispose
    protected void Dispose2(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // The handlers are removed first, so an event arriving during teardown cannot
                // start a second unmount-all. Only the first call does any work.
                Device.vpnInitiator.VpnStarted -= VpnInitiator_VpnStarted;
                Device.VpnConnectionStateChanged -= Device_PropertyChanged;
                Device.ControlMessageReceived -= Device_ControlMessageReceived;
                // Shared devices are released when the view model goes away. This runs in the
                // background, so Dispose returns before the unmounts finish.
                UnmountAllMachineDevicesInBackground();
            }

            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose2(true);
    }
    #endregion

    #region Commands_and_Dependencies
    public ICommand MountUnmountCommand
    {
        get
        {
            if (_mountUnmountCommand == null)
            {
                _mountUnmountCommand = new RelayCommand(param =>
                {
                    MountUnmountSelectedDevice();
                }, param => true);
            }
            return _mountUnmountCommand;
        }
    }
    public ICommand InstallFeatureCommand
    {
        get
        {
            if (_installCommand == null)
            {
                _installCommand = new RelayCommand(param =>
                {
                    if (MessageBoxes.Ask(Device.DeviceWindow, ResourceStrings.Get(739892396), ResourceStrings.Get(739892321), MessageBoxImage.Question, true) != MessageBoxResult.Yes)
                        return;

                    if (!UsbDeviceNative.ReadServiceFlag())
                    {
                        try
                        {
                            var installer = new DriverInstaller();
                            var missingUpdates = installer.GetMissingUpdates();

                            // If any prerequisite update is missing, installation stops and lists
                            // the missing updates instead.
                            if (ArrayHelper.HasItems(missingUpdates))
                            {
                                MessageBoxes.Show(ResourceStrings.Get(739892227) + string.Join(ResourceStrings.Get(739805216), missingUpdates.ToArray()), ResourceStrings.Get(739893220), MessageBoxImage.Hand);
                            }
                            else if (!installer.InstallDriver())
                            {
                                MessageBoxes.Show(ResourceStrings.Get(739893136), ResourceStrings.Get(739893220), MessageBoxImage.Hand);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBoxes.Show(ex.Message, ResourceStrings.Get(739893220), MessageBoxImage.Hand);
                        }
                    }
                    else
                    {
                        MessageBoxes.Show(ResourceStrings.Get(739893152), ResourceStrings.Get(739893220), MessageBoxImage.Hand);
                    }

                    // The three driver-state properties are refreshed after every attempt, whether
                    // it succeeded, failed or threw.
                    OnPropertyChanged(ResourceStrings.Get(739893104));
                    OnPropertyChanged(ResourceStrings.Get(739893093));
                    OnPropertyChanged(ResourceStrings.Get(739893023));
                }, param => true);
            }
            return _installCommand;
        }
    }

    public ICommand UninstallFeatureCommand
    {
        get
        {
            if (_uninstallCommand == null)
            {
                _uninstallCommand = new RelayCommand(param =>
                {
                    if (MessageBoxes.Ask(ResourceStrings.Get(739893042) + Environment.NewLine + ResourceStrings.Get(739892933) + Environment.NewLine + Environment.NewLine + ResourceStrings.Get(739814147), ResourceStrings.Get(739892811), MessageBoxImage.Question, true) != MessageBoxResult.Yes)
                        return;

                    // Uninstall is only attempted when the driver flag says it is installed.
                    // Otherwise the user is told so.
                    if (UsbDeviceNative.ReadServiceFlag())
                    {
                        try
                        {
                            var installer = new DriverInstaller();
                            if (!installer.UninstallDriver())
                            {
                                MessageBoxes.Show(ResourceStrings.Get(739892843), ResourceStrings.Get(739893220), MessageBoxImage.Hand);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBoxes.Show(ex.Message, ResourceStrings.Get(739893220), MessageBoxImage.Hand);
                        }
                    }
                    else
                    {
                        MessageBoxes.Show(ResourceStrings.Get(739892793), ResourceStrings.Get(739893220), MessageBoxImage.Hand);
                    }

                    // These are refreshed the same way as after install, so bound controls re-read
                    // the driver state.
                    OnPropertyChanged(ResourceStrings.Get(739893104));
                    OnPropertyChanged(ResourceStrings.Get(739893093));
                    OnPropertyChanged(ResourceStrings.Get(739893023));
                }, param => true);
            }
            return _uninstallCommand;
        }
    }
    #endregion Commands_and_Dependencies
}
