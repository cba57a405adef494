using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using App.Management;
using ControlCenter;

namespace App.Firewall
{
    /// <summary>
    /// The server hub's shared state, its construction (the protocol client, the collections the views
    /// bind, the settings it restores) and the members its other parts and the pages call. The main window
    /// subscribes to StatusEvents; the dispatcher (ServerManager.Dispatcher.cs) and the session part
    /// (ServerManager.ServerEvents.cs) raise it.
    /// </summary>
    internal sealed partial class ServerManager
    {
        /// <summary>
        /// What the main window refreshes when the session is reset (MainWindow.OnPolicyApplied calls
        /// its one method). Nothing sets it, so the call does nothing.
        /// </summary>
        public SessionResetTarget nqe;

        /// <summary>How often the hub retries a connection that dropped without the user asking.</summary>
        private const double ReconnectInterval = 10000;

        private PropertyChangedEventHandler propertyChanged;

        private ProtocolClient protocolClient;
        private readonly ManualResetEvent validatedEvent = new ManualResetEvent(false);
        private readonly AutoResetEvent waitHandle = new AutoResetEvent(false);
        private readonly System.Timers.Timer reconnectTimer;
        private readonly Dictionary<byte[], SessionKey> sessionCache = new Dictionary<byte[], SessionKey>(new ByteArrayComparer());
        /// <summary>The kinds of the account pages' requests: their answers go to the account callback.</summary>
        private readonly HashSet<MessageKind> accountRequestKinds = new HashSet<MessageKind>();
        private MessageHandler messageReceived;
        private MessageHandler accountResultCallback;

        private DomainProperties domainProperties;
        private VersionChecker versionCtrl;
        private ObservableCollection<DirectoryItem> directories;
        private DeviceCollection<DeviceViewModel> devices;
        private ListCollectionView deviceCollectionView;
        private ObservableCollection<ConnectionInfo> connectionItems;
        private ConnectionLog connectionLog;
        private DirectoryItem selectedDirectory;
        private DeviceViewModel selectedDevice;
        private IList pendingRequests;
        private Dictionary<P2PConnectionMode, string> p2pConnectionOptions;
        private IList<ServerEntry> servers;
        private VPNTransportProtocolEnum selectedVpnTransportProtocol;
        private AnonymousDeviceInfo errorReporter;
        private ServerState connectionState;

        private string lastError;
        private string lastServerError;
        private string relayAddress;
        private string localRelayAddress;
        private string domain;
        private string domainEdit;
        private string connectionTag;
        private string clientVersion;
        private string defaultLabel;
        private string email;
        private int accountId;
        private int onlineCount;
        private int maxRetries;
        private int pingIntervalSeconds;
        private int licensedCount;
        private bool isBusy;
        private bool isDirty;
        private bool isRefreshing;
        private bool deviceAccessEnabled;
        private bool canReceiveAssistance;
        private bool assistanceRequested;
        private bool accessValidated;
        private bool connectionIssue;

        private ICommand cachedUpdateCommand;
        private ICommand cachedAbortUpdateCommand;
        private ICommand cachedFocusCommand;
        private ICommand cachedConnectDisconnectCommand;
        private RelayCommand cachedRefreshCommand;
        private RelayCommand caCommand;
        private RelayCommand browseCommand;

        public event NotificationHandler StatusEvents;

        /// <summary>
        /// Builds the empty tree, device list and connection list the views bind, the protocol client, and
        /// restores the user, domain and server addresses its setters store, and whether access to the
        /// server was validated before.
        /// </summary>
        public ServerManager()
        {
            directories = new ObservableCollection<DirectoryItem>();
            devices = new DeviceCollection<DeviceViewModel>();
            deviceCollectionView = new ListCollectionView(devices);
            connectionItems = new ObservableCollection<ConnectionInfo>();
            domainProperties = new DomainProperties();
            selectedVpnTransportProtocol = LoadVpnTransportProtocol();
            relayAddress = AppConfig.Instance.GetValue(":A;M", string.Empty);
            domain = AppConfig.Instance.GetValue(":A;:", string.Empty);
            domainEdit = domain;
            connectionTag = AppConfig.Instance.GetValue(":A;\"", string.Empty);
            clientVersion = AppConfig.Instance.GetValue(":A;4", string.Empty);
            accessValidated = AppConfig.GetInstance().LoadStringFromRegistry("AccessServerValidated", bool.FalseString) == bool.TrueString;
            if (accessValidated)
            {
                validatedEvent.Set();
            }
            DisableUpdateButton();
            protocolClient = new ProtocolClient(this, this);
            reconnectTimer = new System.Timers.Timer(ReconnectInterval);
            reconnectTimer.Elapsed += OnReconnectTimer;
        }

