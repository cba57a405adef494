namespace App.Firewall
{
    internal sealed partial class ServerManager
    {
        /// <summary>
        /// Shows a device's error and then closes its window (ShowDeviceError). The other copy of the
        /// hub (ServerMessageHandler's DeviceWindowCloser) does the same: the message first, then the
        /// close, which is skipped when the device has no window.
        /// </summary>
        private sealed class CloseWindowAction
        {
            public string Message;
            public ChatDevice Host;

            internal void CloseWindow()
            {
                MessageBoxes.lgx(this.Message);
                this.Host.DeviceWindow?.Close();
            }
        }

        /// <summary>
        /// Shows a device's window when the protocol client hands the device session back
        /// (ReleaseDevice). The other copy of the hub (ServerMessageHandler.2's DeviceWindowActivator)
        /// does the same: nothing without a window, and a window that would not activate on show is
        /// prepared first.
        /// </summary>
        private sealed class DeviceWindowShower
        {
            public ChatDevice Device;

            internal void Execute()
            {
                if (this.Device.DeviceWindow == null)
                    return;
                if (!this.Device.DeviceWindow.ShowActivated)
                    PasswordValidator.PrepareWindow(this.Device.DeviceWindow);
                this.Device.DeviceWindow.Show();
            }
        }

        /// <summary>
        /// Brings up the open window of a device found by machine and user name (RequestRemoteSession
        /// without a session id). It is the session-id branch's DeviceWindowUpdater without the
        /// session to attach.
        /// </summary>
        private sealed class DeviceWindowOpener
        {
            public ChatDevice OpenDevice;

            internal void Run()
            {
                this.OpenDevice.DeviceWindow.Show();
                this.OpenDevice.DeviceWindow.BringToFront();
            }
        }
    }
}
