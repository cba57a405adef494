/*
 * Handles session callbacks from the server protocol and moves their visible effects onto the WPF
 * dispatcher thread. Connection statuses and login results lead to one of three outcomes: sign-in,
 * a LastServerError text, or an information dialog. Sign-in sets AccountID, queues list-view
 * setup, and sets SignedIn and AccessServerValidated, which the startup update check waits on.
 * Most UI work follows one pattern: fill the fields of a small helper object, then queue its
 * method with BeginInvoke, which does not wait. Invoke, which blocks, is used where a result is
 * read back or the order of steps matters.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace App
{
    internal sealed partial class ServerMessageHandler : INotifyPropertyChanged, IServerEventSink, IEventSource
    {
        /// <summary>
        /// Записывает ошибку подключения, если соединение не установлено и не устанавливается.
        /// </summary>
        /// <param name="description">Описание ошибки.</param>
        public void ReportConnectionError(string description)
        {
            // The description is recorded only while the protocol is neither connected nor
            // connecting. In those two states it is dropped and LastServerError keeps its previous
            // value.
            if (!ServerProtocol.IsConnected && ServerProtocol.ConnectionStatus != ProtocolStatus.Connecting)
            {
                LastServerError = description;
            }
        }

        /// <summary>
        /// Отключается от сервера в потоке интерфейса.
        /// </summary>
        public void DisconnectServerAsync()
        {
            // BeginInvoke queues DisconnectServer and returns at once. No Task is returned, so
            // callers cannot wait for the disconnect to finish.
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(DisconnectServer));
        }

        /// <summary>
        /// Сбрасывает состояние в потоке интерфейса.
        /// </summary>
        public void ResetStateAsync()
        {
            // ResetStateUi is queued the same way: it runs later on the UI thread while the caller
            // continues.
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(ResetStateUi));
        }

        /// <summary>
        /// Обрабатывает изменение статуса подключения к серверу.
        /// </summary>
        /// <param name="status">Статус подключения.</param>
        /// <param name="accountId">ИД аккаунта пользователя.</param>
        public void OnProtocolStatusChanged(ServerStatus status, int accountId)
        {
            // The signed flag is cleared here only after an interactive connection. For other
            // connections it stays as it was, unless a later branch changes it.
            if (protocol.IsLastConnectionInteractive)
            {
                ResetSignedProperty();
            }
            // Invoke blocks this thread until ResetCommandProcessing has run on the UI thread.
            // Command processing is therefore always reset before any status branch below runs.
            AppEnvironment.GetDispatcher().Invoke(new Action(() => ResetCommandProcessing()));
            switch (status)
            {
                // Connected and Reconnected share one path: both sign in with the account ID the
                // protocol passed in.
                case ServerStatus.Connected:
                case ServerStatus.Reconnected:
                    SignInAccount(accountId);
                    return;
                case ServerStatus.AccessDenied:
                    // Most failure statuses only set LastServerError. ServerUnavailable and
                    // UpdateRequired instead queue a dialog through ShowErrorText.
                    LastServerError = StringResources.GetString(-2001865504);
                    return;
                case ServerStatus.ServerUnavailable:
                    ShowErrorText(StringResources.GetString(-2001865747));
                    return;
                case ServerStatus.InvalidCredentials:
                    LastServerError = StringResources.GetString(-2001865476);
                    return;
                case ServerStatus.AccountLocked:
                    LastServerError = StringResources.GetString(-2001865881);
                    return;
                case ServerStatus.ProtocolMismatch:
                    LastServerError = StringResources.GetString(-2001865868);
                    return;
                case ServerStatus.LicenseExpired:
                    LastServerError = StringResources.GetString(-2001866090);
                    return;
                case ServerStatus.UpdateRequired:
                    // The product name is placed before the resource text, so the dialog message
                    // begins with that name.
                    ShowErrorText(ProductInfo.GetName() + StringResources.GetString(-2001866080));
                    return;
                case ServerStatus.AccountSelectionRequired:
                    // AccountID is stored before the dialog is queued. OnLoginResult's success
                    // branch reads AccountID, so it will sign in with this value.
                    AccountID = accountId;
                    PromptAndSignIn();
                    return;
                case ServerStatus.SessionLimitReached:
                    LastServerError = StringResources.GetString(-2001866009);
                    return;
                case ServerStatus.ClientBlocked:
                    // The order here is: disconnect, set the error text, then show the admin panel
                    // synchronously on the UI thread.
                    Disconnect();
                    LastServerError = StringResources.GetString(-2001866235);
                    AppEnvironment.GetDispatcher().Invoke(new Action(CommandDelegates.Instance.ShowAdminPanel));
                    return;
                default:
                    // Any status not listed above falls through to a generic error text.
                    LastServerError = StringResources.GetString(-2001865615);
                    return;
            }
        }

        /// <summary>
        /// Записывает ИД аккаунта и переводит приложение в состояние входа.
        /// </summary>
        /// <param name="accountId">ИД аккаунта пользователя.</param>
        public void SignInAccount(int accountId)
        {
            // AccountID is assigned before the view setup is queued, so InitializeListViews sees
            // the new account when it runs.
            AccountID = accountId;
            // List views are set up later on the UI thread. InitConnectionDepedentElements runs
            // right away on the calling thread, so the two can happen in either order.
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(() => InitializeListViews()));
            InitConnectionDepedentElements();
            SignedIn = true;
            // WaitForAccessAndCheckUpdates reads this flag before deciding whether to block on
            // accessValidatedEvent.
            AccessServerValidated = true;
        }

        /// <summary>
        /// Показывает диалог учётных данных в потоке интерфейса.
        /// </summary>
        private void PromptAndSignIn()
        {
            // The dialog is queued rather than invoked, so OnProtocolStatusChanged returns without
            // waiting for the modal dialog to close.
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(ShowCredentialDialog));
        }

        /// <summary>
        /// Copies the name and description into a DeviceEditHandler that points back to this
        /// instance, then queues its EditDevice on the UI thread.
        /// </summary>
        private void ShowAsyncMessage(string name, string description)
        {
            DeviceEditHandler handler = new DeviceEditHandler();
            handler.Owner = this;
            handler.DeviceName = name;
            handler.DeviceDescription = description;
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(handler.EditDevice));
        }

        /// <summary>
        /// Обрабатывает результат входа.
        /// </summary>
        /// <param name="result">Результат входа.</param>
        public void OnLoginResult(LoginResult result)
        {
            // Unlike OnProtocolStatusChanged, this method does not reset the signed flag or
            // command processing before branching.
            switch (result)
            {
                case LoginResult.Succeeded:
                    // Signs in with the AccountID stored earlier, for example by the
                    // AccountSelectionRequired branch of OnProtocolStatusChanged.
                    SignInAccount(AccountID);
                    return;
                case LoginResult.ServerUnavailable:
                    ShowErrorText(StringResources.GetString(-2001865747));
                    return;
                case LoginResult.UpdateRequired:
                    ShowErrorText(ProductInfo.GetName() + StringResources.GetString(-2001866080));
                    return;
                case LoginResult.InvalidCredentials:
                    // InvalidCredentials here uses a different resource text from the
                    // InvalidCredentials status in OnProtocolStatusChanged.
                    LastServerError = StringResources.GetString(-2001865776);
                    return;
                case LoginResult.Failed:
                    LastServerError = StringResources.GetString(-2001866209);
                    return;
                // Any other result is ignored: no error is set and no dialog is shown.
                default:
                    return;
            }
        }

        public void OnServerEventReceived(ServerEvent serverEvent)
        {
        }

        /// <summary>
        /// Показывает сообщение сервера в зависимости от его вида.
        /// </summary>
        /// <param name="info">Сообщение сервера.</param>
        public void ShowServerMessage(RequestInfo info)
        {
            // The kinds are checked in turn; the first match shows one message and returns. A kind
            // that matches none of them shows nothing. Message, Notice, Error and Information
            // include info.Text. The warning kinds show fixed texts, and two of them append the
            // product web address.
            if (info.Kind == MessageKind.Message)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001866197) + info.Text);
                return;
            }
            if (info.Kind == MessageKind.Notice)
            {
                // The Notice text has seven parts: four resource texts placed around Text,
                // FirstArgument and SecondArgument, in that order.
                ControlCenterApp.ActiveMainView.ShowMessage(string.Concat(new string[]
                {
                    StringResources.GetString(-2001866174),
                    info.Text,
                    StringResources.GetString(-2001866152),
                    info.FirstArgument,
                    StringResources.GetString(-2001866358),
                    info.SecondArgument,
                    StringResources.GetString(-2001866352)
                }));
                return;
            }
            if (info.Kind == MessageKind.Error)
            {
                // Error uses the Hand icon and the warning kinds below use Exclamation. Message,
                // Notice and Information use ShowMessage's default icon.
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001866329) + info.Text + StringResources.GetString(-2001866325), MessageBoxImage.Hand);
                return;
            }
            if (info.Kind == MessageKind.Information)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001866486) + info.Text + StringResources.GetString(-2001866463));
                return;
            }
            if (info.Kind == MessageKind.Warning)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001866433), MessageBoxImage.Exclamation);
                return;
            }
            if (info.Kind == MessageKind.LicenseWarning)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001866526), MessageBoxImage.Exclamation);
                return;
            }
            if (info.Kind == MessageKind.UpdateWarning)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001866658), MessageBoxImage.Exclamation);
                return;
            }
            if (info.Kind == MessageKind.SupportWarning)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001866634) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Exclamation);
                return;
            }
            if (info.Kind == MessageKind.DownloadWarning)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001862859) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Создаёт окно устройства в потоке интерфейса и возвращает его данные.
        /// </summary>
        /// <param name="info">Запрос на открытие.</param>
        public DeviceInfo CreateDeviceSession(RequestInfo info)
        {
            // DeviceEntry is set to null first, so if OpenDeviceWindow leaves it unset, the method
            // returns null.
            DeviceWindowOpener2 opener = new DeviceWindowOpener2();
            opener.Owner = this;
            opener.Request = info;
            opener.DeviceEntry = null;
            // Invoke is needed here because opener.DeviceEntry is read right after this call. The
            // calling thread blocks until OpenDeviceWindow has finished on the UI thread.
            AppEnvironment.GetDispatcher().Invoke(new Action(opener.OpenDeviceWindow));
            return opener.DeviceEntry;
        }

        /// <summary>
        /// Puts the device into a DeviceWindowActivator and queues its ShowDeviceWindowUi. The
        /// method returns before the window is shown.
        /// </summary>
        public void ShowDeviceWindow(DeviceInfo device)
        {
            DeviceWindowActivator activator = new DeviceWindowActivator();
            activator.DeviceWindow = device;
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(activator.ShowDeviceWindowUi));
        }

        /// <summary>
        /// Записывает ошибку устройства в журнал и закрывает окно устройства.
        /// </summary>
        /// <param name="device">Устройство.</param>
        public void ReportDeviceError(DeviceInfo device)
        {
            DeviceWindowCloser closer = new DeviceWindowCloser();
            closer.Owner = device;
            // The device name is formatted into the first resource text and a second text is
            // appended. The result then goes through string.Format again with an empty argument
            // array, so any {n} placeholder left in it would throw FormatException.
            closer.ConfigValue = string.Format(string.Format(StringResources.GetString(-2001862924), closer.Owner.DeviceName) + StringResources.GetString(-2001863129), new object[0]);
            // The error is reported first. The window is then closed synchronously on the UI
            // thread, and this thread waits for that close.
            ErrorReporter.Report(closer.ConfigValue);
            AppEnvironment.GetDispatcher().Invoke(new Action(closer.CloseDeviceWindow));
        }

        public void OnStatusReceived(StatusMessage message)
        {
        }

        public void OnDeviceListReceived(DeviceListMessage message)
        {
        }

        public void OnFileTransferReceived(FileTransferMessage message)
        {
        }

        public void OnAlertReceived(AlertMessage message)
        {
        }

        public void OnAccountUpdated(AccountMessage message)
        {
        }

        public void ApplyServerInfo(global::ConnectionContext context)
        {
            // Copies the connection context into a ServerInfoApplier that refers back to this
            // instance, then queues its Apply on the UI thread.
            ServerInfoApplier applier = new ServerInfoApplier();
            applier.Owner = this;
            applier.Info = context;
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(applier.Apply));
        }

        private void ApplyLicenseInfo(LicenseInfo license)
        {
            // Passes the license info to a ReloadAction and queues ExecuteReload on the UI thread
            // without waiting for it.
            ReloadAction reload = new ReloadAction();
            reload.Action = license;
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(reload.ExecuteReload));
        }

        private void ApplyDeviceState(DeviceStateInfo state)
        {
            // Passes the device state to a PolicyApplier and queues ApplyPolicy on the UI thread
            // without waiting for it.
            PolicyApplier applier = new PolicyApplier();
            applier.Policy = state;
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(applier.ApplyPolicy));
        }

        /// <summary>
        /// Показывает сообщение о результате загрузки.
        /// </summary>
        /// <param name="error">Сведения об ошибках загрузки.</param>
        private void ShowLoadError(LoadErrorInfo error)
        {
            // None and Failed are matched with ==, so they apply only as exact values.
            // AccessDenied is tested as a bit and takes priority over the flags handled after it.
            if (error.Errors == LoadErrorFlags.None)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001863092), MessageBoxImage.Asterisk);
                return;
            }
            if (error.Errors == LoadErrorFlags.Failed)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001863053), MessageBoxImage.Hand);
                return;
            }
            if ((error.Errors & LoadErrorFlags.AccessDenied) == LoadErrorFlags.AccessDenied)
            {
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001863258), MessageBoxImage.Hand);
                return;
            }
            // Each of the remaining flags that is set adds its text in a fixed order. For example,
            // FileMissing | Incomplete gives the FileMissing text followed by the Incomplete text,
            // shown as one warning.
            string message = string.Empty;
            if ((error.Errors & LoadErrorFlags.FileMissing) == LoadErrorFlags.FileMissing)
            {
                message += StringResources.GetString(-2001863181);
            }
            if ((error.Errors & LoadErrorFlags.InvalidFormat) == LoadErrorFlags.InvalidFormat)
            {
                message += StringResources.GetString(-2001863326);
            }
            if ((error.Errors & LoadErrorFlags.VersionMismatch) == LoadErrorFlags.VersionMismatch)
            {
                message += StringResources.GetString(-2001863535);
            }
            if ((error.Errors & LoadErrorFlags.Incomplete) == LoadErrorFlags.Incomplete)
            {
                message += StringResources.GetString(-2001863493);
            }
            ControlCenterApp.ActiveMainView.ShowMessage(message, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Загружает адреса серверов из настроек.
        /// </summary>
        private void LoadServerAddresses()
        {
            // Each address is read from settings under a resource-named key. The matching
            // localized server value is passed as the fallback.
            protocol.ServerAddress = AppSettings.GetInstance().GetValue(StringResources.GetString(-2001927406), LocalizationResources.AppResources.ConnectServer1);
            protocol.ServerAddress2 = AppSettings.GetInstance().GetValue(StringResources.GetString(-2001927378), LocalizationResources.AppResources.ConnectServer2);
        }

        private void ShowErrorText(string text)
        {
            // The text is shown in an information dialog queued on the UI thread, so callers such
            // as the status handlers never wait for it.
            InformationDialogOpener opener = new InformationDialogOpener();
            opener.InformationMessage = text;
            AppEnvironment.GetDispatcher().BeginInvoke(new Action(opener.ShowInformation));
        }

        public void OnServerReady(MessageType type, object data)
        {
            // Server addresses are reloaded from settings before every send, so a changed setting
            // is used by the next message.
            LoadServerAddresses();
            protocol.Send(type, data);
        }

        public void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Runs on a task because WaitForAccessAndCheckUpdates may block on
            // accessValidatedEvent. Waiting on the UI thread would freeze the window.
            Task.Factory.StartNew(new Action(WaitForAccessAndCheckUpdates));
        }

        private void OnRefreshRequested(object parameter)
        {
            Refresh();
        }

        private void OnDisconnected()
        {
            // Order matters here: the session stops, the signed flag is cleared, and only then is
            // the state machine told about the disconnect.
            StopSession();
            ResetSignedProperty();
            StateMachine.Invoke(ServerMessageKind.Disconnected, null);
        }

        /// <summary>
        /// Очищает отображение каталога, устройств и фильтров.
        /// </summary>
        private void ResetDirectoryView()
        {
            // The tree selection, device panel and directory items are cleared only when the
            // directory has items. Everything after this block runs on every call.
            if (DirectoryViewModel.Count > 0)
            {
                DirectoryChild selected = ControlCenterApp.ActiveMainView.DirectoryPanel.DirectoryTree.SelectedItem as DirectoryChild;
                if (selected != null)
                {
                    selected.IsSelected = false;
                }
                ControlCenterApp.ActiveMainView.DirectoryPanel.ClearSelection();
                ControlCenterApp.ActiveMainView.DevicePanel.Reset();
                DirectoryViewModel.Clear();
            }
            ControlCenterApp.ActiveMainView.DirectoryPanel.ClearDevices();
            ControlCenterApp.ActiveMainView.DirectoryPanel.GeoViewModel.Clear();
            // New device collection and view objects replace the old ones. Two default sort keys
            // are added: the first descending, the second ascending.
            DeviceViewModel = new ObservableList<DeviceItemViewModel>();
            DeviceCollectionView = new ListCollectionView(DeviceViewModel);
            DeviceCollectionView.SortDescriptions.Add(new SortDescription(StringResources.GetString(-2001863674), ListSortDirection.Descending));
            DeviceCollectionView.SortDescriptions.Add(new SortDescription(StringResources.GetString(-2001927486), ListSortDirection.Ascending));
            ControlCenterApp.ActiveMainView.SetLoggedOutGroupVisible(false);
            ControlCenterApp.ActiveMainView.MapPanel.GetView().Reset();
            if (ControlCenterApp.Manager.ConnectionList.Count > 0)
            {
                ControlCenterApp.Manager.ConnectionList.Clear();
            }
            ControlCenterApp.ActiveMainView.FilterPanel.SearchTextBox.Text = string.Empty;
            ControlCenterApp.ActiveMainView.FilterPanel.DeviceTextBox.Text = string.Empty;
            // Both date filters are reset to today, so the range covers a single day.
            ControlCenterApp.ActiveMainView.FilterPanel.FromDatePicker.SelectedDate = DateTime.Today;
            ControlCenterApp.ActiveMainView.FilterPanel.ToDatePicker.SelectedDate = DateTime.Today;
            ClipboardSyncService.Instance.ClearCurrentItem();
            ControlCenterApp.ActiveMainView.EventsPanel.GetList().Clear();
            ControlCenterApp.ActiveMainView.ReportsPanel.GetList().Clear();
            ControlCenterApp.ActiveMainView.LogPanel.Clear();
            // Setting pendingRefresh to None drops any refresh that was requested before this
            // reset.
            pendingRefresh = PendingRefreshKind.None;
        }

        /// <summary>
        /// Восстанавливает сохранённый порядок сортировки устройств.
        /// </summary>
        private void RestoreSortOrder()
        {
            // Any exception while reading or parsing is caught and ignored. The sort descriptions
            // stay however far the method had got when the exception occurred.
            try
            {
                // The setting is split on ';' into alternating entries: a property name, then an
                // integer that is cast to ListSortDirection.
                string[] parts = AppSettings.GetInstance().GetValue(StringResources.GetString(-2001875752), string.Empty).Split(new char[] { ';' });
                int index = 0;
                if (parts.Length != 0)
                {
                    DeviceCollectionView.SortDescriptions.Clear();
                }
                while (index < parts.Length - 2)
                {
                    string propertyName = parts[index++];
                    // Convert.ToInt32 throws on a non-numeric entry, and the catch below swallows
                    // that exception.
                    ListSortDirection direction = (ListSortDirection)Convert.ToInt32(parts[index++]);
                    ControlCenterApp.Manager.DeviceCollectionView.SortDescriptions.Add(new SortDescription(propertyName, direction));
                }
            }
            catch
            {
            }
        }

        private void OnSyncRequested(object parameter)
        {
            ShowUpdatePrompt();
        }

        private void OnStopRequested(object parameter)
        {
            Stop();
        }

        /// <summary>
        /// Подключается к серверу или отключается от него в зависимости от текущего статуса.
        /// </summary>
        private void OnToggleConnection(object parameter)
        {
            // Connect is called only when the status is none of Connecting, SigningIn or
            // Connected. In any of those three states the command calls Disconnect instead.
            if (ServerProtocol.ConnectionStatus != ProtocolStatus.Connecting && ServerProtocol.ConnectionStatus != ProtocolStatus.SigningIn && ServerProtocol.ConnectionStatus != ProtocolStatus.Connected)
            {
                Connect(true);
                return;
            }
            Disconnect();
        }

        private void ShowDirectoryWarning()
        {
            // Nothing is shown while the directory is empty. Otherwise two resource texts are
            // joined into one message.
            if (DirectoryViewModel.Count == 0)
            {
                return;
            }
            string message = StringResources.GetString(-2001890962);
            message += StringResources.GetString(-2001891117);
            ControlCenterApp.ActiveMainView.ShowMessage(message);
        }

        private void DisconnectServer()
        {
            // The session is stopped first. After a non-interactive disconnection the handler
            // reconnects; otherwise it closes the connection.
            StopSession();
            if (!ServerProtocol.IsLastDisconnectionInteractive)
            {
                Reconnect(true);
                return;
            }
            CloseConnection();
        }

        private void ResetStateUi()
        {
            StateMachine.Invoke(ServerMessageKind.Reset, null);
        }

        /// <summary>
        /// Показывает диалог учётных данных и отправляет введённое значение на сервер.
        /// </summary>
        private void ShowCredentialDialog()
        {
            // ShowDialog is modal and blocks until the dialog closes. A FinalResult of null or
            // false counts as cancel and leads to Disconnect.
            CredentialDialog dialog = new CredentialDialog();
            ((Window)dialog).ShowDialog();
            if (dialog.FinalResult.GetValueOrDefault(false))
            {
                // The text box value is sent as SubmitCredentials only when the dialog was
                // confirmed.
                CredentialRequest request = default(CredentialRequest);
                request.Value = dialog.InputTextBox.Text;
                SendRequest(MessageType.SubmitCredentials, request);
                return;
            }
            Disconnect();
        }

        /// <summary>
        /// Ожидает проверки учётной записи и при необходимости проверяет обновления.
        /// </summary>
        private void WaitForAccessAndCheckUpdates()
        {
            // If validation has already happened, the wait is skipped. Otherwise this task blocks
            // on accessValidatedEvent with no timeout.
            if (!AccessServerValidated)
            {
                accessValidatedEvent.WaitOne();
            }
            // The update check runs only when CheckUpdateAtStartup is set, and always after access
            // has been validated.
            if (CheckUpdateAtStartup)
            {
                ApplyReleaseBranch(false);
            }
        }

        /// <summary>
        /// Holds the device whose window is shown. ShowDeviceWindow queues ShowDeviceWindowUi to
        /// run on the UI thread.
        /// </summary>
        private sealed class DeviceWindowActivator
        {
            public DeviceInfo DeviceWindow;

            internal void ShowDeviceWindowUi()
            {
                // A device with no window is skipped without any message.
                if (DeviceWindow.DeviceWindow == null)
                {
                    return;
                }
                // PrepareWindow is applied only to windows whose ShowActivated is false, and
                // always before Show.
                if (!((Window)DeviceWindow.DeviceWindow).ShowActivated)
                {
                    InputValidators.PrepareWindow(DeviceWindow.DeviceWindow);
                }
                ((Window)DeviceWindow.DeviceWindow).Show();
            }
        }

        private sealed partial class DeviceLicenseUpdater
        {
            /// <summary>
            /// Holds the target device GUID, edition, serial and expiry that ApplyDeviceLicense
            /// applies.
            /// </summary>
            public LicenseUpdateInfo Criteria;
            public ServerMessageHandler owner;
            /// <summary>
            /// Built on the first call and reused afterwards. It matches a device by comparing its
            /// GUID bytes with Criteria.DeviceGuid.
            /// </summary>
            public Predicate<DeviceItemViewModel> deviceMatcher;

            /// <summary>
            /// Применяет новую лицензию к найденному устройству.
            /// </summary>
            internal void ApplyDeviceLicense()
            {
                // The search starts at the first directory item, so an empty directory leaves
                // every license unchanged.
                if (owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                ManagedItemBase root = owner.DirectoryViewModel[0];
                if (deviceMatcher == null)
                {
                    deviceMatcher = item => ByteArrayComparer.AreEqual(item.DeviceInfo.GUID, Criteria.DeviceGuid);
                }
                DeviceItemViewModel device = root.FindDescendant<DeviceItemViewModel>(deviceMatcher);
                if (device == null)
                {
                    // If no device in the tree matches, nothing is updated and no message is
                    // shown.
                    return;
                }
                DeviceInfo info = owner.protocol.FindDevice(Criteria.DeviceGuid);
                // The protocol's DeviceInfo changes only if it is found and the edition is valid.
                // The view model's license is updated and the message shown whether or not the
                // edition is valid.
                if (info != null && LicenseChecker.IsValidEdition((LicenseEdition)Criteria.Edition))
                {
                    info.LicenseType = (LicenseEdition)Criteria.Edition;
                }
                device.DeviceInfo.UpdateLicense((LicenseEdition)Criteria.Edition, Criteria.Serial, Criteria.Expires);
                ControlCenterApp.ActiveMainView.ShowMessage(StringResources.GetString(-2001876743));
            }
        }
    }
}
