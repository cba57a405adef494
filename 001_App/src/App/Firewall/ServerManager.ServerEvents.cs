using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using App.Management;
using System.Windows.Data;
using System.Windows.Threading;
using LocalizationResources;
namespace App.Firewall
{
    internal sealed partial class ServerManager : INotifyPropertyChanged, IRemoteSessionHost, IServerSession
    {
        /// <summary>
        /// Records an error only while the protocol is neither connected nor connecting.
        /// </summary>
        public void SetLastServerError(string errorMessage)
        {
            // Only stored while no session is up or being set up, so an error report can't
            // overwrite state during an active or pending connection.
            if (!ServerProtocol.IsConnected && ServerProtocol.ConnectionStatus != ConnectionStatus.Connecting)
                LastServerError = errorMessage;
        }
        public void ScheduleDisconnectCheck()
        {
            Dispatcher dispatcher = Dispatcher2.GetDispatcher();
            // Queued without waiting for the UI thread.
            dispatcher.BeginInvoke(new Action(DisconnectAfterCheck));
        }
        public void ScheduleSignInCheck()
        {
            Dispatcher dispatcher = Dispatcher2.GetDispatcher();
            dispatcher.BeginInvoke(new Action(NotifySignedOut));
        }
        public void OnServerResult(ServerResult result, int accountId)
        {
            // A UI refresh happens only when the connection was started interactively.
            if (protocolClient.IsLastConnectionInteractive)
            {
                InvokeRefreshUi();
            }
            // Invoke, not BeginInvoke: settings are applied on the UI thread before any result
            // below is handled.
            Dispatcher2.GetDispatcher().Invoke(new Action(OnLoadRequested));
            switch (result)
            {
                // Full and limited success both complete sign-in.
                case ServerResult.Success:
                case ServerResult.SuccessLimited:
                    CompleteSignIn(accountId);
                    return;
                case ServerResult.ErrorNoLicensesAvailable:
                    LastServerError = Resources2.GetString(884113046);
                    return;
                case ServerResult.ErrorServerMessage:
                    ScheduleMessage(Resources2.GetString(884111771));
                    return;
                case ServerResult.ErrorAdminSignin:
                    LastServerError = Resources2.GetString(884113034);
                    return;
                case ServerResult.ErrorAdminLockout:
                    LastServerError = Resources2.GetString(884111633);
                    return;
                case ServerResult.ErrorInvalidMasterKey:
                    LastServerError = Resources2.GetString(884111618);
                    return;
                case ServerResult.ErrorDatabase:
                    LastServerError = Resources2.GetString(884111584);
                    return;
                case ServerResult.ErrorInvalidVersion:
                    ScheduleMessage(ErrorFormatter.GetText() + Resources2.GetString(884111574));
                    return;
                case ServerResult.ErrorInvalidAdminKey:
                    // The account id is kept so the dialog's outcome refers to it.
                    AccountID = accountId;
                    ScheduleAccountDialog();
                    return;
                case ServerResult.ErrorNoPrivilegeAdmin:
                    LastServerError = Resources2.GetString(884111505);
                    return;
                case ServerResult.ErrorTimeout:
                    // The account is reset before the error text is set. The network-limited
                    // notice runs synchronously afterwards.
                    ResetAccount();
                    LastServerError = Resources2.GetString(884111475);
                    Dispatcher2.GetDispatcher().Invoke(new Action(DelegateCache.Instance.NotifyNetworkLimited));
                    return;
                default:
                    LastServerError = Resources2.GetString(884112903);
                    return;
            }
        }
        /// <summary>
        /// AccountID is set before ResetConnection is queued and users are requested. SignedIn and
        /// AccessServerValidated are set last. WaitForAccessAndCheckUpdates reads
        /// AccessServerValidated.
        /// </summary>
        public void CompleteSignIn(int accountID)
        {
            AccountID = accountID;
            Dispatcher dispatcher = Dispatcher2.GetDispatcher();
            dispatcher.BeginInvoke(new Action(ResetConnection));
            RequestDomainUsers();
            SignedIn = true;
            AccessServerValidated = true;
        }
        private void ScheduleAccountDialog()
        {
            Dispatcher dispatcher = Dispatcher2.GetDispatcher();
            dispatcher.BeginInvoke(new Action(ShowAddAccountWindow));
        }
        private void ScheduleCredentialUpdate(string name, string description)
        {
            EditNameDialogAction action = new EditNameDialogAction();
            action.Owner = this;
            action.Name = name;
            action.Description = description;
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(action.EditName));
        }
        /// <summary>
        /// The session states the dispatcher's SessionState case does not handle itself: where the server
        /// asks for a new password (ServerMessage), the password change dialog opens (ScheduleMessage).
        /// </summary>
        public void HandleSessionState(SessionStatus result)
        {
            switch (result)
            {
                case SessionStatus.PasswordChanged:
                    // Reuses the account id stored by an earlier sign-in.
                    CompleteSignIn(AccountID);
                    break;
                case SessionStatus.ServerMessage:
                    ScheduleMessage(Resources2.GetString(884111771));
                    break;
                case SessionStatus.VersionMismatch:
                    ScheduleMessage(ErrorFormatter.GetText() + Resources2.GetString(884111574));
                    break;
                case SessionStatus.AdminSignedIn:
                    LastServerError = Resources2.GetString(884111782);
                    break;
                case SessionStatus.Error:
                    LastServerError = Resources2.GetString(884111465);
                    break;
            }
        }
        public void OnNotificationReceived(ServerNotification notification)
        {
        }
        /// <summary>
        /// Only the kinds below show a message. Any other kind shows nothing.
        /// </summary>
        public void ShowErrorMessage(DeviceInfo info)
        {
            if (info.ErrorKind == DeviceErrorKind.NotFound)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884111453) + info.DeviceName);
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.VersionMismatch)
            {
                // The seven parts are joined in this order: text, device name, text, local
                // version, text, remote version, text.
                string[] parts = new string[7];
                parts[0] = Resources2.GetString(884111412);
                parts[1] = info.DeviceName;
                parts[2] = Resources2.GetString(884111406);
                parts[3] = info.LocalVersion;
                parts[4] = Resources2.GetString(884112380);
                parts[5] = info.RemoteVersion;
                parts[6] = Resources2.GetString(884112358);
                MainApplication.MainWindow.ShowMessage(string.Concat(parts));
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.ConnectionFailed)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112337) + info.DeviceName + Resources2.GetString(884112349), MessageBoxImage.Hand);
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.Busy)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112252) + info.DeviceName + Resources2.GetString(884112215));
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.AccessDenied)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112201), MessageBoxImage.Exclamation);
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.Rejected)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112020), MessageBoxImage.Exclamation);
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.Unsupported)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884111912), MessageBoxImage.Exclamation);
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.ClientTooOld)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884111872) + AppResources.ProductWeb, MessageBoxImage.Exclamation);
                return;
            }
            if (info.ErrorKind == DeviceErrorKind.ServerTooOld)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884110659) + AppResources.ProductWeb, MessageBoxImage.Exclamation);
            }
        }
        public ChatDevice GetDirectoryItem(DeviceInfo info)
        {
            CreateDeviceWindowAction action = new CreateDeviceWindowAction();
            action.Owner = this;
            action.Info = info;
            action.Window = null;
            // Runs synchronously so the window created on the UI thread can be returned. Window
            // starts as null, so null comes back if none is created.
            Dispatcher2.GetDispatcher().Invoke(new Action(action.CreateDeviceWindow));
            return action.Window;
        }
        public void ReleaseDevice(ChatDevice device)
        {
            DeviceWindowShower action = new DeviceWindowShower();
            action.Device = device;
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(action.Execute));
        }
        public void ShowDeviceError(ChatDevice device)
        {
            CloseWindowAction action = new CloseWindowAction();
            action.Host = device;
            // The device name goes in through the inner Format. The outer call has no arguments to
            // insert.
            action.Message = string.Format(string.Format(Resources2.GetString(884110466), action.Host.DeviceName) + Resources2.GetString(884110417), new object[0]);
            Logger.Write(action.Message);
            // Logged first, then the window is closed synchronously before returning.
            Dispatcher2.GetDispatcher().Invoke(new Action(action.CloseWindow));
        }
        public void OnAlertReceived(AlertInfo alert)
        {
        }
        public void OnStatusChanged(StatusInfo status)
        {
        }
        public void OnDataUpdated(DataUpdate update)
        {
        }
        public void OnPacketReceived(PacketInfo packet)
        {
        }
        public void OnCommandReceived(CommandInfo command)
        {
        }
        public void ScheduleServerSync(DomainInfo domain)
        {
            ReplaceDomainAction action = new ReplaceDomainAction();
            action.Owner = this;
            action.Source = domain;
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(action.ReplaceDomain));
        }
        private void ScheduleFolderUpdate(FolderChange folder)
        {
            FolderUpdateAction action = new FolderUpdateAction();
            action.Folder = folder;
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(action.Apply));
        }
        private void ScheduleStatusUpdate(StatusUpdate status)
        {
            RefreshTreeAction action = new RefreshTreeAction();
            action.Client = status;
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(action.RefreshTree));
        }
        private void ShowSignInResult(SignInResult result)
        {
            // None and Connection are compared for equality, so Connection combined with other
            // flags falls through to the checks below.
            if (result.Errors == SignInError.None)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884110394), MessageBoxImage.Asterisk);
                return;
            }
            if (result.Errors == SignInError.Connection)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884110341), MessageBoxImage.Hand);
                return;
            }
            // Once this flag is set, the other flags are ignored.
            if ((result.Errors & SignInError.IncompatibleProtocol) == SignInError.IncompatibleProtocol)
            {
                MainApplication.MainWindow.ShowMessage(Resources2.GetString(884111312), MessageBoxImage.Hand);
                return;
            }
            // The remaining flags add their texts in this fixed order. If none of the four is set,
            // an empty text is shown.
            string errorText = string.Empty;
            if ((result.Errors & SignInError.ProtocolNotPacked) == SignInError.ProtocolNotPacked)
                errorText += Resources2.GetString(884111237);
            if ((result.Errors & SignInError.LocalPacketTypeException) == SignInError.LocalPacketTypeException)
                errorText += Resources2.GetString(884111124);
            if ((result.Errors & SignInError.RuntimePacketTypeException) == SignInError.RuntimePacketTypeException)
                errorText += Resources2.GetString(884111079);
            if ((result.Errors & SignInError.PacketNotAssigned) == SignInError.PacketNotAssigned)
                errorText += Resources2.GetString(884111053);
            MainApplication.MainWindow.ShowMessage(errorText, MessageBoxImage.Exclamation);
        }
        private void UpdateServerAddresses()
        {
            // The configured value is used if present, otherwise the built-in default server.
            protocolClient.ServerAddress = AppConfig.GetInstance().GetValue(Resources2.GetString(884115812), AppResources.ConnectServer1);
            protocolClient.ServerAddress2 = AppConfig.GetInstance().GetValue(Resources2.GetString(884115800), AppResources.ConnectServer2);
        }
        private void ScheduleMessage(string message)
        {
            InfoMessageDialog dialog = new InfoMessageDialog();
            dialog.InformationMessage = message;
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(dialog.ShowInformation));
        }
        public void OnConnectionChanged(MessageKind kind, object data)
        {
            // Addresses are reread from configuration before each resend, so changed settings
            // apply to it.
            UpdateServerAddresses();
            protocolClient.Resend(kind, data);
        }
        public void StartUpdateCheck(object sender, RoutedEventArgs e)
        {
            TaskFactory taskFactory = Task.Factory;
            taskFactory.StartNew(new Action(WaitForAccessAndCheckUpdates));
        }
        private void ResetSession()
        {
            InvokeOnDispatcher();
            InvokeRefreshUi();
            StatusEvents.Invoke(NotificationKind.SessionReset, null);
        }
        private void ClearViewState()
        {
            // Selection and details are cleared before the collection they point into.
            if (DirectoryViewModel.Count > 0)
            {
                DirectoryView selected = MainApplication.MainWindow.toolbarPanel.DirectoryTree.SelectedItem as DirectoryView;
                if (selected != null)
                    selected.IsSelected = false;
                MainApplication.MainWindow.toolbarPanel.ClearSelection();
                MainApplication.MainWindow.statePanel.Clear();
                DirectoryViewModel.Clear();
            }
            MainApplication.MainWindow.toolbarPanel.ClearDevices();
            MainApplication.MainWindow.toolbarPanel.GeoViewModel.ClearLocations();
            // A new collection and view replace the old ones. The view starts with two default
            // sort keys, the first descending.
            DeviceViewModel = new DeviceCollection<DeviceViewModel>();
            DeviceCollectionView = new ListCollectionView(DeviceViewModel);
            DeviceCollectionView.SortDescriptions.Add(new SortDescription(Resources2.GetString(884110960), ListSortDirection.Descending));
            DeviceCollectionView.SortDescriptions.Add(new SortDescription(Resources2.GetString(884115636), ListSortDirection.Ascending));
            MainApplication.MainWindow.SetAccountLinksVisible(false);
            MainApplication.MainWindow.servicePanel.GetCriteria().ResetFilters();
            if (MainApplication.Manager.ConnectionList.Count > 0)
                MainApplication.Manager.ConnectionList.Clear();
            MainApplication.MainWindow.headerPanel.userNameBox.Text = string.Empty;
            MainApplication.MainWindow.headerPanel.deviceNameBox.Text = string.Empty;
            MainApplication.MainWindow.headerPanel.fromDatePicker.SelectedDate = DateTime.Today;
            MainApplication.MainWindow.headerPanel.toDatePicker.SelectedDate = DateTime.Today;
            ClipboardItemViewModel.Instance.ClearCurrentItem();
            MainApplication.MainWindow.recordPanel.GetViewModel().ClearAccountData();
            MainApplication.MainWindow.reportPanel.GetViewModel().ClearAccountData();
            MainApplication.MainWindow.exportPanel.Reset();
            // Connection state returns to its default value.
            connectionState = default(ServerState);
        }
        private void LoadSortSettings()
        {
            try
            {
                // The stored value is read as name;direction pairs with a trailing separator.
                // Example: "A;0;B;1;" splits into five parts, the loop runs while index < 3 and
                // adds A and B. Split always yields at least one part, so existing sort
                // descriptions are always cleared, even when nothing is stored.
                string[] parts = AppConfig.GetInstance().GetValue(Resources2.GetString(884098734), string.Empty).Split(new char[] { ';' });
                int index = 0;
                if (parts.Length != 0)
                    DeviceCollectionView.SortDescriptions.Clear();
                while (index < parts.Length - 2)
                {
                    string propertyName = parts[index++];
                    // Direction must parse as an integer and be 0 or 1. Otherwise an exception
                    // ends the loop, which the empty catch swallows, and only the pairs read so
                    // far stay applied.
                    ListSortDirection direction = (ListSortDirection)Convert.ToInt32(parts[index++]);
                    SortDescription sortDescription = new SortDescription(propertyName, direction);
                    MainApplication.Manager.DeviceCollectionView.SortDescriptions.Add(sortDescription);
                }
            }
            catch
            {
            }
        }
        private void OnRetryRequested(object parameter)
        {
            QueueBackgroundWork();
        }
        private void OnToggleConnection(object parameter)
        {
            // Connects only when no connection is being made, signing in or established. In any of
            // those states the button resets the account instead.
            if (ServerProtocol.ConnectionStatus != ConnectionStatus.Connecting && ServerProtocol.ConnectionStatus != ConnectionStatus.SigningIn && ServerProtocol.ConnectionStatus != ConnectionStatus.Connected)
            {
                ConnectUsingTrimmedCredentials(true);
                return;
            }
            ResetAccount();
        }
        private void OnRefreshRequested()
        {
            ApplyRegistrySettings();
        }
        private void DisconnectAfterCheck()
        {
            InvokeOnDispatcher();
            // A non-interactive disconnect (the connection was lost) tells the window (ConnectionLost)
            // and starts the reconnect timer. An interactive one only refreshes.
            if (!ServerProtocol.IsLastDisconnectionInteractive)
            {
                ScheduleSignInCheck();
                ScheduleStateUpdate(true);
                return;
            }
            ScheduleRefresh();
        }
        private void NotifySignedOut()
        {
            StatusEvents.Invoke(NotificationKind.ConnectionLost, null);
        }
        private void OnLoadRequested()
        {
            ApplyRegistrySettings();
        }
        private void ShowAddAccountWindow()
        {
            TextInputDialog dialog = new TextInputDialog();
            dialog.ShowDialog();
            // A null FinalResult, from closing without a choice, counts as cancel and resets the
            // account.
            if (dialog.FinalResult.GetValueOrDefault(false))
            {
                TextPacket packet = default(TextPacket);
                packet.Text = dialog.InputTextBox.Text;
                SendMessage(MessageKind.AddAccount, packet);
                return;
            }
            ResetAccount();
        }
        private void WaitForAccessAndCheckUpdates()
        {
            // Blocks until validatedEvent is signalled, so it must not run on the UI thread.
            // StartUpdateCheck runs it through the task factory.
            if (!AccessServerValidated)
                validatedEvent.WaitOne();
            if (CheckUpdateAtStartup)
                CheckForUpdate(false);
        }
        private sealed class AccountGroupHandler
        {
            public AccountGroupResponse Message;
            public ServerManager Owner;
            internal void Apply()
            {
                // The first directory item is treated as the root. Nothing happens while the
                // directory is empty.
                if (Owner.DirectoryViewModel.Count == 0)
                    return;
                // Node type picks folder or device lookup. An id not found locally is ignored.
                if (Message.Header.NodeType == BoolFlag.ou)
                {
                    var dlvm = Owner.DirectoryViewModel[0].GetItemById<FolderItem>(Message.Header.NodeId);
                    if (dlvm != null)
                    {
                        dlvm.CollectFirewallPolicies(Message.Policies);
                    }
                }
                else if (Message.Header.NodeType == BoolFlag.machine)
                {
                    var val = Owner.DirectoryViewModel[0].GetItemById<DeviceViewModel>(Message.Header.NodeId);
                    if (val != null)
                    {
                        val.CollectFirewallPolicies(Message.Policies);
                    }
                }
            }
        }
        private sealed class DeviceMover
        {
            public NodeMove Move;
            public ServerManager Owner;
            internal void MoveDeviceEntry()
            {
                if (Owner.DirectoryViewModel.Count == 0)
                    return;
                FolderItem hostNode = Owner.DirectoryViewModel[0].GetItemById<FolderItem>(Move.ParentId);
                if (hostNode == null)
                {
                    // Parent not present locally. Session state 0 is sent instead of moving
                    // anything.
                    Owner.SendSessionState(0);
                    return;
                }
                FolderItem movedNode = hostNode.GetItemById<FolderItem>(Move.NodeId);
                // The parent check keeps only nodes that are direct children of hostNode. Anything
                // else is reported with the parent id instead of being reordered.
                if (movedNode == null || movedNode.Parent != hostNode)
                {
                    Owner.SendSessionState(Move.ParentId);
                    return;
                }
                hostNode.ReorderChild(movedNode);
            }
        }
        private sealed class PermissionAdder
        {
            public PermissionRecord Permission;
            public ServerManager Owner;
            internal void AddPermissionEntry()
            {
                if (Owner.DirectoryViewModel.Count > 0)
                {
                    bool isDomainRoot = false;
                    FolderItem folder = null;
                    // A nonzero FolderId wins over DeviceId. If the folder isn't found, nothing is
                    // added. If both ids are 0, no entry is added anywhere.
                    if (Permission.FolderId != 0)
                    {
                        folder = Owner.DirectoryViewModel[0].GetItemById<FolderItem>(Permission.FolderId);
                        if (folder == null)
                            return;
                        isDomainRoot = folder.IsDomainRoot;
                    }
                    // isDomainRoot stays false for device entries. The second argument marks the
                    // entry as folder-based. New entries are never marked inherited.
                    PermissionEntry entry = new PermissionEntry(isDomainRoot, Permission.FolderId != 0)
                    {
                        ObjectId = Permission.Id,
                        UserAssignmentCount = Permission.AccountId,
                        GroupAssignmentCount = Permission.GroupId,
                        Position = Permission.DeviceId,
                        Depth = Permission.FolderId,
                        AllowMask = Permission.AllowMask,
                        DenyMask = Permission.DenyMask,
                        LockedMask = Permission.LockedMask,
                        Name = Permission.Name,
                        Inherited = false
                    };
                    if (Permission.FolderId != 0)
                    {
                        folder.Permissions.Add(entry);
                        folder.SelectedPermission = entry;
                        return;
                    }
                    if (Permission.DeviceId != 0)
                    {
                        DeviceViewModel device = Owner.DirectoryViewModel[0].GetItemById<DeviceViewModel>(Permission.DeviceId);
                        if (device == null)
                            return;
                        device.Permissions.Add(entry);
                        device.SelectedPermission = entry;
                    }
                }
            }
        }
        private sealed class DeviceStatusNotice
        {
            public string Text;
            public MessageBoxImage Icon;
            internal void Show()
            {
                var mMessageBox = MainApplication.MainWindow;
                mMessageBox.ShowOwnedMessage(this.Text, this.Icon);
            }
        }
    }
}
