using System.ComponentModel;

namespace App.Firewall
{
    /// <summary>
    /// The part of the server hub that no file held: the state its other parts share. The main window
    /// subscribes to StatusEvents; the dispatcher (ServerManager.4) and the session part (ServerManager.5)
    /// raise it.
    /// </summary>
    internal sealed partial class ServerManager
    {
        private PropertyChangedEventHandler propertyChanged;

        public event NotificationHandler StatusEvents;
    }
}