        /// <summary>The states of the directory data the tree shows (TreeViewBackgroundText).</summary>
        public enum ServerState
        {
            Loading,
            Retrieving,
            Retrieved,
            GetChildrenInfo,
        }

        /// <summary>
        /// Every message the protocol client receives: the answers to the account pages' requests go to
        /// their callback, and every message goes through the dispatcher (HandleMessage).
        /// </summary>
        void IServerSession.HandleMessage(object sender, MessageReceivedArgs args)
        {
            MessageHandler callback = accountResultCallback;
            bool accountAnswer;
            lock (accountRequestKinds)
            {
                // A password change is answered once: its kind goes with the answer, so a later change at
                // sign-in (PasswordDialog) is answered to the dialog alone.
                accountAnswer = args.Envelope.Header.Kind == MessageKind.ChangePasswordResult ? accountRequestKinds.Remove(MessageKind.ChangePasswordResult) : accountRequestKinds.Contains(args.Envelope.Header.Kind);
            }
            if (accountAnswer && callback != null)
            {
                callback(this, args);
            }
            HandleMessage(sender, args);
        }

        /// <summary>True while the connection is down although the user did not end it; the hub keeps retrying.</summary>
        public bool ConnectionIssue
        {
            get { return connectionIssue; }
            set
            {
                if (connectionIssue == value)
                {
                    return;
                }
                connectionIssue = value;
                OnPropertyChanged("ConnectionIssue");
                OnPropertyChanged("SignInDisplay");
            }
        }

        /// <summary>Set when the hub shuts down, as the sessions it leaves are ended by the hub itself.</summary>
        public bool AutoConnect { get; set; }

        public ProxyKind ProxyType { get; set; }

        public string ProxyAddress { get; set; }

