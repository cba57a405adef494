namespace App.Views
{
    /// <summary>
    /// Knows which device session's window holds the keyboard focus: the device window's focus timer
    /// reports each gain and loss once per transition.
    /// </summary>
    internal sealed class PresenceService
    {
        private static readonly PresenceService instance = new PresenceService();
        private readonly object sync = new object();
        private DeviceModel focusedDevice;

        public static PresenceService GetInstance()
        {
            return instance;
        }

        public DeviceModel FocusedDevice
        {
            get { lock (sync) return focusedDevice; }
        }

        public void NotifyFocusGained(DeviceModel device)
        {
            lock (sync)
                focusedDevice = device;
        }

        /// <summary>
        /// A loss reported by a window that no longer holds the focus leaves the current holder alone.
        /// </summary>
        public void NotifyFocusLost(DeviceModel device)
        {
            lock (sync)
            {
                if (focusedDevice == device)
                    focusedDevice = null;
            }
        }
    }
}
