/*
 * Lists the USB ports that a connected remote device reports and lets the user mount (share) or
 * unmount them, keeping each port's MountState in step with replies from that device. The
 * constructor subscribes to the device's incoming messages, its VPN connection state and its VPN
 * initiator's state. Incoming messages pass a source check and are then dispatched by reply
 * command. A mount moves a port from Unmounted to Mounting and sends a share request; Attached
 * later sets it to Mounted, or to Unmounted on failure. An unmount moves it to Unmounting, then
 * clears local port state and sends an unshare request on a background task. Network changes and
 * disposal unmount every shared port.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using App;

internal sealed partial class RemoteUsbViewModel : INotifyPropertyChanged, IDisposable, IRemoteHost
{
    /// <summary>
    /// The row that MountUnmountCommand acts on.
    /// </summary>
    UsbPortItem _selectedDevice;
    Device _device;
    bool _isDisposed;
    /// <summary>
    /// Rebuilt in place by AddRemoteUSBDevices with Clear and Add, so bindings keep the same
    /// collection instance.
    /// </summary>
    ObservableCollection<UsbPortItem> _remoteUSBDevices = new ObservableCollection<UsbPortItem>();
    /// <summary>
    /// Tracks which ports are enabled locally. Its EnablePort, ClearPortStatus and OpenPort calls
    /// return false on failure, and each caller handles that as an error.
    /// </summary>
    UsbPortSession _partnerStates = new UsbPortSession();

    /// <summary>
    /// Each subscription made here is removed again in ReleaseHandlers when Dispose runs.
    /// </summary>
    public RemoteUsbViewModel(Device dev)
    {
        Device = dev;
        Device.SubscribeDeviceMessageReceived(DeviceMessageReceived);
        Device.SubscribeDeviceVpnConnectionStateChanged(DeviceVpnConnectionStateChanged);
        Device.vpnInitiator.AddStateChanged(VPNNetworkChanged);
    }

    public ObservableCollection<UsbPortItem> RemoteUSBDevices
    {
        get { return _remoteUSBDevices; }
        // The setter raises no PropertyChanged, so a binding keeps showing the old collection if
        // this is replaced.
        set { _remoteUSBDevices = value; }
    }

    public UsbPortItem SelectedDevice
    {
        get { return _selectedDevice; }
        set
        {
            // Assigning the same item again raises no change notification.
            if (_selectedDevice == value)
                return;

            _selectedDevice = value;
            RaisePropertyChanged("SelectedDevice");
        }
    }

    public Device Device
    {
        get { return _device; }
        set { _device = value; }
    }

    public bool IsUECInstalled
    {
        // Queried on every read rather than cached. The install and uninstall commands raise
        // change notifications for it afterwards.
        get { return UecInstaller.IsUECAvailable(); }
    }

    public bool CanUECBeUpdated
    {
        get
        {
            // Example: UEC available, installed version 1 and OS major version 10 gives true.
            // Installed version 2, or OS major version 8, gives false.
            return UecInstaller.IsUECAvailable() && UecInstaller.InstalledUECVersion() < 2 && OsVersionReader.GetMajorVersion() >= 10;
        }
    }

    public bool CanUECBeUsed
    {
        get { return UecInstaller.IsDesktopOrLaterUEC(); }
    }

    public bool IsUECSupportedForOS
    {
        get
        {
            return AddressMatcher.HasMinimumRequiredOs();
        }
    }

    public bool ShowConnectionFlow
    {
        get
        {
            // True as soon as one port is Mounted. An empty list gives false, and
            // OverallStatusDisplay then shows its second string.
            return RemoteUSBDevices.Any(c => (c.Status == MountState.Mounted));
        }
    }

    public string OverallStatusDisplay
    {
        get
        {
            return RemoteUSBDevices.Any(c => c.Status == MountState.Mounted) ?
                StringResolver.Get(1213800754) : StringResolver.Get(1213800706);
        }
    }

    /// <summary>
    /// False while any port is in a transition, and RequestPortList then sends nothing. This keeps
    /// a fresh port list from arriving in the middle of a mount or unmount.
    /// </summary>
    public bool MountUnmountEnumerateAvailable
    {
        get
        {
            // Check, whether there are any devices in Mounting or Unmounting state
            return !RemoteUSBDevices.Any(c => c.Status == MountState.Mounting) &&
                   !RemoteUSBDevices.Any(c => c.Status == MountState.Unmounting);
        }
    }

    /// <summary>
    ///  To refresh device list view, request port list update from the device
    /// </summary>
    public void RequestPortList()
    {
        // If any guard fails, the request is dropped silently. When it is sent, the answer arrives
        // later in DeviceMessageReceived as USBPortListReply.
        if (!IsUECInstalled)
            return;

        if (Device.SupportsRemoteUSB != true)
            return;

        if (!MountUnmountEnumerateAvailable)
            return;

        Device.SendCmTransportMessage(CallOperation.USBPortListRequest, null, SendOptions2.None);
    }


    void AddRemoteUSBDevices(IEnumerable<UsbPortItem> remoteUSBDevices)
    {
        // The old items are copied before Clear so the state of ports that were mounting,
        // unmounting or mounted carries over to the fresh items, matched by Equals. Printers are
        // skipped, so they are never listed or mountable. The three checks run in order and
        // Mounted is checked last, so it wins. Example: a port that was Mounting comes back from
        // the reply and is set to Mounting again, which keeps MountUnmountEnumerateAvailable false
        // until its acknowledgement.
        var existing = RemoteUSBDevices.ToList();
        RemoteUSBDevices.Clear();
        foreach (UsbPortItem rhdd in remoteUSBDevices)
        {
            if (rhdd.Type == DeviceKind.Printer)
            {
                continue;
            }
            RemoteUSBDevices.Add(rhdd);

            if (existing.Any(c => c.Status == MountState.Unmounting && c.Equals(rhdd)))
                SetRemoteUSBDeviceStatus(rhdd, MountState.Unmounting);

            if (existing.Any(c => c.Status == MountState.Mounting && c.Equals(rhdd)))
                SetRemoteUSBDeviceStatus(rhdd, MountState.Mounting);

            // If the device is otherwise mounted, set it to mounted...
            if (existing.Any(c => c.Status == MountState.Mounted && c.Equals(rhdd)))
                SetRemoteUSBDeviceStatus(rhdd, MountState.Mounted);
        }
    }

    /// <summary>
    /// Changes the item passed in and raises notifications for the list, the status text and the
    /// availability flag; ShowConnectionFlow is not among them.
    /// </summary>
    void SetRemoteUSBDeviceStatus(UsbPortItem rhd, MountState state)
    {
        UsbPortItem device = rhd;
        device.Status = state;
        RaisePropertyChanged("RemoteUSBDevices");
        RaisePropertyChanged("OverallStatusDisplay");
        RaisePropertyChanged("MountUnmountEnumerateAvailable");
    }

    void SetRemoteUSBDeviceStatus(PortIdentity port, MountState state)
    {
        // A port matches an item by bus id, port path and device type compared as int. With no
        // match, an error is logged and nothing changes.
        UsbPortItem device = RemoteUSBDevices.FirstOrDefault(rhd => rhd.USBPortInfo.GetBusId() == port.Address.BusId && rhd.USBPortInfo.GetPortPath() == port.Address.PortPath && (int)rhd.Type == port.DeviceType);

        if (device == null)
        {
            Logger.LogError(string.Format(StringResolver.Get(1213815448), port));
            return;
        }
        SetRemoteUSBDeviceStatus(device, state);
    }

    /// <summary>
    /// Should Mount-button be enabled?
    /// </summary>
    /// <returns></returns>
    bool IsMountEnabled()
    {
        // Only Mounted items count. Example: 3 mounted gives 3 < 4, so mounting is allowed; 4
        // mounted blocks it.
        return RemoteUSBDevices.Count(d => d.Status == MountState.Mounted) < 4;
    }

    /// <summary>
    /// Device attachment notification received
    /// </summary>
    /// <param name="port"></param>
    void Attached(PortIdentity port)
    {
        // If no listed item matches the port, an error dialog is queued, the error is logged, and
        // no status changes.
        UsbPortItem rhd = RemoteUSBDevices.FirstOrDefault(c => c.USBPortInfo.GetBusId() == port.Address.BusId && c.USBPortInfo.GetPortPath() == port.Address.PortPath && (int)c.Type == port.DeviceType);

        if (rhd == null)
        {
            NotifyDeviceConfigurationError(port);
            Logger.LogError(StringResolver.Get(1213815875) + PortNameFormatter.Format(port) + StringResolver.Get(1213815504));
            return;
        }
        // If the port cannot be enabled locally, an unshare request is sent back, the item is set
        // to Unmounted and the error is shown.
        if (!_partnerStates.EnablePort(rhd))
        {
            DeMountNetDevice(rhd);
            SetRemoteUSBDeviceStatus(rhd, MountState.Unmounted);
            NotifyDeviceConfigurationError(port);
            Logger.LogError(StringResolver.Get(1213815875) + PortNameFormatter.Format(port));
            return;
        }

        SetRemoteUSBDeviceStatus(rhd, MountState.Mounted);
        Logger.LogInfo(StringResolver.Get(1213815535) + PortNameFormatter.Format(port));
    }

    void ClearPortStatus(UsbPortItem device)
    {
        // The result is only logged. A failure here does not stop UnmountDevice from sending the
        // unshare request.
        if (_partnerStates.ClearPortStatus(device))
        {
            Logger.LogInfo(string.Format(StringResolver.Get(1213815315), device));
            return;
        }
        Logger.LogError(string.Format(StringResolver.Get(1213815381), device));
    }

    /// <summary>
    /// Runs on background tasks. It leaves the item's Status at Unmounting and does not set it to
    /// Unmounted itself.
    /// </summary>
    void UnmountDevice(UsbPortItem device)
    {
        ClearPortStatus(device);
        DeMountNetDevice(device);
        Logger.LogInfo(string.Format(StringResolver.Get(1213815406), device));
    }

    /// <summary>
    /// Mount selected device
    /// </summary>
    void DoSelectedDeviceMountUnmount()
    {
        if (SelectedDevice == null)
            return;

        // Mounting and Unmounting have no case, so clicks during a transition do nothing.
        switch (SelectedDevice.Status)
        {
            case MountState.NotAvailable:
                Logger.LogInfo(string.Format(StringResolver.Get(1213815737), SelectedDevice));
                break;
            case MountState.Unmounted:
                // 4 is maximum number mounted
                if (!IsMountEnabled())
                {
                    Logger.LogInfo(string.Format(StringResolver.Get(1213815806), SelectedDevice, 4));
                    NotifyDeviceConfigurationError(SelectedDevice);
                    break;
                }

                // The status is set to Mounting before the request is sent, so the item is already
                // in transition when a reply arrives.
                SetRemoteUSBDeviceStatus(SelectedDevice, MountState.Mounting);
                SendMountNetDevice(SelectedDevice);
                break;
            case MountState.Mounted:
                SetRemoteUSBDeviceStatus(SelectedDevice, MountState.Unmounting);
                // SelectedDevice is passed as the task state, so the task unmounts the item
                // selected at click time even if the selection changes.
                Task.Factory.StartNew(c => UnmountDevice(c as UsbPortItem), SelectedDevice);
                break;
        }
    }

    // sender: irrelevant
    void DeviceMessageReceived(object sender, DataEventArgs e)
    {
        FrameMessage rxMessage = e.Message;
        // A message is accepted on a local connection, or when the device ID is known and matches
        // the header's source ID. Otherwise it is ignored.
        byte[] aid = Device.DeviceID;

        bool validDevice = Device.IsLocalConnection || (aid != null && AddressMatcher.IsMatchingId(rxMessage.Header.SourceID, aid));
        if (!validDevice)
        {
            return;
        }
        // Only the three reply commands are handled; every other command is ignored.
        switch (rxMessage.Header.Command)
        {
            case CallOperation.USBPortListReply:
                Handle_DevicePortList(rxMessage.Payload);
                break;
            case CallOperation.USBShareReply:
                Handle_MountAck(rxMessage.Payload);
                break;
            case CallOperation.USBUnshareReply:
                Handle_UnMountAck(rxMessage.Payload);
                break;
            default:
                break;
        }
    }


    void SendMountNetDevice(UsbPortItem cd)
    {
        ShareRequest payload = new ShareRequest();
        payload.Port = DeviceInfoMapper2.ToDeviceRecord(cd);

        // Send the new payload to the other device if the connection exists...
        Device.SendCmTransportMessage(CallOperation.USBShareRequest, payload, SendOptions2.None);
    }

    /// <summary>
    /// Used when only a port identity is known, for example after a port conflict in
    /// SharedStateResolver.
    /// </summary>
    void DeMountNetDevice(PortIdentity port)
    {
        UnshareRequest ad = new UnshareRequest();
        ad.Port = port;

        // Send the new payload to the other device if the connection exists...
        Device.SendCmTransportMessage(CallOperation.USBUnshareRequest, ad, SendOptions2.None);
    }

    void DeMountNetDevice(UsbPortItem cd)
    {
        DeMountNetDevice(DeviceInfoMapper2.ToDeviceRecord(cd));
    }

    void NotifyDeviceConfigurationError(PortIdentity port)
    {
        // BeginInvoke queues the dialog on the UI dispatcher, so callers on background threads do
        // not block and the dialog appears later.
        DesktopApplication.GetDispatcher().BeginInvoke(new Action(delegate
        {
            MessageBoxes.ShowWithIcon(StringResolver.Get(1213815875) + PortNameFormatter.Format(port), ShellApplication.AppTitle, MessageBoxImage.Exclamation, false);
        }));
    }

    void NotifyDeviceConfigurationError(UsbPortItem dev)
    {
        DesktopApplication.GetDispatcher().BeginInvoke(new Action(delegate
        {
            // The text is formatted with the device name and the mount limit of 4.
            MessageBoxes.ShowWithIcon(string.Format(StringResolver.Get(1213816212), dev.Name, 4), ShellApplication.AppTitle, MessageBoxImage.Exclamation, false);
        }));
    }

    ICommand _mountUnmountCommand;
    public ICommand MountUnmountCommand
    {
        get
        {
            // Created once on first read. Can-execute is always true, so the button stays enabled
            // and the limit checks happen inside the action.
            if (_mountUnmountCommand == null)
                _mountUnmountCommand = new RelayCommand(param => DoMountUnmount(param), param => true);
            return _mountUnmountCommand;
        }
    }

    ICommand _installationClickCommand;
    /// <summary>
    /// To install USBE component
    /// </summary>
    public ICommand InstallFeatureCommand
    {
        get
        {
            if (_installationClickCommand == null)
            {
                _installationClickCommand = new RelayCommand(
                   param =>
                   {
                       // Returns unless the user answers Yes. If UEC is missing, missing
                       // components are reported first, and the installer runs only when none are
                       // missing. Exceptions are shown as a dialog. In every path past the prompt,
                       // three properties are raised afterwards so bindings query the installer
                       // state again.
                       if (MessageBoxes.ShowYesNoCancel(Device.DeviceWindow, StringResolver.Get(1213815263), StringResolver.Get(1213815274), MessageBoxImage.Question, true) != MessageBoxResult.Yes)
                           return;

                       if (!UecInstaller.IsUECAvailable())
                       {
                           try
                           {
                               ElevatedRunner installer = new ElevatedRunner();
                               List<string> installationFailureComponents = installer.GetMissingComponents();

                               if (CollectionUtil.HasItems(installationFailureComponents))
                                   MessageBoxes.ShowWithIcon(String.Concat(StringResolver.Get(1213815048), String.Join(",", installationFailureComponents.ToArray())), StringResolver.Get(1213815143), MessageBoxImage.Hand, false);
                               else
                               {
                                   if (!installer.RunFirstTool())
                                       MessageBoxes.ShowWithIcon(StringResolver.Get(1213814427), StringResolver.Get(1213815143), MessageBoxImage.Hand, false);
                               }
                           }
                           catch (Exception e)
                           {
                               MessageBoxes.ShowWithIcon(e.Message, StringResolver.Get(1213815143), MessageBoxImage.Hand, false);
                           }
                       }
                       else
                       {
                           MessageBoxes.ShowWithIcon(StringResolver.Get(1213814443), StringResolver.Get(1213815143), MessageBoxImage.Hand, false);
                       }

                       RaisePropertyChanged("IsUECInstalled");
                       RaisePropertyChanged("CanUECBeUpdated");
                       RaisePropertyChanged("CanUECBeUsed");
                   },
                   param => true
                   );
            }
            return _installationClickCommand;
        }
    }

    ICommand _removalClickCommand;
    /// <summary>
    /// To uninstall USBE component
    /// </summary>
    public ICommand UninstallFeatureCommand
    {
        get
        {
            if (_removalClickCommand == null)
            {
                _removalClickCommand = new RelayCommand(
                   param =>
                   {
                       // Mirrors installation: confirm first, run the second tool only when UEC is
                       // available, show any failure, then refresh the same three properties.
                       if (MessageBoxes.ShowYesNoCancel(StringResolver.Get(1213814329) + Environment.NewLine +
                           StringResolver.Get(1213814342) + Environment.NewLine + Environment.NewLine + StringResolver.Get(1213814720), StringResolver.Get(1213814758), MessageBoxImage.Question, true, StringResolver.Get(1213849276), StringResolver.Get(1213849270)) != MessageBoxResult.Yes)
                           return;

                       if (UecInstaller.IsUECAvailable())
                       {
                           try
                           {
                               ElevatedRunner installer = new ElevatedRunner();

                               if (!installer.RunSecondTool())
                                   MessageBoxes.ShowWithIcon(StringResolver.Get(1213814534), StringResolver.Get(1213815143), MessageBoxImage.Hand, false);
                           }
                           catch (Exception e)
                           {
                               MessageBoxes.ShowWithIcon(e.Message, StringResolver.Get(1213815143), MessageBoxImage.Hand, false);
                           }
                       }
                       else
                       {
                           MessageBoxes.ShowWithIcon(StringResolver.Get(1213814608), StringResolver.Get(1213815143), MessageBoxImage.Hand, false);
                       }

                       RaisePropertyChanged("IsUECInstalled");
                       RaisePropertyChanged("CanUECBeUpdated");
                       RaisePropertyChanged("CanUECBeUsed");

                   },
                   param => true
                   );
            }
            return _removalClickCommand;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string prop)
    {
        // With no subscribers, nothing is raised.
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(prop));
    }

    /// <summary>
    /// Only the first call does any work. With disposing false, it only sets the flag. Handlers are
    /// removed before DoUnMountAll, which returns at once while its unmounts continue on a task
    /// after Dispose has returned.
    /// </summary>
    protected void ReleaseHandlers(bool disposing)
    {
        if (!_isDisposed)
        {
            if (disposing)
            {
                Device.vpnInitiator.RemoveStateChanged(VPNNetworkChanged);
                Device.UnsubscribeDeviceVpnConnectionStateChanged(DeviceVpnConnectionStateChanged);
                Device.UnsubscribeDeviceMessageReceived(DeviceMessageReceived);
                DoUnMountAll();
            }

            _isDisposed = true;
        }
    }

    public void Dispose()
    {
        ReleaseHandlers(true);
    }

    void DoMountUnmount(object ignore)
    {
        DoSelectedDeviceMountUnmount();
    }

    void DoUnMountAll()
    {
        Task.Factory.StartNew(() =>
        {
            // The list is copied on the UI dispatcher, where the collection is rebuilt.
            List<UsbPortItem> matches = new List<UsbPortItem>();
            // Invoke runs synchronously on the dispatcher, so the copy is finished before the task
            // goes on. Items are picked by IsShared, not by Status. With nothing shared, nothing
            // happens.
            DesktopApplication.GetDispatcher().Invoke(new Action(() => matches = RemoteUSBDevices.Where(c => c.IsShared).ToList()));
            // Every item is first marked Unmounting, and then each is unmounted in turn on this
            // task thread.
            matches.ForEach(c => SetRemoteUSBDeviceStatus(c, MountState.Unmounting));
            matches.ForEach(UnmountDevice);
        });
    }

    /// <summary>
    /// Any VPN initiator state change unmounts all shared ports, whatever the new state is.
    /// </summary>
    void VPNNetworkChanged(object state)
    {
        DoUnMountAll();
    }

    /// <summary>
    /// Any connection state change also unmounts all shared ports.
    /// </summary>
    void DeviceVpnConnectionStateChanged()
    {
        DoUnMountAll();
    }

    /// <summary>
    /// Carries the owner and a device list so ApplyDeviceList can be passed as a delegate that
    /// rebuilds the list through AddRemoteUSBDevices.
    /// </summary>
    private sealed class DeviceListUpdate
    {
        public RemoteUsbViewModel owner;
        public IEnumerable<UsbPortItem> devices;

        internal void ApplyDeviceList()
        {
            owner.AddRemoteUSBDevices(devices);
        }
    }

    /// <summary>
    /// Checks a share reply against the local session. OpenPort is called with the primary value of
    /// the device's private bridge IP. On failure, a conflict dialog is queued and an unshare
    /// request is sent for the port without changing its status. On success, Attached finishes the
    /// mount.
    /// </summary>
    private sealed class SharedStateResolver
    {
        public RemoteUsbViewModel owner;
        public ShareInfo info;

        internal void ResolveSharedState()
        {
            if (!owner._partnerStates.OpenPort(Helpers.GetPrimaryValue(owner.Device.DeviceInfo.PrivateBridgeIP)))
            {
                DesktopApplication.GetDispatcher().BeginInvoke(new Action(ShowConflictMessage));
                owner.DeMountNetDevice(info.Port);
                return;
            }
            owner.Attached(info.Port);
        }

        internal void ShowConflictMessage()
        {
            MessageBoxes.ShowWithIcon(StringResolver.Get(1213816317) + PortNameFormatter.Format(info.Port), ShellApplication.AppTitle, MessageBoxImage.Hand, false);
        }
    }
}
