/*
 * Drives a remote-device client's main window. It becomes the window's data context and opens a
 * session either through a DeviceConnectionLoader (StartConnectionAsync, ConnectDeviceAsync,
 * CreateDevice) or through a ClientIdentity that InitializeAsync's deferred loader creates and
 * ConnectRemote connects, with ResolveDevice building the Device. Callbacks from these paths
 * become page switches, notification-window messages, log entries and the ConnectionDropped and
 * ConnectionEstablished events. After SetConnectedDevice subscribes to a device,
 * Device_PropertyChanged chooses between reporting an established connection, starting a VPN and
 * showing the disconnected view. The fields _device, _features, _notificationWindow and
 * _remoteDesktopOnly are replaced as these paths run, and _isClosingInProgress coordinates the
 * shutdown handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using App;

internal sealed partial class MainViewModel : IMainViewModel, ServiceClient, INotifyPropertyChanged, Connection
{
    /// <summary>
    /// Set by MainWindow_Closing and never cleared. It stops OnNotificationWindowClosed from
    /// closing the main window again and stops RestoreMainWindow from bringing the window forward.
    /// </summary>
    private bool _isClosingInProgress;
    private readonly Guid _profileGUID;
    private string _remoteAppId;
    /// <summary>
    /// One-shot pass for HandleHandshakeFailure. It is set when the user answers Yes to a retry and
    /// cleared by the next failing handshake, which it lets continue.
    /// </summary>
    private bool _retryAccepted;
    private readonly Guid _deviceGuid;
    private ClientIdentity _clientIdentity;
    private Device _device;
    private MainWindow _mainWindow;
    private readonly string _dnsAddress;
    private readonly string _anchor;
    private readonly string _confFilePass;
    private readonly ISessionStore _sessionStore;
    private NotificationWindow _notificationWindow;
    /// <summary>
    /// Starts as the constructor argument, but CreateDevice overwrites it with the device's
    /// CanRemoteDesktop. Later checks on the local path therefore follow the connected device.
    /// </summary>
    private bool _remoteDesktopOnly;
    /// <summary>
    /// Stays null until ResolveDevice or InitializeFeatures builds it. Every Can* property returns
    /// false while it is null.
    /// </summary>
    private DeviceFeatures _features;
    /// <summary>
    /// Non-null only after StartConnectionAsync, which is exactly what
    /// IsLocalDeviceConnectionUIPresent reports.
    /// </summary>
    private SessionWindowController _sessionWindowController;
    private DeviceConnectionLoader _connectionLoader;

    /// <summary>
    /// Runs the three-argument constructor first, which binds the window and its close handlers,
    /// then stores the settings used by the remote-session path.
    /// </summary>
    public MainViewModel(MainWindow mainWindow, string dnsAddress, string anchor, Guid profileGUID, string remoteAppId, Guid deviceGuid, bool remoteDesktopOnly, string confFilePass, ISessionStore sessionStore)
        : this(mainWindow, confFilePass, sessionStore)
    {
        _dnsAddress = dnsAddress;
        _anchor = anchor;
        _profileGUID = profileGUID;
        _remoteAppId = remoteAppId;
        _deviceGuid = deviceGuid;
        _remoteDesktopOnly = remoteDesktopOnly;
    }

    private PageKind _currentPage = PageKind.DevicePage;
    /// <summary>
    /// Starts unsignalled. AskConnectionEndComment blocks on it for at most 5000 ms after sending
    /// the comment.
    /// </summary>
    private readonly AutoResetEvent _commentSent = new AutoResetEvent(false);

    public MainViewModel(MainWindow mainWindow, string confFilePass, ISessionStore sessionStore)
    {
        _mainWindow = mainWindow;
        _confFilePass = confFilePass;
        _sessionStore = sessionStore;
        // Assigning the data context here makes every property below bindable from the window.
        // Closing and Closed drive the shutdown sequence: the comment prompt, then closing the
        // identity or disposing the device.
        mainWindow.DataContext = this;
        mainWindow.Closing += MainWindow_Closing;
        mainWindow.Closed += MainWindow_Closed;
    }

    public PageKind CurrentPage
    {
        get
        {
            return _currentPage;
        }
        set
        {
            // Notifications are raised only on a real change. They cover the two page flags
            // derived from this value, plus CanRemoteDesktop.
            if (_currentPage != value)
            {
                _currentPage = value;
                RaisePropertyChanged("ShowDevicePage");
                RaisePropertyChanged("ShowDisconnectedPage");
                RaisePropertyChanged("CanRemoteDesktop");
            }
        }
    }

    public bool ShowDevicePage
    {
        get
        {
            return CurrentPage == PageKind.DevicePage;
        }
    }

    public bool ShowDisconnectedPage
    {
        get
        {
            return CurrentPage == PageKind.DisconnectedPage;
        }
    }

    public string DeviceName
    {
        get
        {
            Device device = _device;
            string name = null;
            // Falls back to an empty string both when no device is set and when its EditableName
            // is null, so bindings never see null.
            if (device != null)
            {
                name = device.EditableName;
            }
            if (name == null)
            {
                name = string.Empty;
            }
            return name;
        }
    }

    public bool CanRebootCurrentDevice
    {
        get
        {
            // True only for a connected remote-access-system device that is not on the mobile
            // runtime.
            if (_device == null)
                return false;
            if (!_device.DeviceInfo.IsRemoteAccessSystem)
                return false;
            return !_device.DeviceInfo.IsMobileRuntime;
        }
    }

    public bool CanRemoteDesktop
    {
        get
        {
            DeviceFeatures features = _features;
            // Like the other Can* properties, this reads the field once and returns false until
            // features have been built.
            if (features == null)
                return false;
            return features.CanRemoteDesktop();
        }
    }

    public bool CanProcesses
    {
        get
        {
            DeviceFeatures features = _features;
            if (features == null)
                return false;
            return features.CanProcesses();
        }
    }

    public bool CanExplorer
    {
        get
        {
            DeviceFeatures features = _features;
            if (features == null)
                return false;
            return features.CanExplorer();
        }
    }

    public bool CanOnlyChat
    {
        get
        {
            DeviceFeatures features = _features;
            if (features == null)
                return false;
            return features.CanOnlyChat();
        }
    }

    public bool CanConnection
    {
        get
        {
            DeviceFeatures features = _features;
            if (features == null)
                return false;
            return features.CanConnection();
        }
    }

    public async Task StartConnectionAsync(ConnectionOptions options)
    {
        // The controller is created first because the loader is built around it. Its presence also
        // flips IsLocalDeviceConnectionUIPresent to true.
        _sessionWindowController = new SessionWindowController(_mainWindow, DesktopApplication.GetDispatcher(), AudioDeviceSettings.GetInstance());
        var certificateStore = new CertificateStore();
        _connectionLoader = new DeviceConnectionLoader(_sessionWindowController, options, certificateStore, AudioDeviceSettings.GetInstance());
        await ConnectDeviceAsync();
    }

    private async Task ConnectDeviceAsync()
    {
        // Returns silently when StartConnectionAsync has never run, for example when
        // RetryConnectionAsync takes the local branch without a loader.
        if (_connectionLoader == null)
            return;

        DeviceConnectionLoader.LoadResult result = await _connectionLoader.LoadAsync();
        var connected = result as DeviceConnectionLoader.LoadResult.Connected;
        // Any result other than Connected raises ConnectionDropped. Only a Cancelled result also
        // closes the main window; other failures leave it open for a retry.
        if (connected == null)
        {
            RaiseConnectionDropped();
            if (result is DeviceConnectionLoader.LoadResult.Cancelled)
            {
                CloseApplication();
            }
            return;
        }

        // The previous device is disposed before being replaced, so a repeated connect does not
        // keep two devices alive.
        _device?.Dispose();
        _device = CreateDevice(connected, _connectionLoader);

        // Tests the value CreateDevice just copied from the device, not the constructor argument.
        if (!_remoteDesktopOnly)
        {
            _notificationWindow = CreateNotificationWindow();
            _notificationWindow.Show();
        }

        // The status is set last, once the device and any notification window exist.
        _device.DeviceConnectionStatus = ConnectionStatus.Connected;
    }

    public async Task InitializeAsync()
    {
        // Only creates the window and hands it a delegate. Loading the user, setting the username
        // and creating the ClientIdentity all happen inside that delegate, when the window runs
        // it.
        _notificationWindow = CreateNotificationWindow();
        var userServiceConfig = new UserServiceConfig(_anchor, _confFilePass, _sessionStore);
        _notificationWindow.SetLoader(async () =>
        {
            ControlCenter.User.User user = LoadUser(userServiceConfig, _remoteAppId);
            MainWindow mainWindow = _mainWindow;
            // A missing user or username becomes an empty string on the window.
            string userName = user != null ? user.Username : null;
            if (userName == null)
            {
                userName = string.Empty;
            }
            mainWindow.Username = userName;
            // The identity receives this instance as its callback target, so the ServiceClient and
            // Connection methods below are invoked through it.
            _clientIdentity = ClientIdentityFactory.Create(this, _dnsAddress, _sessionStore);
            _clientIdentity.Start(_remoteAppId, false);
        });
        await Task.CompletedTask;
    }

    public bool IsNotificationWindowPresent
    {
        get
        {
            return _notificationWindow != null;
        }
    }

    public void ActivateNotificationWindow()
    {
        // Queued on the notification window's own dispatcher without waiting, and it needs
        // _notificationWindow to be non-null.
        _notificationWindow.Dispatcher.BeginInvoke(new Action(ShowNotificationWindowInternal));
    }

    public bool IsLocalDeviceConnectionUIPresent
    {
        get
        {
            return _sessionWindowController != null;
        }
    }

    public void CloseLocalConnectionUI()
    {
        // Requires StartConnectionAsync to have created the controller.
        _sessionWindowController.ActivateWindow();
    }

    /// <summary>
    /// A zero cause means there was no SSL error, so the handshake continues. A retry the user has
    /// accepted lets the retried handshake continue once; a later failure asks again.
    /// </summary>
    public HandshakeDecision HandleHandshakeFailure(SslErrorCode exceptionCause)
    {
        if (exceptionCause == 0)
            return HandshakeDecision.Continue;
        if (_retryAccepted)
        {
            _retryAccepted = false;
            return HandshakeDecision.Continue;
        }

        // The current connection is cancelled before any prompt, passing along whether the last
        // connection attempt was interactive.
        _clientIdentity.CancelConnection(_clientIdentity.IsLastConnectionInteractive);

        string header;
        var tooltip = "HeaderConnectionDidNotSucceed";
        string message;
        var retry = true;

        // The certificate causes (expired, invalid, wrong subject name, self-signed) keep retry
        // true. Every other cause aborts after its message is shown. Example:
        // INVALID_PEER_SUBJECT_NAME shows the certificate header and asks; Yes returns Retry, and
        // the next failing call returns Continue once.
        switch (exceptionCause)
        {
            case SslErrorCode.EXPIRED_CERTIFICATE:
                header = "TheCertificateIsExpired";
                message = "ThePeerCertificateExpired" + DateTime.Now +
                          "!ConnectionStarted.ToLocalTime()";
                break;
            case SslErrorCode.INVALID_CERTIFICATE:
            case SslErrorCode.INVALID_PEER_SUBJECT_NAME:
            case SslErrorCode.SELF_SIGNED_CERTIFICATE:
                header = "TheCertificateIsNotRecognizedAndCannotBeTrusted";
                message = "TheCertificateIsNotRecognizedAndCannotBeTrusted";
                break;
            case SslErrorCode.NO_HANDSHAKE_PERFORMED:
            case SslErrorCode.ZERO_READ:
            default:
                header = "ThereWasAnIssueConnectingToRdDeviceDuringTheHandShakeProcess";
                // For unlisted causes, the message carries the numeric value of the enum.
                message = "HandShakExceptionCauseID:" + (int)exceptionCause;
                retry = false;
                break;
        }

        // The message is shown and logged for every nonzero cause not passed by the retry flag,
        // before deciding whether to ask.
        _notificationWindow.ShowMessage(tooltip, header);
        Logger.LogError(StringResolver.Get(1213857426) + header);

        if (!retry)
        {
            return HandshakeDecision.Abort;
        }

        // Only an explicit Yes counts as acceptance; No and Cancel both abort. The flag lets the
        // retried handshake pass the check once.
        _retryAccepted = MessageBoxes.ShowYesNoCancel(
            message,
            header,
            IconKind.Question, false,
            "Informazione", "Attenzione"
        ) == MessageBoxResult.Yes;
        if (_retryAccepted)
        {
            return HandshakeDecision.Retry;
        }

        return HandshakeDecision.Abort;
    }

    public void ReceiveStatusText(string text)
    {
    }

    public void OnSessionIdle()
    {
    }

    public void ConnectRemote()
    {
        // Needs the ClientIdentity from InitializeAsync's loader. The username comes from the
        // current main window and the encoding from settings, both set before Connect receives the
        // device GUID as bytes.
        _clientIdentity.Username = ShellApplication.CurrentMainWindow.Username;
        _clientIdentity.RemoteDesktopEncoding = GetRemoteDesktopEncoding();
        _clientIdentity.Connect(_deviceGuid.ToByteArray(), null, null, true);
    }

    public void OnAuthResult(AuthStatus status, int code, string reason, string details)
    {
        // Both accepted variants return silently. Any other status is shown, with its enum name
        // appended to the resolved text.
        if (status == AuthStatus.Accepted || status == AuthStatus.AcceptedAnonymous)
        {
            return;
        }
        ShowStatusMessage(StringResolver.Get(1213857468), StringResolver.Get(1213857440) + status.ToString(), string.Empty);
    }

    public void OnServerMessage(ServerInfo info)
    {
    }

    public void OnBridgeEvent(BridgeEvent bridgeEvent)
    {
    }

    public Device ResolveDevice(ClientStatus status)
    {
        Device device = null;
        // Runs synchronously on the UI dispatcher. device stays null unless every check passes, so
        // a null return tells the caller that feature validation failed or the bridge IP was
        // missing.
        DesktopApplication.GetDispatcher().Invoke(() =>
        {
            var remoteDevice = new RemoteDevice(_clientIdentity);
            remoteDevice.ApplyDeviceInfo(status);
            remoteDevice.IsOnline = true;
            // _features is replaced even when validation then fails, so the Can* properties
            // reflect this device either way.
            _features = new DeviceFeatures(remoteDevice, _remoteDesktopOnly);
            DeviceFeatures.ValidationError error = null;
            if (!_features.Validate(out error))
            {
                ShowStatusMessage(string.Concat(error.GetTitle(), StringResolver.Get(1213839583), error.GetDetail()), error.GetLogText(), string.Empty);
                return;
            }
            ApiResponse<DeviceRecord> response = RequestDeviceRecord(remoteDevice);
            // Only a 200 response applies the record; any other status keeps the info taken from
            // the client status.
            if (response.GetStatusCode() == 200)
            {
                DeviceInfoMapper.ApplyDeviceInfo(remoteDevice, response.GetData());
            }
            device = new Device(remoteDevice, _clientIdentity, this, status.Channel);
            // In full mode the newly built device must have a private bridge IP.
            if (!_remoteDesktopOnly && device.PrivateBridgeIP.Length == 0)
            {
                string message = StringResolver.Get(1213842669);
                ShowStatusMessage(message, message, StringResolver.Get(1213842540));
                // Reset so the caller receives null instead of a half-checked device.
                device = null;
                return;
            }
            // The device window is attached only to a device that passed all checks.
            device.DeviceWindow = new DeviceWindow();
        });
        return device;
    }

    public void OnDeviceReady(Device device)
    {
    }

    public void OnDeviceUnavailable(Device device)
    {
        RaiseConnectionDropped();
        // The name fragment is left empty when the device has no name, so the message reads
        // without it.
        string name = string.IsNullOrEmpty(device.DeviceName) ? string.Empty : StringResolver.Get(1213857478) + device.DeviceName + StringResolver.Get(1213830008);
        string message = StringResolver.Get(1213857529) + name + StringResolver.Get(1213857297);
        ShowStatusMessage(StringResolver.Get(1213857317), message, string.Empty);
    }

    public void ShowConnectionError(ClientStatus status)
    {
        RaiseConnectionDropped();
        string text = StatusMessageBuilder.BuildStatusMessage(status);
        // The same built text is shown as the message and, with a prefix, written to the log.
        ShowStatusMessage(text, StringResolver.Get(1213857403) + text, string.Empty);
    }

    public void OnInventoryUpdate(InventoryUpdate update)
    {
    }

    public void OnTransferUpdate(TransferUpdate update)
    {
    }

    public void OnSignal(Signal signal)
    {
    }

    public void OnLogEvent(LogEvent logEvent)
    {
    }

    public void OnRouteChange(RouteChange change)
    {
    }

    public void OnAlert(Alert alert)
    {
    }

    public void OnPolicyChange(PolicyChange change)
    {
    }

    public void SetConnectedDevice(Device device)
    {
        // Unsubscribes from the previous device first, so its events no longer reach this
        // instance. The new device and its vpnInitiator must both be non-null.
        DetachDevice();
        _device = device;
        _mainWindow.SetDevice(_device);
        _device.PropertyChanged += Device_PropertyChanged;
        _device.vpnInitiator.PropertyChanged += VpnInitiator_PropertyChanged;
        // Notifies bindings of seven resolved property names at once, so every device-derived
        // value is re-read.
        RaisePropertyChanged(StringResolver.Get(1213844851));
        RaisePropertyChanged(StringResolver.Get(1213857683));
        RaisePropertyChanged(StringResolver.Get(1213857718));
        RaisePropertyChanged(StringResolver.Get(1213857759));
        RaisePropertyChanged(StringResolver.Get(1213857737));
        RaisePropertyChanged(StringResolver.Get(1213857786));
        RaisePropertyChanged(StringResolver.Get(1213857764));
    }

    public bool ConfirmDisconnect()
    {
        // True only on Yes; No and Cancel both keep the connection. Requires _device.
        return MessageBoxes.ShowYesNoCancel(
            "ClosingTheWindowWillTerminateTheCurrentConnectionTo" + _device.EditableName + "DoYouWantToContinue",
            StringResolver.Get(1213857568),
            IconKind.Warning, true,
            "Informazione", "Attenzione") == MessageBoxResult.Yes;
    }

    public void ShowMessageOnUi(string message, bool isError, bool allowCopy)
    {
        // Invoke blocks the calling thread until the modal dialog is closed.
        ShellApplication.CurrentMainWindow.Dispatcher.Invoke(new Action(() =>
        {
            var dialog = new ConfirmDialog(_device, isError, message, allowCopy);
            dialog.ShowDialog();
        }));
    }

    public void ShowErrorDetails(ConnectResult result)
    {
        string details = ConnectResultFormatter.Format(result);
        ShowStatusMessage(StringResolver.Get(1213857617) + details, details, StringResolver.Get(1213857637));
    }

    public void OnCommandResult(string result)
    {
    }

    public void UpdateFileExchangeLog(Device.LogSeverity severity, LogCode code, string target, string fileName)
    {
        // Starts empty, so an Error with a code not listed below produces an empty string, and
        // that empty text is still written to the log property.
        string text = string.Empty;
        switch (severity)
        {
            case Device.LogSeverity.Success:
                text = StringResolver.Get(1213856959) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856943);
                break;
            case Device.LogSeverity.Warning:
                text = StringResolver.Get(1213856959) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856989);
                break;
            case Device.LogSeverity.Completed:
                text = StringResolver.Get(1213856974);
                break;
            case Device.LogSeverity.Info:
                text = StringResolver.Get(1213856962) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856999);
                break;
            case Device.LogSeverity.Trace:
                text = StringResolver.Get(1213856792) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856999);
                break;
            case Device.LogSeverity.Error:
                switch (code)
                {
                    case LogCode.UploadFailed:
                        text = StringResolver.Get(1213856775) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856809);
                        break;
                    case LogCode.DownloadFailed:
                        text = StringResolver.Get(1213856775) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856884);
                        break;
                    case LogCode.PathTooLong:
                        text = StringResolver.Get(1213857205) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856989);
                        break;
                    case LogCode.FileNotFound:
                        text = StringResolver.Get(1213857247) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213856989);
                        break;
                    case LogCode.FileInUse:
                        text = StringResolver.Get(1213857247) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213857217);
                        break;
                    case LogCode.Timeout:
                        text = StringResolver.Get(1213857040) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213830008);
                        break;
                    case LogCode.DiskFull:
                        text = StringResolver.Get(1213857084) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213830008);
                        break;
                    case LogCode.AccessDenied:
                        text = StringResolver.Get(1213857064) + fileName + StringResolver.Get(1213841087) + target + StringResolver.Get(1213830008);
                        break;
                    case LogCode.ConnectionLost:
                        text = StringResolver.Get(1213857107) + fileName + StringResolver.Get(1213857145);
                        break;
                }
                break;
            case Device.LogSeverity.Cancelled:
                text = StringResolver.Get(1213857121);
                break;
        }

        // Skipped while the device is transferring its logs, so file-exchange text does not
        // replace that output.
        if (!_device.IsTransferingDeviceLogs)
        {
            _device.FileExchangeLog = text;
        }
    }

    public void OnPeerUpdate(PeerUpdate update)
    {
    }

    public void OnUpdate(UpdateInfo update)
    {
    }

    public void OnStateChange(StateChange change)
    {
    }

    public void OnReconnect()
    {
    }

    public void OnShutdown()
    {
    }

    public void ShowUserProfile(string userName)
    {
        DesktopApplication.GetDispatcher().Invoke(new Action(() =>
        {
            // Any answer other than Yes returns. Yes starts a process on a path under the user's
            // profile folder.
            if (MessageBoxes.ShowYesNoCancel(
                    StringResolver.Get(1213842829) + userName + StringResolver.Get(1213842877),
                    StringResolver.Get(1213842849),
                    MessageBoxImage.Asterisk, false,
                    StringResolver.Get(1213842890), StringResolver.Get(1213842932)) != MessageBoxResult.Yes)
            {
                return;
            }
            Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), StringResolver.Get(1213846006)));
        }));
    }

    private void DetachDevice()
    {
        // Does nothing without a device. It only unsubscribes and neither disposes nor clears
        // _device.
        if (_device == null)
            return;

        _device.PropertyChanged -= Device_PropertyChanged;
        _device.vpnInitiator.PropertyChanged -= VpnInitiator_PropertyChanged;
    }

    #region Events

    public event EventHandler ConnectionDropped;

    public event EventHandler ConnectionEstablished;

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    public async Task RetryConnectionAsync()
    {
        // A local connection goes back through the loader, and any other connection reconnects
        // through ConnectRemote. Requires _device.
        if (_device.IsLocalConnection)
        {
            await ConnectDeviceAsync();
            return;
        }

        ConnectRemote();
    }

    private void RaiseConnectionDropped()
    {
        // Null-conditional, so raising with no subscribers does nothing.
        ConnectionDropped?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseConnectionEstablished()
    {
        ConnectionEstablished?.Invoke(this, EventArgs.Empty);
    }

    private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only three resolved property names matter here; any other change is ignored.
        if (e.PropertyName != StringResolver.Get(1213844166) && e.PropertyName != StringResolver.Get(1213846510) && e.PropertyName != StringResolver.Get(1213844184))
            return;

        // A device that is connected but neither P2P nor local falls through to the waiting and
        // disconnected checks below.
        if (_device.IsDeviceConnected)
        {
            if (_device.IsP2PConnected || _device.IsLocalConnection)
            {
                RaiseConnectionEstablished();
                // In remote-desktop-only mode the start tile is shown and the notification window
                // is dismissed and dropped, so later calls skip it through the null checks.
                if (_remoteDesktopOnly)
                {
                    ApplyDevicePage(_features.GetStartTile());
                    _notificationWindow?.Dismiss();
                    _notificationWindow = null;
                    return;
                }

                // In full mode only VPN devices with SkipConfiguration set start the VPN, and only
                // when its command can execute.
                if (_device.DeviceInfo.IsRemoteAccessVPN && _device.SkipConfiguration)
                {
                    UpdateVpnTileInformation();
                    if (!_device.vpnInitiator.ConnectCommand.CanExecute(null))
                    {
                        return;
                    }

                    _device.vpnInitiator.ConnectCommand.Execute(null);
                }
                return;
            }
        }

        // Reached for the third property name when the device is not established. It just updates
        // the waiting or not-waiting status text.
        if (e.PropertyName == StringResolver.Get(1213844184))
        {
            var status = _device.IsDeviceWaiting ? StringResolver.Get(1213856259) : StringResolver.Get(1213856484);
            _notificationWindow?.SetStatus(status);
            return;
        }

        // For the other two names, a disconnected device switches to the disconnected view on the
        // UI thread.
        if (_device.IsDeviceDisconnected)
        {
            Logger.LogError("Device disconnected");
            DeviceDisconnected();
        }
    }

    private void ApplyDevicePage(MainWindow.Tile tile)
    {
        // Runs synchronously on the dispatcher. It switches the page, shows the tile, and restores
        // the window unless it is minimized.
        DesktopApplication.GetDispatcher().Invoke(new Action(() =>
        {
            CurrentPage = PageKind.DevicePage;
            _mainWindow.ShowTile(tile);
            if (_mainWindow.MainWindowState != WindowState.Minimized)
            {
                RestoreMainWindow();
            }
        }));
    }

    private void DeviceDisconnected()
    {
        DesktopApplication.GetDispatcher().Invoke(new Action(ShowDisconnectedView));
    }

    private void UpdateVpnTileInformation()
    {
        // Switches to the VPN message tile only from the disconnected page; the device page is
        // left as it is.
        if (CurrentPage == PageKind.DisconnectedPage)
        {
            ApplyDevicePage(MainWindow.Tile.VpnMessage);
        }
    }

    private void VpnInitiator_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only one resolved property name of the VPN initiator triggers a UI refresh, which runs
        // on the dispatcher.
        if (e.PropertyName != StringResolver.Get(1213856358))
            return;

        DesktopApplication.GetDispatcher().Invoke(new Action(InvalidateUi));
    }

    private void ShowStatusMessage(string message, string logText, string title)
    {
        DesktopApplication.GetDispatcher().Invoke(new Action(() =>
        {
            // An empty title is replaced by a default. A blank message is not shown and blank log
            // text is not logged. Example: ("", "x", "") only logs "x". Messages are also dropped
            // when no notification window exists.
            if (string.IsNullOrEmpty(title))
            {
                title = StringResolver.Get(1213842920);
            }
            if (!string.IsNullOrWhiteSpace(message))
            {
                _notificationWindow?.ShowMessage(title, message);
            }
            if (!string.IsNullOrWhiteSpace(logText))
            {
                Logger.LogError(logText);
            }
        }));
    }

    private NotificationWindow CreateNotificationWindow()
    {
        // Cancel and Closed share one handler, so either ends the application unless a close is
        // already in progress.
        var view = new NotificationWindow(_remoteDesktopOnly);
        view.AddCancelHandler(OnNotificationWindowClosed);
        view.AddClosedHandler(OnNotificationWindowClosed);
        return view;
    }

    private void OnNotificationWindowClosed(object sender, EventArgs e)
    {
        if (_isClosingInProgress)
            return;
        CloseApplication();
    }

    private void RestoreMainWindow()
    {
        if (_isClosingInProgress)
            return;

        // Maximized is kept and any other state, including Minimized, becomes Normal. The window's
        // real WindowState is then copied from that value.
        _mainWindow.MainWindowState = _mainWindow.MainWindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        _mainWindow.WindowState = _mainWindow.MainWindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        Helpers.BringToFront(_mainWindow);
    }

    private void CloseApplication()
    {
        // Closes ShellApplication.CurrentMainWindow rather than the _mainWindow field.
        ShellApplication.CurrentMainWindow.Close();
    }

    private void AskConnectionEndComment(Device device)
    {
        // A modal prompt collects the text, which is sent with the device GUID and connection id.
        // The wait afterwards holds the calling thread for up to five seconds.
        var prompt = new DraggablePromptWindow();
        prompt.ShowDialog();
        _clientIdentity.SendConnectionEndComment(device.DeviceInfo.GUID, device.ConnectionID, prompt.InputBox.Text);
        _commentSent.WaitOne(5000);
    }

    private ControlCenter.User.User LoadUser(UserServiceConfig config, string remoteAppId)
    {
        var loader = new UserLoader(config);
        return loader.LoadUser(remoteAppId);
    }

    private void MainWindow_Closed(object sender, EventArgs e)
    {
        // The handlers are detached first. Without a ClientIdentity (the local path) the device is
        // disposed; otherwise only the identity is closed. Shutdown is requested last.
        Device device = _device;
        if (device != null)
        {
            device.PropertyChanged -= Device_PropertyChanged;
            device.vpnInitiator.PropertyChanged -= VpnInitiator_PropertyChanged;
        }

        if (_clientIdentity == null)
        {
            device?.Dispose();
        }
        else
        {
            _clientIdentity.Close();
        }

        DesktopApplication.RequestShutdown();
    }

    private void MainWindow_Closing(object sender, CancelEventArgs e)
    {
        // The flag is set before anything else, so the notification window closing during shutdown
        // does not call CloseApplication again.
        _isClosingInProgress = true;
        Device device = _device;
        if (device != null)
        {
            if (device.ConnectionEndCommentEnabled)
            {
                // Queued rather than run directly, so the notification window closes when the
                // dispatcher next processes work, which can happen inside the prompt's modal loop.
                DesktopApplication.GetDispatcher().BeginInvoke(new Action(CloseNotificationWindow));
                AskConnectionEndComment(device);
            }
        }
    }

    private static uint GetRemoteDesktopEncoding()
    {
        // The setting defaults to 2. A value of 0 maps to 2u, 1 maps to 65538u, and anything else
        // maps to 1u. Example: a missing setting reads 2 and returns 1u.
        int setting = AudioDeviceSettings.GetInstance().GetInt(StringResolver.Get(1213833309), 2);
        if (setting == 0)
        {
            return 2u;
        }
        if (setting == 1)
        {
            return 65538u;
        }
        return 1u;
    }

    private void InitializeFeatures(RemoteDevice device)
    {
        // A failed validation is only reported; CreateDevice still builds the device afterwards.
        _features = new DeviceFeatures(device, _remoteDesktopOnly);
        DeviceFeatures.ValidationError error;
        if (!_features.Validate(out error))
        {
            ShowStatusMessage(error.GetTitle() + StringResolver.Get(1213839583) + error.GetDetail(), error.GetLogText(), string.Empty);
        }
    }

    private static void InitializeLogger(string deviceId)
    {
        // Level and file name come from settings and resolved strings; the device id is passed
        // through to the logger.
        string logLevel = AudioDeviceSettings.GetInstance().GetString(StringResolver.Get(1213832494), StringResolver.Get(1213832543));
        Logger.Initialize(AudioDeviceSettings.GetInstance().GetLogDirectory(), StringResolver.Get(1213836320), logLevel, deviceId, 1000000);
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private Device CreateDevice(DeviceConnectionLoader.LoadResult.Connected connected, DeviceConnectionLoader loader)
    {
        // When the name equals the id's string form, it is used alone so the id is not shown
        // twice; otherwise name and id are formatted together.
        string displayName = connected.GetDeviceName() == connected.GetDeviceId().ToString()
            ? connected.GetDeviceName()
            : string.Format(StringResolver.Get(1213856662), connected.GetDeviceName(), connected.GetDeviceId());

        var remoteDevice = new RemoteDevice(connected.GetSession().GetHost(), connected.GetSession().GetPort(), connected.GetSession().GetCertificate(), displayName);
        // Overwrites the mode flag, so InitializeFeatures, SkipConfiguration and
        // ConnectDeviceAsync all see the device's value.
        _remoteDesktopOnly = remoteDevice.CanRemoteDesktop;

        _mainWindow.Username = connected.GetSession().GetUser().GetDisplayName();
        InitializeLogger(connected.GetDeviceId().ToString());
        InitializeFeatures(remoteDevice);

        var device = new Device(remoteDevice, connected.GetFeatures(), connected.GetSession().GetUser(), this, loader);
        // In full mode SkipConfiguration is set, which lets Device_PropertyChanged start the VPN
        // automatically.
        device.SkipConfiguration = !_remoteDesktopOnly;
        device.DeviceWindow = new DeviceWindow();
        return device;
    }

    private void ShowNotificationWindowInternal()
    {
        NotificationWindow notificationWindow = _notificationWindow;
        // A minimized or hidden window is shown and set to Normal first. Toggling Topmost then
        // brings it forward without leaving it pinned above other windows.
        if (notificationWindow.WindowState == WindowState.Minimized || notificationWindow.Visibility != Visibility.Visible)
        {
            notificationWindow.Show();
            notificationWindow.WindowState = WindowState.Normal;
        }

        notificationWindow.Activate();
        notificationWindow.Topmost = true;
        notificationWindow.Topmost = false;
        notificationWindow.Focus();
    }

    private void ShowDisconnectedView()
    {
        // The disconnected view depends on the connection type. The device window is closed only
        // if it still has a session. Requires _device.
        if (_device.IsLocalConnection)
        {
            _mainWindow.ShowView(new LocalConnectionViewModel(this));
        }
        else
        {
            _mainWindow.ShowView(new ActionViewModel(_device, this));
        }

        CurrentPage = PageKind.DisconnectedPage;
        if (_device.DeviceWindow.GetSession() != null)
        {
            _device.DeviceWindow.Close();
        }
    }

    private void InvalidateUi()
    {
        // Only three VPN statuses change the UI. Failed shows the VPN message tile and drops the
        // notification window, Running updates the status text, and Succeeded shows the
        // initiator's message or a default.
        switch (_device.vpnInitiator.vpnStatus)
        {
            default:
                return;
            case VpnConnectionBase.VpnStatus.Failed:
                ApplyDevicePage(MainWindow.Tile.VpnMessage);
                _notificationWindow?.Dismiss();
                _notificationWindow = null;
                return;
            case VpnConnectionBase.VpnStatus.Running:
                _notificationWindow?.SetStatus(StringResolver.Get(1213856646));
                return;
            case VpnConnectionBase.VpnStatus.Succeeded:
                if (!string.IsNullOrEmpty(_device.vpnInitiator.MessageDisplay))
                {
                    _notificationWindow?.ShowMessage(StringResolver.Get(1213842540), _device.vpnInitiator.MessageDisplay);
                    return;
                }
                _notificationWindow?.ShowMessage(StringResolver.Get(1213842540), StringResolver.Get(1213856686));
                return;
        }
    }

    private void CloseNotificationWindow()
    {
        // A missing or hidden window is left alone. Closing it does not clear the field.
        if (_notificationWindow == null)
            return;
        if (!_notificationWindow.IsVisible)
            return;

        _notificationWindow.Close();
    }
}
