using System;
using System.Collections;
using System.Windows.Input;

namespace App.Firewall {

    internal sealed partial class ServerManager : System.ComponentModel.INotifyPropertyChanged, IRemoteSessionHost, IServerSession {

        /// <summary>
        /// The window starts at DateTimeOffset.MinValue with a zero offset and ends one second
        /// before this time tomorrow. For example, at 10:00 local it ends at 09:59:59 the next day,
        /// with the local offset.
        /// </summary>
        public void SendSessionRecord(int id, ObjectKind kind) {
            System.DateTime end = default(System.DateTime);
            System.DateTimeOffset start = default(System.DateTimeOffset);
            start = System.DateTimeOffset.MinValue;
            System.DateTime now = System.DateTime.Now;
            end = now;
            System.DateTime nextDay = end.AddDays(1D);
            end = nextDay;
            TimeWindowRecord record = default(TimeWindowRecord);
            System.DateTimeOffset until = default(System.DateTimeOffset);
            // DateTime.Now is local, so the offset taken here is the machine's local offset.
            until = new System.DateTimeOffset(end.AddSeconds(-1));
            record.hwh = string.Empty;
            record.hwi = id;
            record.hwj = kind;
            record.hwk = string.Empty;
            record.hwl = RecordCategory.All;
            record.hwm = RecordSeverity.All;
            record.hwn = new OffsetTimestamp(start.DateTime, start.Offset);
            record.hwo = new OffsetTimestamp(until.DateTime, until.Offset);
            // The records share the operation log query's shape (author, target, operation, result,
            // time span), so the log page is cleared before they come.
            MainApplication.MainWindow.servicePanel.GetCriteria().ResetFilters();
            // The request is sent before the reports panel is shown.
            MainApplication.Manager.SendMessage(MessageKind.SessionRecordRequest, (object)record);
            MainApplication.MainWindow.mup(PanelKind.DeviceGroup.Reports);
        }

        private void InvokeStateRefreshOnUiThread() {
            // LoadSortSettings is marshalled to the dispatcher returned by hqa().
            Dispatcher2.hqa().Invoke((Action)this.LoadSortSettings, new object[0]);
        }

        private void InvokeOnDispatcher() {
            Dispatcher2.hqa().Invoke(new Action(DelegateCache.Instance.StopDispatcher), new object[0]);
        }

        public ServerState CurrentDataState {
            get {
                return this.connectionState;
            }
            private set {
                // Both notifications are raised only on a real change. TreeViewBackgroundText is
                // derived from connectionState, so it must be raised with it.
                if (connectionState != value) {
                    connectionState = value;
                    OnPropertyChanged("CurrentDataState");
                    OnPropertyChanged("TreeViewBackgroundText");
                }
            }
        }

        public string TreeViewBackgroundText {
            get {
                if (this.connectionState == ServerState.Retrieving)
                    return "Please wait...";
                // The no-product message appears only once retrieval has finished with zero
                // directories. While retrieving, the wait text takes precedence.
                if (this.connectionState == ServerState.Retrieved && this.directories.Count == 0)
                    return ProductsTreeViewResources.msgNoProduct;
                return string.Empty;
            }
        }

        /// <summary>
        /// LastServerError is cleared before the domain requests are sent. The log upload runs
        /// last, synchronously, on the calling thread.
        /// </summary>
        public void ResetConnection() {
            if (protocolClient.IsLastDisconnectionInteractive || this.IsCreatingDomain) {
                InvokeRefreshUi();
            } else {
                ScheduleStateUpdate(false);
            }
            InvokeStateRefreshOnUiThread();
            SendSessionState(0);
            LastServerError = string.Empty;
            RequestDomainRefresh();
            RequestDomainState();
            UploadLogFiles();
        }

        private void ApplyRegistrySettings() {
            // A zero value in ProxyEnvironment means not set. A value is written and saved only
            // when it is nonzero and differs from the current one, so an unchanged setting causes
            // no write. The port falls back to 443 when the key is missing.
            if (ProxyEnvironment.cxb != 0 && AppConfig.grw().gsf("server_port", 443) != ProxyEnvironment.cxb) {
                AppConfig.grw().gsh("server_port", ProxyEnvironment.cxb.ToString());
                AppConfig.grw().gsj();
            }
            if (ProxyEnvironment.cwy != 0 && this.GetAuthenticationMode() != ProxyEnvironment.cwy) {
                AppConfig.grw().gsh("dns_server_ip", ((int)ProxyEnvironment.cwy).ToString());
                AppConfig.grw().gsj();
            }
        }

