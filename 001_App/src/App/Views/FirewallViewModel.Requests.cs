/*
 * Turns UI actions, stored settings and account changes into protocol messages, sent either
 * through ServerProtocol.SendMessage or through AppHost.Manager. Commands are created lazily on
 * first read and cached in backing fields. When a connection closes, OnConnectionClosed runs a
 * fixed sequence: clear the devices or mark the connection down, restore the sort order, request
 * devices again, refresh status and commands, and resend any report files still on disk. Sign-in
 * clears the logged-out flag, trims the credentials, attaches the protocol and loads server
 * addresses before the client logs in. Helpers that touch the view run through Dispatcher.Invoke,
 * which blocks the caller until the UI thread finishes the work.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

using LocalizationResources;
using System.Windows.Controls;
using System.Drawing;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Shell;
using FilterTypes;


namespace App.Views
{
    sealed partial class FirewallViewModel : INotifyPropertyChanged, IStateNotifier, IDeviceCollection
    {
        #region State Machine

        /// <summary>
        /// Hands the request straight to accessServerClient, with no checks or state changes here.
        /// </summary>
        public void Send(SendRequest request)
        {
            accessServerClient.Send(request);
        }

        public void Refresh()
        {
            // Asks for devices with argument 0, the same call OnConnectionClosed makes after a
            // disconnect.
            RequestDevices(0);
        }

        public void ClearDevicesOnUiThread()
        {
            // Dispatcher.Invoke runs ClearDevices synchronously on the UI thread, so a worker
            // thread can call this and continue only after the list has been cleared.
            Dispatcher dispatcher = AppHost2.GetDispatcher();
            object result = dispatcher.Invoke(new System.Action(ClearDevices), new object[] { });
        }

        /// <summary>
        /// Builds a settings request with an empty filter and search, all categories and all
        /// severities. The time window runs from DateTimeOffset.MinValue to one day from now minus
        /// one second.
        /// </summary>
        public void RequestDeviceSettings(int deviceId, DateRangeRequest range)
        {
            DateTimeOffset start = DateTimeOffset.MinValue;
            DateTime now = DateTime.Now;

            // For example, a call at 10:15:00 local time gives an end of 10:14:59 the next day.
            // The DateTimeOffset picks up the local offset because DateTime.Now is local time.
            DateTime tomorrow = now.AddDays(1);
            DateTimeOffset end = new DateTimeOffset(tomorrow.AddSeconds(-1));

            DeviceSettingsMessage message = new DeviceSettingsMessage();
            message.Filter = String.Empty;
            message.DeviceId = deviceId;
            message.Range = range;
            message.Search = string.Empty;
            message.Category = DeviceCategory.All;
            message.Severity = EventSeverity.All;
            message.From = new DateTimeRange(start.DateTime, start.Offset);
            message.To = new DateTimeRange(end.DateTime, end.Offset);

            // The event log is cleared before the request goes out, and the status switches to
            // Loading only after SendData returns.
            AppHost.Notifier.Window.GetEventLog().Clear();
            AppHost.Manager.SendData(ResultCode.DeviceSettings, message);
            AppHost.Notifier.SetStatus(NotificationService.StatusKind.Loading);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs RestoreSortOrder synchronously on the UI thread, so the caller waits until the sort
        /// order has been restored.
        /// </summary>
        void RestoreSortOrderOnUiThread()
        {
            Dispatcher dispatcher = AppHost2.GetDispatcher();
            object result = dispatcher.Invoke(new System.Action(RestoreSortOrder), new object[] { });
        }
        #endregion

        #region Data
        /// <summary>
        /// Runs on the UI thread and waits for it. Each SortDescription is appended as the name, a
        /// backslash, the direction as an integer, and another backslash. For example, Name
        /// ascending followed by Status descending gives Name\0\Status\1\. Column_Sort is only
        /// written when a view exists, but the store is saved in every case.
        /// </summary>
        void SaveSortOrder()
        {
            Dispatcher dispatcher = AppHost2.GetDispatcher();
            dispatcher.Invoke(new System.Action(() =>
            {
                if (AppHost.Manager.DeviceCollectionView != null)
                {
                    string sortText = string.Empty;
                    foreach (SortDescription sort in AppHost.Manager.DeviceCollectionView.SortDescriptions)
                    {
                        sortText = sortText + sort.PropertyName + "\\" + Convert.ToString((int)sort.Direction) + "\\";
                    }

                    SettingsStore.GetInstance().SetValue("Column_Sort", sortText);
                }
                SettingsStore.GetInstance().Save();
            }), new object[] { });
        }
        #endregion

        #region Properties

        /// <summary>
        /// Error takes priority over Empty. The no-devices text appears only when the state is
        /// Empty and directoryItems holds no items; in every other case the text is empty.
        /// </summary>
        public string TreeViewBackgroundText
        {
            get
            {
                string text;
                if (CurrentDataState == DataState.Error)
                {
                    text = LocalizationResources.AppResources.DAL_DatabaseConnectError;
                }
                else if (CurrentDataState == DataState.Empty && directoryItems.Count == 0)
                {
                    text = LocalizationResources.AppResources.TreeViewItem_BackgroundText_NoDevices;
                }
                else
                {
                    text = string.Empty;
                }
                return text;
            }
        }

        public DataState CurrentDataState
        {
            get
            {
                return connectionStateBacking;
            }
            // TreeViewBackgroundText is computed from this state, so both names are raised
            // together. The equality check suppresses notifications when the value does not
            // change.
            private set
            {
                if (connectionStateBacking != value)
                {
                    connectionStateBacking = value;
                    OnPropertyChanged("TreeViewBackgroundText");
                    OnPropertyChanged("CurrentDataState");
                }
            }
        }

        /// <summary>
        /// Reads the stored server, which defaults to ConnectServer1. It returns true only when the
        /// server matches none of the four names checked below, compared case-insensitively. An
        /// unset setting therefore gives false.
        /// </summary>
        public bool IsServerPrivate
        {
            get
            {
                string server = SettingsStore.GetInstance().GetString(StringTable.Get(-1248942226), LocalizationResources.AppResources.ConnectServer1);
                if (!server.Equals(LocalizationResources.AppResources.ConnectServer1, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!server.Equals(LocalizationResources.AppResources.ConnectServer2, StringComparison.InvariantCultureIgnoreCase) && !server.Equals(StringTable.Get(-1248954801), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return !server.Equals(StringTable.Get(-1248954826), StringComparison.InvariantCultureIgnoreCase);
                    }
                }
                return false;
            }
        }

        public bool IsServerTest
        {
            get
            {
                // Uses the same setting and default as IsServerPrivate. The result is true only
                // when the server matches one of two table names, ignoring case.
                string server = SettingsStore.GetInstance().GetString(StringTable.Get(-1248942226), LocalizationResources.AppResources.ConnectServer1);
                return server.Equals(StringTable.Get(-1248954851), StringComparison.InvariantCultureIgnoreCase) || server.Equals(StringTable.Get(-1248954894), StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public System.Collections.IList SelectedDevices
        {
            get
            {
                return devices;
            }
            // Raises SelectedDevices on every assignment, even when the value is the same.
            // HideItemCommand tests this list for null to decide whether it can run.
            set
            {
                devices = value;
                OnPropertyChanged("SelectedDevices");
            }
        }
        #endregion

        #region Connection

        public void OnConnectionClosed()
        {
            // After an interactive disconnection, or while a domain is being created, the device
            // list is cleared. Otherwise only the connection state is set to false and the list is
            // kept.
            if (accessServerClient.IsLastDisconnectionInteractive || IsCreatingDomain)
            {
                ClearDevicesOnUiThread();
            }
            else
            {
                UpdateConnectionState(false);
            }
            // The steps from here on run in both cases. Pending reports are sent last, after the
            // status and commands have been refreshed.
            RestoreSortOrderOnUiThread();
            RequestDevices(0);
            LastServerError = string.Empty;
            RefreshStatus();
            RefreshCommands();
            SendPendingReports();
        }

        void StoreServerSettings()
        {
            // The port is written only when it is nonzero and differs from the stored value, which
            // defaults to 443. For example, Port 8443 with nothing stored compares against 443 and
            // stores "8443".
            if (ServerSettings.Port != 0 && SettingsStore.GetInstance().GetInt(StringTable.Get(-1248957197), 443) != ServerSettings.Port)
            {
                SettingsStore.GetInstance().SetValue(StringTable.Get(-1248957197), ServerSettings.Port.ToString());
                SettingsStore.GetInstance().Save();
            }
            // A port type of 0 is never stored. A nonzero type is saved only when it differs from
            // GetServerPortType.
            if ((int)ServerSettings.PortType != 0 && GetServerPortType() != ServerSettings.PortType)
            {
                SettingsStore.GetInstance().SetValue(StringTable.Get(-1248954496), ((int)ServerSettings.PortType).ToString());
                SettingsStore.GetInstance().Save();
            }
        }

        void SendPendingReports()
        {
            // Each file matching the table pattern is read whole and sent as a
            // DeviceStatusMessage, together with the machine, OS, app and report-file details from
            // ReportStore.
            foreach (string file in Directory.GetFiles(SettingsStore.GetInstance().GetReportFolder(), StringTable.Get(-1248954764)))
            {
                try
                {
                    using (TextReader reader = new StreamReader(file))
                    {
                        string content = reader.ReadToEnd();
                        DeviceStatusMessage message = new DeviceStatusMessage();
                        message.Content = content;
                        message.MachineName = ReportStore.GetMachineName();
                        message.OsVersion = ReportStore.GetOsVersion();
                        message.AppVersion = ReportStore.GetAppVersion();
                        ReportStore.ReportFile report = ReportStore.GetReportFile();
                        message.FileName = report.Name;
                        message.FileVersion = report.Version;
                        message.FileDate = report.Date;
                        // A negative result from the two-argument SendData marks a failed send.
                        // The continue skips File.Delete, so the file is tried again later.
                        if (SendData(ResultCode.DeviceStatus, message) < 0)
                        {
                            continue;
                        }
                    }
                    // The file is deleted only when reading did not throw and the send succeeded. Any
                    // exception is swallowed, so one bad file does not stop the rest. A file that
                    // failed stays in the folder and is tried again the next time a connection
                    // closes.
                    File.Delete(file);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Wraps the credentials in a LoginRequest for the dialog. The callback is set before Show,
        /// and it displays one of two messages depending on whether the user confirmed.
        /// </summary>
        void ShowLoginConfirmation(string server, string domain, string userName, string password)
        {
            LoginRequest request = new LoginRequest();
            request.Server = server;
            request.Domain = domain;
            request.UserName = userName;
            request.Password = password;
            ConfirmationDialog dialog = new ConfirmationDialog(request);
            dialog.SetCallback(new ConfirmationCallback(confirmed =>
            {
                if (confirmed)
                {
                    AppHost.Notifier.ShowMessage(StringTable.Get(-1248954921));
                }
                else
                {
                    AppHost.Notifier.ShowMessage(StringTable.Get(-1248955087));
                }
            }));
            dialog.Show();
        }
        #endregion

        #region Command methods

        public ICommand UpdateCommand
        {
            get
            {
                if (privateAddressBacking == null)
                {
                    // Created once on first read. The command runs RefreshAccount and can always
                    // execute.
                    privateAddressBacking = new RelayCommand(RefreshAccount, parameter => true);
                }
                return privateAddressBacking;
            }
        }

        public ICommand AbortUpdateCommand
        {
            get
            {
                if (privateAddressTwoBacking == null)
                {
                    privateAddressTwoBacking = new RelayCommand(parameter => { }, parameter => true);
                }
                return privateAddressTwoBacking;
            }
        }

        public ICommand FocusCommand
        {
            get
            {
                if (serverTextBacking == null)
                {
                    // Focuses the parameter only when it is a Control; any other parameter,
                    // including null, does nothing.
                    serverTextBacking = new RelayCommand(parameter => { if (parameter is Control) (parameter as Control).Focus(); }, parameter => true);
                }
                return serverTextBacking;
            }
        }
        #region Connect/Disconnect Command

        public ICommand ConnectDisconnectCommand
        {
            get
            {
                if (relayTextBacking == null)
                {
                    // ToggleConnection only queues the work on the thread pool, so running this
                    // command returns at once.
                    relayTextBacking = new RelayCommand((object parameter) =>
                    {
                        ToggleConnection();
                    }, parameter => true);
                }
                return relayTextBacking;
            }
        }
        #endregion

        #region Refresh Command

        public RelayCommand RefreshCommand
        {
            get
            {
                if (supervisorTextBacking == null)
                {
                    // Runs Refresh, which requests devices with argument 0.
                    supervisorTextBacking = new RelayCommand((object parameter) =>
                    {
                        Refresh();
                    }, parameter => true);
                }
                return supervisorTextBacking;
            }
        }
        #endregion

        #region HideItem Command

        public RelayCommand HideItemCommand
        {
            get
            {
                if (versionTextBacking == null)
                {
                    // The can-execute check depends only on SelectedDevices being non-null, not on
                    // how many items it holds.
                    versionTextBacking = new RelayCommand(parameter => HideItem(parameter), parameter => SelectedDevices != null);
                }
                return versionTextBacking;
            }
        }
        #endregion

        #region CheckProductUpdate Command

        public RelayCommand CheckProductUpdate
        {
            get
            {
                if (statusTextBacking == null)
                {
                    // Created on first read. The command runs StartUpdateCheck and can always
                    // execute.
                    statusTextBacking = new RelayCommand(StartUpdateCheck, parameter => true);
                }
                return statusTextBacking;
            }
        }
        #endregion
        #endregion
        #region Log off
        public void LogOff()
        {
            isAccessServerChecked = true;
            // The sort order is saved, waiting on the UI thread, before the client logs off. This
            // keeps the column sort stored across the session end.
            SaveSortOrder();
            accessServerClient.LogOff();
        }
        #endregion
        #region Account

        internal void SignIn(string password)
        {
            // Stores the password, then follows the non-interactive login path.
            UserPassword = password;
            SignIn();
        }

        void SignIn()
        {
            // Clears the logged-out flag before logging in; ResetAccount sets it back to true.
            ServerProtocol.SetLoggedOut(false);
            Login(false);
        }

        void Login(bool interactive)
        {
            // Trim(' ') strips only space characters, not tabs or line breaks. Domain and UserName
            // must be non-null here. The trimmed values are written back to the properties.
            Domain = Domain.Trim(' ');
            UserName = UserName.Trim(' ');
            Login(Domain, UserName, UserPassword, interactive);
        }

        /// <summary>
        /// Order matters: the last error is cleared, the protocol is attached to the client and the
        /// server addresses are loaded, all before the client's Login runs.
        /// </summary>
        void Login(string domain, string userName, string password, bool interactive)
        {
            LastServerError = string.Empty;
            AttachServerProtocol(accessServerClient);
            LoadServerAddresses();
            accessServerClient.Login(domain, userName, password, interactive);
        }

        /// <summary>
        /// Clears the account id, signed-in flag, last error and connection issue, and marks the
        /// protocol as logged out. The stored password is left intact; SignOut also clears it.
        /// </summary>
        public void ResetAccount()
        {
            AccountID = 0;
            SignedIn = false;
            LastServerError = string.Empty;
            ConnectionIssue = false;
            ServerProtocol.SetLoggedOut(true);
        }

        public void SignOut()
        {
            UserPassword = string.Empty;
            ResetAccount();
        }

        public void ToggleConnection()
        {
            // OnConnectCommand runs later on a thread-pool thread, so the calling UI thread is not
            // blocked by connecting or disconnecting.
            bool queued = ThreadPool.QueueUserWorkItem(new WaitCallback(OnConnectCommand));
        }
        #endregion

        #region Data Send Methods

        /// <summary>
        /// Returns 0 whatever SendMessage reports. The two-argument overload passes the protocol's
        /// result through, and SendPendingReports depends on that result.
        /// </summary>
        public int SendData(byte[] payload, ResultCode code, object message)
        {
            ServerProtocol.SendMessage(payload, code, message, ProtocolFlags.None);
            return 0;
        }

        public int SendData(ResultCode code, object message)
        {
            // The payload is null, and a negative result signals failure to callers that check it.
            int result = ServerProtocol.SendMessage(null, code, message, ProtocolFlags.None);
            return result;
        }

        public void SendCertificate(byte[] data, string name)
        {
            CertificateMessage message = new CertificateMessage();
            message.Data = data;
            message.Name = name;
            // Goes through AppHost.Manager's two-argument overload, so SendMessage's result
            // reaches that call. The blob and authentication senders below use the payload
            // overload, which returns 0.
            AppHost.Manager.SendData(ResultCode.Certificate, message);
        }

        public void SendKeyBlob(byte[] data, string name)
        {
            KeyBlobMessage message = new KeyBlobMessage();
            message.Data = data;
            message.Name = name;
            // The payload is null, and the message object carries the key data and name.
            AppHost.Manager.SendData(null, ResultCode.KeyBlob, message);
        }

        public void SendRawBlob(byte[] data)
        {
            RawBlobMessage message = new RawBlobMessage();
            message.Data = data;
            AppHost.Manager.SendData(null, ResultCode.RawBlob, message);
        }

        public void SendAuthentication(string user, string password, int accountId)
        {
            AuthenticationMessage message = new AuthenticationMessage();
            message.User = user;
            message.Password = password;
            message.AccountId = accountId;
            AppHost.Manager.SendData(null, ResultCode.Authentication, message);
        }

        internal void SendHostName(string hostName)
        {
            HostNameMessage message = new HostNameMessage();
            message.HostName = hostName;
            SendData(ResultCode.SetHostName, message);
        }

        internal void SendPollInterval(int interval)
        {
            // The setting senders below follow one pattern: fill a single-purpose message and send
            // it with its ResultCode through the two-argument SendData, ignoring the result.
            ResultCode code = ResultCode.SetPollInterval;
            PollIntervalMessage message = new PollIntervalMessage();
            message.Interval = interval;
            SendData(code, message);
        }

        internal void SendRetryCount(int count)
        {
            ResultCode code = ResultCode.SetRetryCount;
            RetryCountMessage message = new RetryCountMessage();
            message.Count = count;
            SendData(code, message);
        }

        internal void SendMaxDevices(int maxDevices)
        {
            ResultCode code = ResultCode.SetMaxDevices;
            MaxDevicesMessage message = new MaxDevicesMessage();
            message.MaxDevices = maxDevices;
            SendData(code, message);
        }

        internal void SendPort(int port)
        {
            ResultCode code = ResultCode.SetPort;
            PortMessage message = new PortMessage();
            message.Port = port;
            SendData(code, message);
        }

        internal void SendCacheSize(int size)
        {
            ResultCode code = ResultCode.SetCacheSize;
            CacheSizeMessage message = new CacheSizeMessage();
            message.Size = size;
            SendData(code, message);
        }


        internal void SendRange(int start, int end)
        {
            ResultCode code = ResultCode.SetRange;
            RangeMessage message = new RangeMessage();
            message.Start = start;
            message.End = end;
            SendData(code, message);
        }

        /// <summary>
        /// Each criterion travels with its own Use flag, so the receiver can tell an unused field
        /// from a zero value. EtherType and protocol are cast by value to the message's enum types.
        /// </summary>
        internal void SendFilterRule(int ruleId, int groupId, byte[] macAddress, bool useMacAddress, uint sourceAddress, bool useSourceAddress, uint destinationAddress, bool useDestinationAddress, AddressRange addresses, bool useAddresses, UInt16 sourcePort, bool useSourcePort, UInt16 destinationPort, bool useDestinationPort, EthernetType etherType, bool useEtherType, IPProtocolType protocol, bool useProtocol)
        {
            ResultCode code = ResultCode.SetFilterRule;
            FilterRuleMessage message = new FilterRuleMessage();
            message.RuleId = ruleId;
            message.GroupId = groupId;
            message.UseMacAddress = useMacAddress;
            message.MacAddress = macAddress;
            message.SourceAddress = sourceAddress;
            message.UseSourceAddress = useSourceAddress;
            message.DestinationAddress = destinationAddress;
            message.UseDestinationAddress = useDestinationAddress;
            message.Addresses = addresses;
            message.UseAddresses = useAddresses;
            message.SourcePort = sourcePort;
            message.UseSourcePort = useSourcePort;
            message.DestinationPort = destinationPort;
            message.UseDestinationPort = useDestinationPort;
            message.EtherType = (EthernetTypeValue)etherType;
            message.UseEtherType = useEtherType;
            message.Protocol = (IPProtocolValue)protocol;
            message.UseProtocol = useProtocol;
            SendData(code, message);
        }

        internal void RequestFolder(int folderId)
        {
            ResultCode code = ResultCode.RequestFolder;
            FolderRequestMessage message = new FolderRequestMessage();
            message.FolderId = folderId;
            // Folder requests always use folder mode, unlike the sort and view senders, which
            // choose the mode from their ids.
            message.Mode = FolderMode.folder;
            SendData(code, message);
        }

        internal void SendSortMode(int deviceId, int folderId)
        {
            ResultCode code = ResultCode.SetSortMode;
            SortModeMessage message = new SortModeMessage();
            // A nonzero device id takes priority. For example, deviceId 0 with folderId 7 sends Id
            // 7 in folder mode, while deviceId 3 with folderId 7 sends Id 3 in device mode.
            int id = deviceId != 0 ? deviceId : folderId;
            message.Id = id;
            message.Mode = deviceId != 0 ? FolderMode.device : FolderMode.folder;
            SendData(code, message);
        }

        internal void SendViewMode(int deviceId, int folderId)
        {
            ResultCode code = ResultCode.SetViewMode;
            ViewModeMessage message = new ViewModeMessage();
            // Uses the same rule as SendSortMode: the device id and device mode are used when the
            // device id is nonzero, and otherwise the folder id and folder mode.
            int id = deviceId != 0 ? deviceId : folderId;
            message.Id = id;
            message.Mode = deviceId != 0 ? FolderMode.device : FolderMode.folder;
            SendData(code, message);
        }

        internal void SendItemState(int itemId, int state, FolderMode mode)
        {
            ResultCode code = ResultCode.SetItemState;
            ItemStateMessage message = new ItemStateMessage();
            // The caller chooses the mode here, so the item id is sent as given and is not picked
            // from a device id or folder id.
            message.ItemId = itemId;
            message.State = state;
            message.Mode = mode;
            SendData(code, message);
        }

        internal void SendTimer(int seconds)
        {
            // The seconds value is passed through unchanged, with no range check here.
            ResultCode code = ResultCode.SetTimer;
            TimerMessage message = new TimerMessage();
            message.Seconds = seconds;
            SendData(code, message);
        }
        #endregion
    }
}