        public int ProxyPort { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyPassword { get; set; }

        /// <summary>The e-mail address typed on the home page.</summary>
        public string EMail
        {
            get { return email; }
            set
            {
                if (email == value)
                {
                    return;
                }
                email = value;
                OnPropertyChanged("EMail");
            }
        }

        /// <summary>Whether the user signed in through an external identity provider (the account pages set it).</summary>
        public bool LoggedWithExternalAuthentication { get; set; }

        /// <summary>Whether the product update check runs once access to the server is validated (setting "CheckUpdateAtStartup", on when unset).</summary>
        public bool CheckUpdateAtStartup
        {
            get { return AppConfig.GetInstance().GetInt("CheckUpdateAtStartup", 1) != 0; }
        }

        /// <summary>Whether the start page shows the product news (setting "ShowProductNews", on when unset).</summary>
        public bool ShowProductNews
        {
            get { return AppConfig.GetInstance().GetInt("ShowProductNews", 1) != 0; }
        }

        /// <summary>The release channel the product updates come from (setting "ReleaseBranch").</summary>
        public App.Views.ReleaseChannel ReleaseBranchUpdate
        {
            get { return (App.Views.ReleaseChannel)AppConfig.GetInstance().GetInt("ReleaseBranch", 0); }
        }

        /// <summary>The last account list the server sent (MessageKind.AccountList).</summary>
        public AccountList Accounts { get; private set; }

        /// <summary>The last group list the server sent (MessageKind.GroupList).</summary>
        public GroupList Groups { get; private set; }

        /// <summary>The last computer list the server sent (MessageKind.ComputerList).</summary>
        public ComputerList Computers { get; private set; }

        /// <summary>The last statistics the server sent (MessageKind.Statistics).</summary>
        public Statistics DomainStatistics { get; private set; }

        private void ApplyAccountList(AccountList accounts)
        {
            Accounts = accounts;
            OnPropertyChanged("Accounts");
        }

        private void ApplyGroupList(GroupList groups)
        {
            Groups = groups;
            OnPropertyChanged("Groups");
        }

        private void ApplyComputerList(ComputerList computers)
        {
            Computers = computers;
            OnPropertyChanged("Computers");
        }

        private void ApplyStatistics(Statistics statistics)
        {
            DomainStatistics = statistics;
            OnPropertyChanged("DomainStatistics");
        }

        /// <summary>Subscribes a handler to the messages the dispatcher passes on (AddStatusHandler, as MapViewModel calls it).</summary>
        public void AddEventHandler(MessageHandler handler)
        {
            AddStatusHandler(handler);
        }

        /// <summary>The domain settings page's handler of the server's messages: it gets every message the dispatcher passes on.</summary>
        public void AddAction(MessageHandler handler)
        {
            AddStatusHandler(handler);
        }

        /// <summary>The account pages' handler of the answers to their requests.</summary>
        public void SetAccountResultCallBack(MessageHandler handler)
        {
            accountResultCallback = handler;
        }

        /// <summary>Sends one of the account pages' requests; its answer goes to the account callback.</summary>
        public void AccountRequest(MessageKind kind, object request)
        {
            lock (accountRequestKinds)
            {
                accountRequestKinds.Add(kind);
            }
            SendMessage(kind, request);
        }

        /// <summary>The account page's password change: its answer comes as ChangePasswordResult, which goes to the account callback too.</summary>
        public void Change_Password(string currentPassword, string newPassword)
        {
            lock (accountRequestKinds)
            {
                accountRequestKinds.Add(MessageKind.ChangePasswordResult);
            }
            AccountRequest(MessageKind.ChangePassword, new PasswordChange { CurrentPassword = currentPassword, NewPassword = newPassword });
        }

        public void Request_User_Info()
        {
            AccountRequest(MessageKind.UserInfoRequest, new UserInfoRequest { AccountId = AccountID });
        }

        public void Request_Email_Activation()
        {
            AccountRequest(MessageKind.EmailActivationRequest, new UserInfoRequest { AccountId = AccountID });
        }

        /// <summary>Sends a request of the pages (the domain licence and recovery requests).</summary>
        public void SendRequest(MessageKind kind, object request)
        {
            SendMessage(kind, request);
        }

        /// <summary>Sends a request of the dialogs (the domain operation log query).</summary>
        public void SendCommand(MessageKind kind, object request)
        {
            SendMessage(kind, request);
        }

        /// <summary>Sends a server operation (MapViewModel asks for the devices' locations this way).</summary>
        public void DoServerOperation(MessageKind kind, object data)
        {
            SendMessage(kind, data);
        }

        /// <summary>Asks the server for the devices' locations.</summary>
        public void UpdateGeolocation()
        {
            SendMessage(MessageKind.QueryReceivedGeolocations, null);
        }

        /// <summary>
        /// Creates the domain being edited with its first administrator: the domain settings page's name for
        /// CreateDomainAccount, which takes the same six values in the same order.
        /// </summary>
        public void CreateDomain(string adminUserName, string adminPassword, string adminEmail, string adminFirstName, string adminLastName, string adminPhone)
        {
            CreateDomainAccount(adminUserName, adminPassword, adminEmail, adminFirstName, adminLastName, adminPhone);
        }

        /// <summary>Saves the domain being edited (the domain settings page's name for SaveDomainContact).</summary>
        public void SaveDomain()
        {
            SaveDomainContact();
        }

        public void UnregisterLicense(string domainName)
        {
            SendMessage(MessageKind.UnregisterLicense, new TextPacket { Text = domainName });
        }

        /// <summary>
        /// Releases a licence of a device; the reply (MessageKind.DeleteFolder, DeleteFolderHandler) names the
        /// same device and serial number and takes the licence off the device.
        /// </summary>
        public void License_Device_Unregister(byte[] deviceGuid, string serialNumber)
        {
            SendMessage(MessageKind.DeleteFolder, new DeviceLicenseRelease { DeviceGuid = deviceGuid, SerialNumber = serialNumber });
        }

        /// <summary>Asks for the rules of a firewall policy; the reply (MessageKind.LoadRules) rebuilds its rule list.</summary>
        public void RequestFirewallRules(int policyId)
        {
            SendMessage(MessageKind.LoadRules, new ObjectRequest { Id = policyId });
        }

        /// <summary>Asks for a device's firewall policy associations; the reply (MessageKind.LoadPolicies) loads them and its default action.</summary>
        public void FirewallPolicy_Association_GetAll(int deviceId)
        {
            SendMessage(MessageKind.LoadPolicies, new ObjectRequest { Id = deviceId });
        }

        /// <summary>Lets the protocol client send before signing in: domain creation connects without a sign-in.</summary>
        private void AllowAccessToServer()
        {
            LoadProxySettings(protocolClient);
            UpdateServerAddresses();
        }

        /// <summary>Asks for the details of a tree object; the dispatcher applies them when they arrive.</summary>
        public void OpenEditor(int id, DirectoryObjectType type)
        {
            MessageKind kind;
            switch (type)
            {
                case DirectoryObjectType.Machine:
                    kind = MessageKind.LoadComputerDetails;
                    break;
                case DirectoryObjectType.Folder:
                    kind = MessageKind.LoadFolderDetails;
                    break;
                case DirectoryObjectType.User:
                    kind = MessageKind.LoadUser;
                    break;
                case DirectoryObjectType.Group:
                    kind = MessageKind.LoadGroupAssignment;
                    break;
                case DirectoryObjectType.FirewallPolicy:
                    kind = MessageKind.LoadRuleDetails;
                    break;
                default:
                    return;
            }
            SendMessage(kind, new ObjectRequest { Id = id });
        }

        /// <summary>Asks the server for a folder's contents again (0 is the whole domain), as the hub does when its tree is out of step.</summary>
        public void RefreshDirectory(int folderId)
        {
            SendSessionState(folderId);
        }

        /// <summary>Asks the server for the connection log entries that match the search page's filters.</summary>
        public void SearchConnections(int userId, string userName, int deviceId, string deviceName, DateTime from, DateTime to)
        {
            ConnectionSearch search = new ConnectionSearch
            {
                UserId = userId,
                UserName = userName,
                DeviceId = deviceId,
                DeviceName = deviceName,
                From = from,
                To = to
            };
            SendMessage(MessageKind.LoadSessions, search);
        }

        /// <summary>Asks for the comment of a connection; the answer (MessageKind.ConnectionComment) fills the list entry.</summary>
        public void RequestComment(int connectionId)
        {
            SendMessage(MessageKind.ConnectionComment, new ConnectionCommentRequest { ConnectionId = connectionId });
        }

        /// <summary>Asks for the events of a connection (the connection log page).</summary>
        public void RequestConnectionLogs(int connectionId)
        {
            SendMessage(MessageKind.ConnectionLogsRequest, new ConnectionCommentRequest { ConnectionId = connectionId });
        }

        /// <summary>
        /// Asks for a comment on a device session that ended, in a prompt owned by the device window, and
        /// sends it for the connection.
        /// </summary>
        public void InsertConnectionComment(byte[] deviceGuid, int connectionId, Window owner)
        {
            TextInputDialog dialog = new TextInputDialog();
            dialog.Owner = owner;
            dialog.ShowDialog();
            if (dialog.FinalResult.GetValueOrDefault(false))
            {
                ConnectionCommentRequest comment = new ConnectionCommentRequest
                {
                    DeviceGuid = deviceGuid,
                    ConnectionId = connectionId,
                    Comment = dialog.InputTextBox.Text
                };
                SendMessage(MessageKind.SaveComment, comment);
            }
        }

        /// <summary>A device window closed: its session is no longer held, and its tools are disposed.</summary>
        public void RemoveDeviceWindow(ChatDevice device)
        {
            protocolClient.RemoveDevice(device);
            device.Dispose();
        }

        /// <summary>Each time the start page shows, the sign-in texts it shows are read again.</summary>
        public void OnStartPageShown()
        {
            OnPropertyChanged("SignInDisplay");
            OnPropertyChanged("ServerConnectionStatusDisplay2");
        }

        /// <summary>The device of the tree with this id, or null.</summary>
        internal DeviceViewModel FindDevice(int deviceId)
        {
            if (DirectoryViewModel.Count == 0)
            {
                return null;
            }
            return DirectoryViewModel[0].FindDescendant<DeviceViewModel>(deviceId);
        }

        /// <summary>Shows a notice of the server with its title.</summary>
        private void ShowNotice(string title, string text)
        {
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(() => App.Views.MainWindow.ShowMessageBoxWithOwner(title, MainApplication.shellWindow, text, MessageBoxImage.Asterisk)));
        }

