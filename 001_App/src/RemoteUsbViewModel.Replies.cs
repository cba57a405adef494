using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Views;

// The device's replies to the page's three requests.
internal sealed partial class RemoteUsbViewModel
{
    /// <summary>
    /// The device's port list replaces the listed devices on the UI thread, which owns the list.
    /// </summary>
    void HandlePortListReply(byte[] body)
    {
        List<Package> ports = Serializer.Deserialize<PortListReply>(body).Ports ?? new List<Package>();
        List<PortDeviceInfo> devices = ports.Select(UsbInfoMapper.BuildDeviceInfo).ToList();
        AppDispatcher.Current().BeginInvoke(new Action(() => UpdateRemoteUSBInfo(devices)));
    }

    /// <summary>
    /// The device shares the port: the USB service's list of the devices it shares is opened at the
    /// device's private bridge address, and the port is attached from it (ConfirmShare). If the list
    /// cannot be opened, the share is undone and the user told. This runs on a worker, since starting the
    /// USB service waits for the helper service.
    /// </summary>
    void HandleShareReply(byte[] body)
    {
        Section port = Serializer.Deserialize<SectionHolder>(body).Section;
        Task.Factory.StartNew(() =>
        {
            if (!_usbaForHire.OpenPort(Utilities.FirstAddress(Device.PrivateBridgeIP)))
            {
                ShowDeviceError(port);
                SendUnshareRequest(port);
                return;
            }

            ConfirmShare(port);
        });
    }

    /// <summary>
    /// The device no longer shares the port.
    /// </summary>
    void HandleUnshareReply(byte[] body)
    {
        SetDeviceStatus(Serializer.Deserialize<SectionHolder>(body).Section, MountState.Unmounted);
    }
}
