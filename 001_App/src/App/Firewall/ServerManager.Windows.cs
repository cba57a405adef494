using System.Windows;

namespace App.Firewall
{
    internal sealed partial class ServerManager
    {
        /// <summary>
        /// Shows a device's error and then closes its window (ShowDeviceError): the message first, then the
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

        /// <summary>
        /// Opens the window of a device session that starts (GetDirectoryItem): the tree's device with the
        /// id the server names gets a session (ChatDevice) and a window on the page its remote-session
        /// request asked for, which RequestRemoteSession keeps under the device's GUID (a device without
        /// one opens on the first page kind). The request carries no record, so the device's record is
        /// not updated. When the tree holds no such device no window is made and Window stays null. The
        /// session makes its tools before the window is built on them.
        /// </summary>
        private sealed class CreateDeviceWindowAction
        {
            public ServerManager Owner;
            public DeviceInfo Info;
            public ChatDevice Window;

            internal void CreateDeviceWindow()
            {
                DeviceViewModel device = this.Owner.FindDevice(this.Info.DeviceId);
                if (device != null)
                {
                    this.Window = new ChatDevice(this.Owner, device.DeviceInfo);
                    SessionKey page;
                    // Connect VPN asks for the VPN page: the window starts the VPN client once connected.
                    this.Window.VPNSetupFlag = this.Owner.sessionCache.TryGetValue(this.Window.DeviceID, out page) && page == SessionKey.Vpn;
                    this.Window.CreateTools();
                    this.Window.DeviceWindow = new App.Views.DeviceWindow(this.Owner, this.Window, page);
                }
            }
        }

        /// <summary>
        /// Asks the user to edit a sign-in name (ScheduleCredentialUpdate): the text prompt offers the name,
        /// with the description as its message. OK signs in again under the edited name, as ApplyPassword
        /// does with a new password; cancelling resets the account, as the account prompt's cancel does
        /// (ShowAddAccountWindow).
        /// </summary>
        private sealed class EditNameDialogAction
        {
            public ServerManager Owner;
            public string Name;
            public string Description;

            internal void EditName()
            {
                App.Views.InputDialog dialog = new App.Views.InputDialog();
                dialog.HostView.InputTextValue = this.Name;
                dialog.HostView.PromptMessage = this.Description;
                dialog.ShowDialog();
                // A dialog closed without a result counts as cancelled.
                if (dialog.FinalResult == true)
                {
                    this.Owner.UserName = dialog.HostView.InputTextValue;
                    this.Owner.ConnectWithStoredCredentials();
                    return;
                }
                this.Owner.ResetAccount();
            }
        }

        /// <summary>
        /// Shows a message of the sign-in (ScheduleMessage) at the head of the password change dialog.
        /// </summary>
        private sealed class InfoMessageDialog
        {
            public string InformationMessage;

            internal void ShowInformation()
            {
                // Queued on the UI thread; ShowDialog waits until the dialog is closed.
                PasswordDialog dialog = new PasswordDialog();
                dialog.passwordBox.InformationMessage = this.InformationMessage;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Takes a domain's details on the UI thread (ScheduleServerSync), as the dispatcher does with a
        /// DomainInfo reply.
        /// </summary>
        private sealed class ReplaceDomainAction
        {
            public ServerManager Owner;
            public DomainInfo Source;

            internal void ReplaceDomain()
            {
                this.Owner.ApplyDomainInfo(this.Source);
            }
        }

        /// <summary>
        /// A folder changed (ScheduleFolderUpdate): the directory is asked for again, as after a new group
        /// (AddAccountGroupHandler); FolderChange carries no field to apply.
        /// </summary>
        private sealed class FolderUpdateAction
        {
            public FolderChange Folder;

            internal void Apply()
            {
                MainApplication.Manager.RequestRefresh();
            }
        }

        /// <summary>
        /// Lists the events the server logged for a connection on the connection details page
        /// (ScheduleStatusUpdate): the reply goes to the view model of the page in filterPanel's place,
        /// which takes the events through HandleLogsResponse.
        /// </summary>
        private sealed class RefreshTreeAction
        {
            public StatusUpdate Client;

            internal void RefreshTree()
            {
                MainApplication.MainWindow.filterPanel.GetViewModel().HandleLogsResponse(this.Client.GetEvents());
            }
        }
    }
}