        /// <summary>
        /// On a private server a device that cannot join is registered by hand: the address and port of
        /// the reply are shown together with the two configured server addresses.
        /// </summary>
        private void OpenPrivateServerConnection(string address, int port, string firstServer, string secondServer)
        {
            MainApplication.shellWindow.ShowMessage(string.Join(Environment.NewLine, address, port.ToString(), firstServer, secondServer), MessageBoxImage.Asterisk);
        }

        /// <summary>A sign-in reply came: the settings are applied before its result is handled (as OnServerResult does).</summary>
        private void EndSignIn()
        {
            OnLoadRequested();
        }

        /// <summary>Completes the sign-in with the account id the reply set.</summary>
        public void CompleteSignIn()
        {
            CompleteSignIn(AccountID);
        }

        /// <summary>The server restored the session: the sign-in completes with the stored account id.</summary>
        private void ResumeSession()
        {
            CompleteSignIn(AccountID);
        }

        /// <summary>After an interactive disconnect the views are cleared.</summary>
        private void RefreshView()
        {
            ClearViewState();
        }

        /// <summary>Clears the views on the UI thread (InvokeRefreshUi).</summary>
        private void UpdateUi()
        {
            ClearViewState();
        }

        /// <summary>Runs the product update check of the version controller, when one is set.</summary>
        private void CheckForUpdate(bool mandatory)
        {
            VersionChecker checker = VersionController;
            if (checker != null)
            {
                checker.BeginDownload(ReleaseBranchUpdate, mandatory);
            }
        }