        /// <summary>
        /// Each error_*.log file is sent as its own ErrorLog message and then deleted. If reading,
        /// sending or deleting fails, the file stays on disk for the next upload and the loop
        /// moves on. GetFiles is outside the try, so a missing log directory throws to the caller.
        /// </summary>
        private void UploadLogFiles() {
            foreach (string path in System.IO.Directory.GetFiles(AppConfig.grw().gsc(), "error_*.log")) {
                try {
                    using (System.IO.TextReader reader = new System.IO.StreamReader(path)) {
                        string content = reader.ReadToEnd();
                        ConfigPayload payload = default(ConfigPayload);
                        payload.dgs = content;
                        payload.dgw = LogFileReader.ghr();
                        payload.dgu = LogFileReader.ghu();
                        payload.dgv = LogFileReader.ghv();
                        var info = LogFileReader.ghm();
                        payload.dgt = info.gie;
                        payload.dgx = info.gig;
                        payload.dgy = info.gii;
                        if (this.SendMessage(MessageKind.ErrorLog, (object)payload) < 0) {
                            continue;
                        }
                    }
                    // The delete must run after the reader is disposed, because on Windows a file
                    // still open for reading cannot be deleted. It is reached only when the send
                    // neither threw nor reported a failure.
                    System.IO.File.Delete(path);
                } catch {
                    continue;
                }
            }
        }

        public void SendAttachment(byte[] data, string name) {
            AttachmentPayload payload = default(AttachmentPayload);
            payload.duk = data;
            payload.dul = name;
            MainApplication.Manager.SendMessage(MessageKind.Attachment, (object)payload);
        }

        public void SendBinaryPayload(byte[] data, string name) {
            BinaryPayload payload = default(BinaryPayload);
            payload.fiq = data;
            payload.fir = name;
            MainApplication.Manager.SendMessage((byte[])null, MessageKind.BinaryPayload, (object)payload);
        }

        public void SendRawData(byte[] data) {
            RawDataPayload payload = default(RawDataPayload);
            payload.hhn = data;
            MainApplication.Manager.SendMessage((byte[])null, MessageKind.RawData, (object)payload);
        }

        public void SendEndpoint(string host, string name, int port) {
            EndpointPayload payload = default(EndpointPayload);
            payload.haz = host;
            payload.hba = name;
            payload.hbb = port;
            MainApplication.Manager.SendMessage((byte[])null, MessageKind.Endpoint, (object)payload);
        }

        public bool IsServerPrivate {
            get {
                // An unset URL falls back to ConnectServer1, which counts as not private. Any URL
                // that matches none of the four known servers, ignoring case, is treated as
                // private.
                string url = AppConfig.grw().gsg("customer_server_url", LocalizationResources.AppResources.ConnectServer1);
                if (!url.Equals(LocalizationResources.AppResources.ConnectServer1, StringComparison.InvariantCultureIgnoreCase) &&
                    !url.Equals(LocalizationResources.AppResources.ConnectServer2, StringComparison.InvariantCultureIgnoreCase) &&
                    !url.Equals(RemoteServers.PilotServer, StringComparison.InvariantCultureIgnoreCase) &&
                    !url.Equals(RemoteServers.OptServer, StringComparison.InvariantCultureIgnoreCase)) {
                    return true;
                }
                return false;
            }
        }