        private void CheckProductUpdates(bool mandatory)
        {
            CheckForUpdate(mandatory);
        }

        /// <summary>
        /// While the connection of a signed-in session is down although nobody ended it, the hub signs in
        /// again with the stored credentials; ConnectionIssue shows it is retrying.
        /// </summary>
        private void OnReconnectTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (protocolClient.ConnectionStatus != ConnectionStatus.Disconnected || protocolClient.IsLoggedOut || !SignedIn)
            {
                return;
            }
            ConnectionIssue = true;
            ConnectWithCredentials(Domain, UserName, UserPassword, false);
        }

        /// <summary>Finds a device of the tree by its GUID on the UI thread (ServerManager.InvokeAndGetResult).</summary>
        private sealed class InvokeHelper
        {
            public ServerManager Owner;
            public byte[] Guid;
            public DeviceViewModel SelectedDevice2;

            internal void SelectDevice()
            {
                if (Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }
                ByteArrayComparer comparer = new ByteArrayComparer();
                SelectedDevice2 = Owner.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(device => comparer.Equals(device.DeviceInfo.GUID, Guid));
            }
        }

        /// <summary>The closure that removes a user from a folder (ServerManager.ReplyHandlers.cs): the hub and the notice it acts on.</summary>
        private sealed partial class PendingChangeContext
        {
            public ServerManager Owner;
            public FolderMemberNotice Context;
        }

        /// <summary>
        /// The members behind the hub's cached command delegates (ServerManager.Connection.cs,
        /// ServerManager.ServerEvents.cs and ServerManager.ReplyHandlers.cs). The commands can always run; the sort keys are saved before the session stops and restored by LoadSortSettings.
        /// </summary>
        private sealed partial class DelegateCache
        {
            public static Predicate<DeviceEntry> FindDomainEntryPredicate;
            public static DirectoryItem.NodeAction<DirectoryItem> BeforeSortAction;
            public static DirectoryItem.NodeAction<DirectoryItem> AfterSortAction;

            internal bool CanUpdate(object parameter)
            {
                return true;
            }

            internal bool CanAbortUpdate(object parameter)
            {
                return true;
            }

            internal bool CanFocus(object parameter)
            {
                return true;
            }

            internal bool CanConnectDisconnect(object parameter)
            {
                return true;
            }

            /// <summary>A parameter that is not a control is ignored.</summary>
            internal void Focus(object parameter)
            {
                Control control = parameter as Control;
                if (control != null)
                {
                    control.Focus();
                }
            }

            /// <summary>Hides the item the parameter names (the domain licence warning's id).</summary>
            internal void HideItem(object parameter)
            {
                ControlCenterService.GetInstance().HideItem((ItemVisibilityId)parameter);
            }

            /// <summary>The domain's own entry is the one with no parent.</summary>
            internal bool IsDomainEntry(DeviceEntry entry)
            {
                return entry.fwg == 0;
            }

            internal void BeforeSort(DirectoryItem item)
            {
                item.RefreshOnSelected = false;
            }

            internal void AfterSort(DirectoryItem item)
            {
                item.RefreshOnSelected = true;
            }

            /// <summary>
            /// Saves the device list's sort keys as name;direction pairs, each followed by the separator,
            /// the form LoadSortSettings reads back; the settings are saved even without a device view.
            /// </summary>
            internal void StopDispatcher()
            {
                if (MainApplication.Manager.DeviceCollectionView != null)
                {
                    string sortText = string.Empty;
                    foreach (SortDescription description in MainApplication.Manager.DeviceCollectionView.SortDescriptions)
                    {
                        sortText = sortText + description.PropertyName + ";" + Convert.ToString((int)description.Direction) + ";";
                    }
                    AppConfig.GetInstance().SetValue(Resources2.GetString(884098734), sortText);
                }
                AppConfig.GetInstance().Save();
            }

            /// <summary>A sign-in that timed out leaves the user on the account page.</summary>
            internal void NotifyNetworkLimited()
            {
                MainApplication.shellWindow.NavigateTo(App.Views.PageTarget.ManageAccount);
            }
        }
    }
}

/// <summary>What ServerManager.nqe holds: the method MainWindow.OnPolicyApplied calls on a session reset.</summary>
internal interface SessionResetTarget
{
    void __n5b2698022342846c8b2ff71b();
}