        public bool IsServerTest {
            get {
                // Uses the same ConnectServer1 fallback, so an unset URL is never treated as a
                // test server.
                string url = AppConfig.grw().gsg("customer_server_url", LocalizationResources.AppResources.ConnectServer1);
                return url.Equals(RemoteServers.TestServer, StringComparison.InvariantCultureIgnoreCase) || url.Equals(RemoteServers.TestWebUrl, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private void ShowLoginResult(string first, string second, string third, string fourth) {
            LoginRequest2 request = default(LoginRequest2);
            request.btl = first;
            request.btm = second;
            request.btn = third;
            request.bto = fourth;
            LoginOperation operation = new LoginOperation(request);
            // Any result other than accepted, including a failed operation reported as false, is
            // shown as ERR.
            operation.iey(new LoginResultCallback((bool accepted) => {
                if (accepted) {
                    MainApplication.MainWindow.mue(One_EULA.ACCEPTED);
                    return;
                }
                MainApplication.MainWindow.mue(One_EULA.ERR);
                return;
            }));
            operation.ifa();
        }

        public System.Collections.IList SelectedDevices {
            get {
                return pendingRequests;
            }
            set {
                pendingRequests = value;
                OnPropertyChanged("SelectedDevices");
            }
        }

        public System.Windows.Input.ICommand UpdateCommand {
            get {
                // Each command is created on first access and cached, so every binding shares one
                // instance and its CanExecute delegate.
                return this.cachedUpdateCommand ?? (this.cachedUpdateCommand = new RelayCommand((object parameter) => {
                    this.StartUpdate();
                }, DelegateCache.Instance.CanUpdate));
            }
        }

        public System.Windows.Input.ICommand AbortUpdateCommand {
            get {
                return this.cachedAbortUpdateCommand ?? (this.cachedAbortUpdateCommand = new RelayCommand((object parameter) => {
                }, DelegateCache.Instance.CanAbortUpdate));
            }
        }

        public System.Windows.Input.ICommand FocusCommand {
            get {
                return this.cachedFocusCommand ?? (this.cachedFocusCommand = new RelayCommand(DelegateCache.Instance.Focus, DelegateCache.Instance.CanFocus));
            }
        }

        public System.Windows.Input.ICommand ConnectDisconnectCommand {
            get {
                return this.cachedConnectDisconnectCommand ?? (this.cachedConnectDisconnectCommand = new RelayCommand(this.OnRetryRequested, DelegateCache.Instance.CanConnectDisconnect));
            }
        }

        public RelayCommand RefreshCommand {
            get {
                // Always executable. Each run starts a new session request.
                return this.cachedRefreshCommand ?? (this.cachedRefreshCommand = new RelayCommand((object parameter) => {
                    this.RequestSessionStart();
                }, (object parameter) => {
                    return true;
                }));
            }
        }

        public RelayCommand HideItemCommand {
            get {
                return this.caCommand ?? (this.caCommand = new RelayCommand(DelegateCache.Instance.HideItem, (object parameter) => {
                    return true;
                }));
            }
        }

        public RelayCommand CheckProductUpdate {
            get {
                return this.browseCommand ?? (this.browseCommand = new RelayCommand((object parameter) => {
                    this.CheckProductUpdates(true);
                }, (object parameter) => {
                    return true;
                }));
            }
        }

        public void Shutdown() {
            // AutoConnect is set before the dispatcher stop and before dlm is called.
            AutoConnect = true;
            InvokeOnDispatcher();
            protocolClient.dlm();
        }

        internal void ApplyPassword(string password) {
            this.UserPassword = password;
            this.ConnectWithStoredCredentials();
        }

        private void ConnectWithStoredCredentials() {
            // dld(false) runs before the credentials are trimmed and sent. ResetAccount passes
            // true instead.
            ServerProtocol.dld(false);
            ConnectUsingTrimmedCredentials(false);
        }

        private void ConnectUsingTrimmedCredentials(bool flag) {
            // Only spaces are trimmed, not tabs or other whitespace. The trimmed values are
            // written back to the properties. The password is passed as it is.
            Domain = Domain.Trim(' ');
            UserName = UserName.Trim(' ');
            ConnectWithCredentials(Domain, UserName, UserPassword, flag);
        }

        /// <summary>
        /// The error text is cleared and the proxy settings and server addresses are reloaded
        /// before dlc, so each attempt uses the current settings.
        /// </summary>
        private void ConnectWithCredentials(string domain, string userName, string password, bool flag) {
            LastServerError = string.Empty;
            this.LoadProxySettings(protocolClient);
            this.UpdateServerAddresses();
            protocolClient.dlc(domain, userName, password, flag);
        }

        /// <summary>
        /// Clears local sign-in state before dld(true) is called.
        /// </summary>
        public void ResetAccount() {
            AccountID = 0;
            SignedIn = false;
            LastServerError = string.Empty;
            ConnectionIssue = false;
            ServerProtocol.dld(true);
        }

        /// <summary>
        /// The password is emptied first, so a later ConnectWithStoredCredentials cannot reuse it.
        /// </summary>
        public void ClearPasswordAndReset() {
            this.UserPassword = string.Empty;
            this.ResetAccount();
        }

        public void QueueBackgroundWork() {
            // OnToggleConnection runs on a thread-pool thread with null state, not on the UI
            // thread.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.OnToggleConnection));
        }

        /// <summary>
        /// Always returns 0 and discards the result of dne, unlike the overload below, which passes
        /// that result through.
        /// </summary>
        public int SendMessage(byte[] data, MessageKind kind, object payload) {
            ProtocolClient client = ServerProtocol;
            client.dne(data, kind, payload, SendOptions.None);
            return 0;
        }

        public int SendMessage(MessageKind kind, object payload) {
            ProtocolClient client = ServerProtocol;
            return client.dne(null, kind, payload, SendOptions.None);
        }

        internal void SendDeviceName(string name) {
            DeviceNamePayload payload = default(DeviceNamePayload);
            payload.fip = name;
            this.SendMessage(MessageKind.DeviceName, (object)payload);
        }

        internal void SendCounterValue(int value) {
            CounterPayload payload = default(CounterPayload);
            payload.ixp = value;
            this.SendMessage(MessageKind.Counter, (object)payload);
        }

        internal void SendFlagValue(int value) {
            FlagPayload payload = default(FlagPayload);
            payload.hgf = value;
            this.SendMessage(MessageKind.Flag, (object)payload);
        }

        internal void SendRetryCount2(int value) {
            RetryPayload payload = default(RetryPayload);
            payload.bcj = value;
            this.SendMessage(MessageKind.RetryCount, (object)payload);
        }

        internal void SendBufferSize(int value) {
            BufferSizePayload payload = default(BufferSizePayload);
            payload.bqn = value;
            this.SendMessage(MessageKind.BufferSize, (object)payload);
        }

        internal void SendEpochValue(int value) {
            EpochPayload payload = default(EpochPayload);
            payload.iep = value;
            this.SendMessage(MessageKind.Epoch, (object)payload);
        }

        internal void SendRange(int from, int to) {
            RangePayload payload = default(RangePayload);
            payload.gtp = from;
            payload.gtq = to;
            this.SendMessage(MessageKind.Range, (object)payload);
        }

        internal void SendEthernetFrame(int sourceId, int targetId, byte[] macAddress, bool hasMacAddress, uint sourceAddress, bool hasSourceAddress, uint destinationAddress, bool hasDestinationAddress, IpAddressKind addressKind, bool hasAddressKind, ushort sourcePort, bool hasSourcePort, ushort destinationPort, bool hasDestinationPort, EthernetFrameType.EthernetType etherType, bool hasEtherType, EthernetFrameType.IPProtocolType ipProtocol, bool hasIpProtocol) {
            // Every value is paired with a has-flag. The enum values are cast to the payload's own
            // protocol types, so the two enum sets must keep matching numeric values.
            EthernetFramePayload payload = new EthernetFramePayload() {
                ikz = sourceId,
                    ila = targetId,
                    ilb = hasMacAddress,
                    ilc = macAddress,
                    ilg = sourceAddress,
                    ilf = hasSourceAddress,
                    ili = destinationAddress,
                    ilh = hasDestinationAddress,
                    ilk = addressKind,
                    ilj = hasAddressKind,
                    ilo = sourcePort,
                    iln = hasSourcePort,
                    ilq = destinationPort,
                    ilp = hasDestinationPort,
                    ile = (EthernetProtocol)etherType,
                    ild = hasEtherType,
                    ilm = (ProtocolKind)ipProtocol,
                    ill = hasIpProtocol
            };
            this.SendMessage(MessageKind.EthernetFrame, (object)payload);
        }

        internal void SendFolderRequest(int folderId) {
            FolderRequestPayload payload = new FolderRequestPayload() {
                buj = folderId, buk = BoolFlag.folder
            };
            this.SendMessage(MessageKind.FolderRequest, (object)payload);
        }

        internal void SendCapacityRequest(int folderId, int driveId) {
            CapacityRequestPayload payload = default(CapacityRequestPayload);
            // A nonzero folder id wins and is tagged as a folder; otherwise the drive id is sent
            // as a drive. For example, (3, 7) sends 3 as a folder and (0, 7) sends 7 as a drive.
            payload.cap = folderId != 0 ? folderId : driveId;
            payload.caq = folderId != 0 ? BoolFlag.folder : BoolFlag.drive;
            this.SendMessage(MessageKind.CapacityRequest, (object)payload);
        }

        internal void SendWriteRequest(int folderId, int driveId) {
            WriteRequestPayload payload = default(WriteRequestPayload);
            // Uses the same folder-over-drive rule as SendCapacityRequest, so a folder id of zero
            // means no folder.
            payload.awb = folderId != 0 ? folderId : driveId;
            payload.awc = folderId != 0 ? BoolFlag.folder : BoolFlag.drive;
            this.SendMessage(MessageKind.WriteRequest, (object)payload);
        }

        internal void SendTimeRange(int from, int to, BoolFlag kind) {
            TimeRangePayload payload = new TimeRangePayload() {
                bti = from, btj = to, btk = kind
            };
            this.SendMessage(MessageKind.TimeRange, (object)payload);
        }

        internal void SendEhfValue(int value) {
            EhfPayload payload = default(EhfPayload);
            payload.ehf = value;
            this.SendMessage(MessageKind.Ehf, (object)payload);
        }

        /// <summary>
        /// The result is read only after Invoke returns. It stays null unless SelectDevice sets it.
        /// </summary>
        private DeviceViewModel InvokeAndGetResult(byte[] guid) {
            ServerManager.InvokeHelper helper = new ServerManager.InvokeHelper();
            helper.Owner = this;
            helper.Guid = guid;
            helper.SelectedDevice2 = null;
            Dispatcher2.hqa().Invoke((Action)helper.SelectDevice, new object[0]);
            return helper.SelectedDevice2;
        }
    }
}
