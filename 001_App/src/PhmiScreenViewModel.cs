/*
 * Holds the bindable state of a WPF view that shows a remote panel's screen streamed through a
 * CaptureSession: the page name, credentials, chosen resolution and orientation, the received
 * frame, and its fitted display size. Connecting reads those settings, stops any running session
 * and starts a new one. Session callbacks then change PhmiConnectionStatus and the message fields,
 * most of them marshalled through the DeviceWindow dispatcher. Replies such as a chosen page name
 * or a password are sent back from the thread pool. VPN changes on the device model's vpnInitiator
 * update the companion tab links, which SetLinks must supply before any path that touches them
 * runs. An IdleTimer, driven by ResetIdleTimer, UpdateConnectionPoll and QueueConnectionCheck,
 * moves a CONNECTED session to CONNECTION_ERROR once it expires.
 */
using App.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

internal sealed partial class PhmiScreenViewModel : INotifyPropertyChanged
{        
    #region Private Fields
    
    /// <summary>
    /// Stays null until a page list arrives through DisplayPages; RequestPageList and DisplayError
    /// set it back to null.
    /// </summary>
    private List<string> pages = null;
    private string screenName = string.Empty;        
    private string username = string.Empty;        
    private string password = string.Empty;        
    private List<ScreenResolutionItem> screenResolutionList = null;
    private ICommand connectDisconnectCommand;
    private ScreenResolutionItem screenResolution = null;
    /// <summary>
    /// Changed only by the LandscapeOrientation and PortraitOrientation setters, and read when
    /// connecting to decide whether width and height are swapped.
    /// </summary>
    private ScreenOrientation orientation = ScreenOrientation.Landscape;        
    private System.Windows.Media.Imaging.BitmapSource screenSource;                
    /// <summary>
    /// The frame size last sent to the capture session, after the portrait swap; ComputeAspectRatio
    /// also uses it as the image size.
    /// </summary>
    private uint width;
    private uint height;        
    /// <summary>
    /// The space the view offers for the picture; changing either value refits the picture into it.
    /// </summary>
    private double screenContainerWidth;
    private double screenContainerHeight;        
    /// <summary>
    /// The size the picture is actually drawn at, as computed by ComputeAspectRatio.
    /// </summary>
    private double screenActualWidth;
    private double screenActualHeight;        
    private PhmiConnectionState phmiConnectionStatus = PhmiConnectionState.DISCONNECTED;        
    /// <summary>
    /// Label to add messages for diffenret status for connection
    /// </summary>
    private MessageKind messageStatus = MessageKind.EMPTY;        
    /// <summary>
    /// The disconnect paths add their default error text only when this is empty, so an earlier,
    /// more specific message is kept.
    /// </summary>
    private string messageString = string.Empty;
    private PropertyChangedEventHandler propertyChanged;
    private DeviceModel _AppVM;
    public CaptureSession phmiClient;
    private FirstFloor.ModernUI.Presentation.Link companionLoginTabLink = null;
    private FirstFloor.ModernUI.Presentation.Link companionAppTabLink = null;
    private IntPtr handle = System.IntPtr.Zero;
    /// <summary>
    /// Built stopped, so IsExpired stays false until ResetIdleTimer starts it; UpdateConnectionPoll
    /// stops it again.
    /// </summary>
    private IdleTimer CancellationTimeoutCounter = new IdleTimer(45 * 1000);

    #endregion

    #region Constructor
    /// <summary>
    /// The constructor dereferences appVM and its vpnInitiator, so both must be non-null here.
    /// </summary>
    public PhmiScreenViewModel(DeviceModel appVM)
    {
        this._AppVM = appVM;
        Pages = null;

        this.screenResolutionList = new List<ScreenResolutionItem>()
        {
            new ScreenResolutionItem(480, 270, ResourceStrings.Get(739881168)),
            new ScreenResolutionItem(480, 272, string.Empty),
            new ScreenResolutionItem(480, 300, ResourceStrings.Get(739881154)),
            new ScreenResolutionItem(480, 360, ResourceStrings.Get(739881165)),

            new ScreenResolutionItem(640, 360, ResourceStrings.Get(739881168)),
            new ScreenResolutionItem(640, 400, ResourceStrings.Get(739881154)),
            new ScreenResolutionItem(640, 480, ResourceStrings.Get(739881165)),

            new ScreenResolutionItem(800, 450, ResourceStrings.Get(739881168)),
            new ScreenResolutionItem(800, 480, string.Empty),
            new ScreenResolutionItem(800, 500, ResourceStrings.Get(739881154)),
            new ScreenResolutionItem(800, 600, ResourceStrings.Get(739881165)),

            new ScreenResolutionItem(1024, 576, ResourceStrings.Get(739881168)),
            new ScreenResolutionItem(1024, 640, ResourceStrings.Get(739881154)),
            new ScreenResolutionItem(1024, 768, ResourceStrings.Get(739881165)),

            new ScreenResolutionItem(1280, 720, ResourceStrings.Get(739881168)),
            new ScreenResolutionItem(1280, 800, ResourceStrings.Get(739881154)),
            new ScreenResolutionItem(1280, 1024, ResourceStrings.Get(739881165)),

            new ScreenResolutionItem(1366, 768, string.Empty),

            new ScreenResolutionItem(1920, 1080, ResourceStrings.Get(739881168)),
            new ScreenResolutionItem(1920, 1200, ResourceStrings.Get(739881154)),
            new ScreenResolutionItem(1920, 1440, ResourceStrings.Get(739881165)),
        };
        // Index 10 is the 800 x 600 entry, which is the default selection.
        this.screenResolution = this.screenResolutionList[10];

        // Each handler is passed as a delegate; the handlers below decide whether their work runs
        // directly or is posted to the DeviceWindow dispatcher.
        this.phmiClient = new CaptureSession(new CaptureSession.CaptureCallbacks
        {
            OnStatus = OnPHMIStatusMessage,
            OnPageInfo = OnPHMIPageInfo,
            OnCompleted = OnPHMIRestartAndConnectionSuccessful,
            OnFrame = OnPHMINewFrame,
            OnError = OnPHMIConnectionSuccessful,
            OnTitle = OnPHMICommunicationError,
            OnIdle = OnPHMIDisconnectOrConnectionError,
        });

        // to know if vpn is connected
        this._AppVM.vpnInitiator.PropertyChanged += OnVpnNotification;
    }
    #endregion

    #region Public Method
    /// <summary>
    /// Goes through ChangeStateToConnectionError(false): the status becomes DISCONNECTED, the
    /// default PHM error text is added if no message is shown, and the session is stopped.
    /// </summary>
    public void StartConnecting()
    {
        this.ChangeStateToConnectionError(false);
    }

    public void SetLinks(FirstFloor.ModernUI.Presentation.Link companionLoginTabLink, FirstFloor.ModernUI.Presentation.Link companionAppTabLink)
    {
        this.companionLoginTabLink = companionLoginTabLink;
        this.companionAppTabLink = companionAppTabLink;
    }

    /// <summary>
    /// Posts the timeout check to the application dispatcher, so the status change and the session
    /// stop happen on that thread, whichever thread calls this.
    /// </summary>
    public void QueueConnectionCheck()
    {
        AppDispatcher.GetDispatcher().BeginInvoke(new Action(() =>
        {
            this.CheckTimeoutForCancellation();                
        }));
    }

    // Fill the combo of page list with the answer
    public void HandleDeviceListResult(DeviceListResult status)
    {
        if (status.status == PageListError.okCode)
        {                
            this.DisplayPages(status.phmiPages);
        }
        else
        {
            this.DisplayError(status.status);
        }            
    }        
    #endregion

    #region Public Properties

    public DeviceModel Device
    {
        get
        {
            return this._AppVM;
        }
    }

    public List<string> Pages
    {
        get
        {
            return this.pages;
        }
        // No equality check, so every assignment, including null, raises a notification.
        private set
        {
            this.pages = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872711));
        }
    }

    public string ScreenName
    {
        get
        {
            return this.screenName;
        }
        set
        {
            // The equality check skips the notification when the text is unchanged; the same
            // pattern is used for Username and Password.
            if (this.screenName != value)
            {
                this.screenName = value;
                this.OnPropertyChanged(ResourceStrings.Get(739872755));
            }
        }
    }

    public string Username
    {
        get
        {
            return this.username;
        }
        set
        {
            if (this.username != value)
            {
                this.username = value;
                this.OnPropertyChanged(ResourceStrings.Get(739823740));
            }
        }
    }

    public string Password
    {
        get
        {
            return this.password;
        }
        set
        {
            if (this.password != value)
            {
                this.password = value;
                this.OnPropertyChanged(ResourceStrings.Get(739823643));
            }
        }
    }

    public List<ScreenResolutionItem> ScreenResolutionList
    {
        get
        {
            return this.screenResolutionList;
        }
        set
        {
            this.screenResolutionList = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872736));
        }
    }

    public ICommand ConnectDisconnectCommand
    {
        get
        {
            // Created lazily on first read and then reused; its CanExecute always returns true, so
            // the command is never disabled.
            return this.connectDisconnectCommand ?? (this.connectDisconnectCommand = new RelayCommand(
                   param => this.DoConnectDisconnect(),
                   param => true));
        }            
    }

    public string ConnectButtonContent
    {
        get
        {
            // IsScreenConnected also counts CONNECTING, so the label switches as soon as a
            // connection starts. This property raises nothing itself and relies on the
            // notifications raised by the PhmiConnectionStatus setter.
            return this.IsScreenConnected ? ResourceStrings.Get(739818564) : ResourceStrings.Get(739818613);
        }            
    }        

    public ScreenResolutionItem ScreenResolution
    {
        get
        {
            return this.screenResolution;
        }
        set
        {
            this.screenResolution = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872671));
        }
    }

    public bool LandscapeOrientation
    {
        get
        {
            return this.orientation == ScreenOrientation.Landscape;
        }            
        // Setting false leaves the orientation as it is; only setting one of the pair to true
        // changes it. For example, setting PortraitOrientation to true makes this getter return
        // false, but that setter notifies only its own name.
        set
        {
            if (value)
            {
                this.orientation = ScreenOrientation.Landscape;
            }                

            this.OnPropertyChanged(ResourceStrings.Get(739872694));
        }
    }

    public bool PortraitOrientation
    {
        get
        {
            return this.orientation == ScreenOrientation.Portrait;
        }            
        set
        {
            if (value)
            {
                this.orientation = ScreenOrientation.Portrait;
            }                

            this.OnPropertyChanged(ResourceStrings.Get(739872685));
        }
    }

    public System.Windows.Media.Imaging.BitmapSource ScreenSource
    {
        get
        {
            return this.screenSource;
        }
        private set
        {
            this.screenSource = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872587));
        }
    }

    /// <summary>
    /// Width and Height raise no notifications; the connect path and ComputeAspectRatio read them
    /// directly.
    /// </summary>
    public uint Width
    {
        get { return this.width; }
        set {
            this.width = value;
        }
    }

    public uint Height
    {
        get { return this.height; }
        set
        { 
            this.height = value;
        }
    }

    public double ScreenContainerWidth
    {
        get
        {
            return this.screenContainerWidth;
        }
        set
        {
            // An equal value returns early and skips both the notification and the refit; the same
            // holds for ScreenContainerHeight.
            if (this.screenContainerWidth == value)
            {
                return;
            }

            this.screenContainerWidth = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872638));

            this.ComputeAspectRatio();
        }
    }

    public double ScreenContainerHeight
    {
        get
        {
            return this.screenContainerHeight;
        }
        set
        {
            if (this.screenContainerHeight == value)
            {
                return;
            }

            this.screenContainerHeight = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872533));

            this.ComputeAspectRatio();
        }
    }
    public double ScreenActualWidth
    {
        get
        {
            return this.screenActualWidth;
        }
        set
        {
            if (this.screenActualWidth == value)
            {
                return;
            }

            this.screenActualWidth = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872561));
        }
    }

    public double ScreenActualHeight
    {
        get
        {
            return this.screenActualHeight;
        }
        set
        {
            if (this.screenActualHeight == value)
            {
                return;
            }

            this.screenActualHeight = value;
            this.OnPropertyChanged(ResourceStrings.Get(739872553));
        }
    }

    public PhmiConnectionState PhmiConnectionStatus
    {
        get
        {
            return this.phmiConnectionStatus;
        }
        // Raises five notifications whose names come from ResourceStrings. IsScreenConnected,
        // IsScreenDisconnected, IsScreenLoading and ConnectButtonContent are derived from this
        // field and raise nothing themselves.
        set
        {
            if (this.phmiConnectionStatus != value)
            {
                this.phmiConnectionStatus = value;                    
                this.OnPropertyChanged(ResourceStrings.Get(739872454));
                this.OnPropertyChanged(ResourceStrings.Get(739872509));
                this.OnPropertyChanged(ResourceStrings.Get(739872405));
                this.OnPropertyChanged(ResourceStrings.Get(739872432));
                this.OnPropertyChanged(ResourceStrings.Get(739872426));
            }
        }
    }

    public bool IsScreenConnected
    {
        get
        {
            if (this.phmiConnectionStatus == PhmiConnectionState.CONNECTED)
            {
                return true;
            }

            // CONNECTING counts as connected, so a second press of the command disconnects even
            // before the first frame arrives.
            return this.phmiConnectionStatus == PhmiConnectionState.CONNECTING;
        }
    }

    public bool IsScreenDisconnected
    {
        get
        {
            return !this.IsScreenConnected;
        }
    }

    public bool IsScreenLoading
    {
        get
        {
            return this.phmiConnectionStatus == PhmiConnectionState.CONNECTING;
        }
    }

    public MessageKind MessageState
    {
        get
        {
            return this.messageStatus;
        }
        // Raises four notifications, because the flags below are derived from this field and raise
        // nothing themselves.
        set
        {
            if (this.messageStatus != value)
            {
                this.messageStatus = value;
                this.OnPropertyChanged(ResourceStrings.Get(739872321));
                this.OnPropertyChanged(ResourceStrings.Get(739872372));
                this.OnPropertyChanged(ResourceStrings.Get(739829877));
                this.OnPropertyChanged(ResourceStrings.Get(739872272));
            }
        }
    }

    public bool HasMessageInLoginPage
    {
        get
        {
            // True for FILLED and ERROR only; PHM_ERROR_MESSAGE is reported separately through
            // HasPhmiErrorMessage.
            if (messageStatus == MessageKind.FILLED)
            {
                return true;
            }

            return this.messageStatus == MessageKind.ERROR;
        }            
    }

    public bool IsMessageAnError
    {
        get
        {
            return this.messageStatus == MessageKind.ERROR;
        }
    }

    public bool HasPhmiErrorMessage
    {
        get
        {
            return this.messageStatus == MessageKind.PHM_ERROR_MESSAGE;
        }
    }

    public string MessageString
    {
        get
        {
            return this.messageString;
        }
        private set
        {
            this.messageString = value;
            this.OnPropertyChanged(ResourceStrings.Get(739829868));
        }
    }

    /// <summary>
    /// Shows a sending message and clears the old list before writing the request, so stale page
    /// names are not offered while the reply is pending.
    /// </summary>
    public void RequestPageList()
    {
        this.AddSendingMessage(ResourceStrings.Get(739872270));
        this.Pages = null;
        this._AppVM.WriteMessage(RequestKind.GetPHMIWebPagesListRequest, null, CommandOptions.None);            
    }

    /// <summary>
    /// When the VPN is down, this may send the window back to the login page and returns with the
    /// timer left as it is. A CONNECTION_ERROR, as set by the timeout check, triggers a reconnect.
    /// Either of the last two outcomes stops the idle timer.
    /// </summary>
    public void UpdateConnectionPoll()
    {
        if (this.IsVpnConnected() == false)
        {
            this.UpdateCompanionLoginTabVisibility(false);
            return;
        }

        if (this.phmiConnectionStatus == PhmiConnectionState.CONNECTION_ERROR)
        {
            this.CreateMessageAndConnectToPhmiNavigationPopup();
        }

        this.CancellationTimeoutCounter.Stop();
    }

    public void ResetIdleTimer()
    {
        // Start records the current tick and marks the timer running, so each call restarts the
        // timeout window.
        this.CancellationTimeoutCounter.Start();
    }        
    #endregion

    #region Message Status Private Methods
    /// <summary>
    /// Add sending message.
    /// </summary>
    /// <param name="sendingMessage"></param>
    private void AddSendingMessage(string sendingMessage)
    {
        // Each Add* helper sets the kind before the text, so the kind notifications fire first.
        this.MessageState = MessageKind.FILLED;
        this.MessageString = sendingMessage;
    }

    /// <summary>
    /// Add error message.
    /// </summary>
    /// <param name="errorMessage"></param>
    private void AddErrorMessage(string errorMessage)
    {
        this.MessageState = MessageKind.ERROR;
        this.MessageString = errorMessage;
    }

    /// <summary>
    /// Add error message related from PHM.
    /// </summary>
    /// <param name="errorMessage"></param>
    private void AddPhmIErrorMessage(string errorMessage)
    {
        this.MessageState = MessageKind.PHM_ERROR_MESSAGE;
        this.MessageString = errorMessage;
    }

    /// <summary>
    /// For empty message sates /messages.
    /// </summary>
    private void AddEmptyMessage()
    {
        this.MessageState = MessageKind.EMPTY;            
        this.MessageString = string.Empty;
    }
    #endregion

    #region Device.Communication.HMI Events Methods
    private void OnPHMIStatusMessage(string message)
    {
        // Posted with BeginInvoke, so the session callback returns without waiting for the message
        // box to close.
        this._AppVM.DeviceWindow.Dispatcher.BeginInvoke(new Action(() =>
        {
            DialogHelper.ShowMessageBox(this._AppVM.DeviceWindow, message, MessageBoxImage.Asterisk);
        }));
    }

    private void OnPHMIPageInfo(string loginName, string loginPassword, string details)
    {
        this._AppVM.DeviceWindow.Dispatcher.BeginInvoke(new Action(() =>
        {
            string pageName = string.Empty;
            // On cancel the name is reset to empty, and the empty string is still sent, so the
            // session gets a reply either way. The login name and password are shown inside the
            // prompt text.
            if (DialogHelper.PromptForInputOwned(ResourceStrings.Get(739788589), ResourceStrings.Get(739871804) + loginName + ResourceStrings.Get(739817480) + loginPassword + ResourceStrings.Get(739815438), this._AppVM.DeviceWindow, ref pageName) == false)
            {
                pageName = string.Empty;
            }

            // The send is queued to the thread pool, so it runs off the dispatcher thread.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback((arg) =>
            {
                this.phmiClient.SendText(pageName);
            }));
        }));
    }

    private void OnPHMICommunicationError(string jsonMessage)
    {
        this._AppVM.DeviceWindow.Dispatcher.BeginInvoke(new Action(() =>
        {
            OnPHMICommunicationErrorUiHandler(jsonMessage);
        }));
    }

    private void OnPHMINewFrame(System.Windows.Media.Imaging.BitmapSource bitmap)
    {
        // Runs on the caller's thread with no dispatcher hop, unlike the status, page, error and
        // disconnect handlers.
        this.OnPHMINewFrameUiHandler(bitmap);
    }

    private void OnPHMIConnectionSuccessful(string pageName)
    {
        this.OnPHMIConnectionSuccessfulUiHandler(pageName);
    }

    private void OnPHMIRestartAndConnectionSuccessful()
    {
        this._AppVM.DeviceWindow.Dispatcher.BeginInvoke(new Action(() => 
        {
            this.RestartScreen();
        }));
    }

    private void OnPHMIDisconnectOrConnectionError()
    {
        this._AppVM.DeviceWindow.Dispatcher.BeginInvoke(new Action(() => { OnPHMIDisconnectOrConnectionErrorUiHandler(); }));
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// true skips the default message, which is how the user's own disconnect works. false adds the
    /// default PHM error text only when no message is already shown. The session is stopped in both
    /// cases.
    /// </summary>
    private void ChangeStateToConnectionError(bool passEmptyMessageState)
    {
        this.PhmiConnectionStatus = PhmiConnectionState.DISCONNECTED;

        if (passEmptyMessageState == false)
        {
            if (MessageString == string.Empty)
            {
                this.AddPhmIErrorMessage(ResourceStrings.Get(739818507));
            }                
        }

        this.phmiClient.Stop();
    }

    /// <summary>
    /// Chooses by IsScreenConnected. The connect branch navigates to the CompanionApp page after
    /// attempting the start, whether the start worked or not.
    /// </summary>
    private void DoConnectDisconnect()
    {
        if (this.IsScreenConnected == false)
        {
            this.CreateMessageAndConnectToPhmiNavigationPopup();

            this.Device.DeviceWindow.NavigateToPage(DeviceWindow.PageKind.CompanionApp);
        }
        else
        {
            this.ChangeStateToConnectionError(true);

            this.ChangeStateToPhmiAnErrorMessage();
        }
    }

    private void CreateMessageAndConnectToPhmiNavigationPopup()
    {
        // Returns early while CONNECTED or CONNECTING, so a second start is never issued over a
        // live session.
        if (IsScreenConnected)
        {
            return;
        }

        this.Width = this.ScreenResolution.Width2;
        this.Height = this.ScreenResolution.Height2;

        if (this.orientation == ScreenOrientation.Portrait)
        {
            // Portrait swaps the pair, so the default 800 x 600 is requested as 600 x 800.
            uint buffer = this.Width;
            this.Width = this.Height;
            this.Height = buffer;
        }

        try
        {
            // The old session is stopped before the new start, so it is replaced and not left
            // running beside the new one.
            phmiClient.Stop();
            phmiClient.Start(
                Device.DeviceWindow, 
                GetPCIpAddress(),
                12233u,
                ScreenName,
                this.Width,
                this.Height, 
                Username, 
                Password);
        }
        catch
        {
            // Any exception, including the InvalidOperationException from GetPCIpAddress when no
            // bridge IP is set, returns here. The status, tab label and message then stay as they
            // were.
            return;
        }            
     
        // These run only after Start returned. The state becomes CONNECTING, and the first frame
        // later moves it to CONNECTED.
        this.companionAppTabLink.DisplayName = ScreenName;
        this.PhmiConnectionStatus = PhmiConnectionState.CONNECTING;
        this.AddEmptyMessage();
    }

    private bool IsCancellingVpn()
    {
        // Only CONNECTED sessions can time out; CONNECTING never does.
        return this.phmiConnectionStatus == PhmiConnectionState.CONNECTED
            && this.CancellationTimeoutCounter.IsExpired();            
    }

    private void CheckTimeoutForCancellation()
    {
        if (this.IsCancellingVpn())
        {
            // CONNECTION_ERROR is the state that UpdateConnectionPoll looks for when it
            // reconnects.
            this.PhmiConnectionStatus = PhmiConnectionState.CONNECTION_ERROR;
            this.phmiClient.Stop();
        }
    }

    private void ChangeStateToPhmiAnErrorMessage()
    {
        // Clears the app tab label. Navigation back to the login page happens only when the window
        // is showing the companion page.
        this.companionAppTabLink.DisplayName = string.Empty;

        if (IsOnPhmiMessengerView4k())
        {
            this._AppVM.DeviceWindow.NavigateToPage(DeviceWindow.PageKind.CompanionLogin);
        }
    }

    private bool IsOnPhmiMessengerView4k()
    {
        if (this._AppVM.DeviceWindow == null)
        {
            return false;
        }

        // Compares the window's current content with a relative Uri built from a ResourceStrings
        // entry; a missing window counts as not showing it.
        return this._AppVM.DeviceWindow.ContentSource == new Uri(ResourceStrings.Get(739772571), UriKind.Relative);
    }

    /// <summary>
    /// Fits the Width x Height picture inside the container at the same aspect ratio and never
    /// enlarges it beyond its own size.
    /// </summary>
    private void ComputeAspectRatio()
    {
        if (this.screenContainerWidth == 0 || Double.IsNaN(screenContainerWidth))
        {
            return;
        }

        double controlWidth = this.screenContainerWidth;
        double controlHeight = this.screenContainerHeight;            

        double controlRatio = controlWidth / controlHeight;
        // Example: a 1000 x 500 container gives controlRatio 2 and an 800 x 600 image gives
        // ssRatio 1.333. 500 < 600, so the picture is drawn at 666.7 x 500.
        double ssRatio = this.Width / (double)this.Height;

        // The current page controle ratio is more apt than ss ratio.
        if (controlRatio > ssRatio)
        {
            // Depending on ss image length, current page container width can be computed
            if (controlHeight < this.Height)
            {
                this.ScreenActualWidth = controlHeight * ssRatio;
                this.ScreenActualHeight = controlHeight;
            }
            else
            {
                // Not needed for image streching
                this.ScreenActualWidth = this.Width;
                this.ScreenActualHeight = this.Height;
            }
        }
        else
        {
            if (controlWidth < this.Width)
            {
                // Example: a 400 x 600 container gives a ratio of 0.667, which is below 1.333. 400
                // < 800, so the picture is drawn at 400 x 300.
                this.ScreenActualWidth = controlWidth;
                this.ScreenActualHeight = controlWidth / ssRatio;
            }
            else
            {
                this.ScreenActualWidth = this.Width;
                this.ScreenActualHeight = this.Height;
            }
        }
    }

    private void OnVpnNotification(object sender, PropertyChangedEventArgs e)
    {
        // Only the vpnInitiator property whose name matches this ResourceStrings entry is acted
        // on; the update is posted to the application dispatcher.
        if (e.PropertyName == ResourceStrings.Get(739872303))
        {
            AppDispatcher.GetDispatcher().BeginInvoke(new Action(() =>
            {
                UpdateCompanionTabsVisibilityAndCompanionAppLoginTab();
            }));
        }
    }

    private void UpdateCompanionTabsVisibilityAndCompanionAppLoginTab()
    {
        // Without a DeviceWindow nothing is updated, not even the tab labels.
        if (this._AppVM.DeviceWindow != null)
        {
            bool isVPNConnected = this.IsVpnConnected();

            this.UpdateCompanionLoginTabText(isVPNConnected);
            this.UpdateCompanionLoginTabVisibility(isVPNConnected);
        }
    }        

    private void UpdateCompanionLoginTabVisibility(bool isVPN)
    {
        // Acts only when the VPN is down and the companion page is showing; a connected VPN
        // changes nothing here.
        if (isVPN == false && this.IsOnPhmiMessengerView4k())
        {
            this._AppVM.DeviceWindow.NavigateToPage(DeviceWindow.PageKind.CompanionLogin);
        }
    }

    private void UpdateCompanionLoginTabText(bool isVPN)
    {            
        // The app tab label is always cleared. The login tab gets its text only while the VPN is
        // connected and is blank otherwise.
        this.companionAppTabLink.DisplayName = string.Empty;
        this.companionLoginTabLink.DisplayName = isVPN ? ResourceStrings.Get(739773268) : string.Empty;
    }

    private bool IsVpnConnected()
    {            
        // A missing vpnInitiator counts as disconnected.
        if (this._AppVM.vpnInitiator == null)
        {
            return false;
        }

        return this._AppVM.vpnInitiator.IsVPNConnected;
    }

    // Show the list of pages in the combo
    private void DisplayPages(List<Note> pages)
    {
        // Only each note's Text is kept, and the names are sorted with the default string
        // comparer.
        List<string> screenNames = new List<string>();

        foreach (var page in pages)
        {
            screenNames.Add(page.Text);
        }

        screenNames.Sort();
        this.Pages = screenNames;

        // With exactly one page it is selected automatically. An empty list leaves ScreenName as
        // it was.
        if (this.Pages.Count == 1)
        {
            this.ScreenName = this.Pages[0];
        }

        // Clears the sending message that RequestPageList showed.
        this.AddEmptyMessage();
    }

    private void DisplayError(PageListError e)
    {
        this.Pages = null;

        // errorCode gets its own text; every other non-ok code shares the second text.
        if (e == PageListError.errorCode)
        {
            this.AddErrorMessage(ResourceStrings.Get(739881408));
        }
        else
        {
            this.AddErrorMessage(ResourceStrings.Get(739881370));
        }            
    }

    private string GetPCIpAddress()
    {
        // Expects entries separated by ';' with fields separated by '|'. For example,
        // "first|x;second|y" yields "first".
        string bridgeIp = Device.PrivateBridgeIP;

        if (bridgeIp == null || bridgeIp == string.Empty)
        {
            // Null or empty throws, and the connect path catches that and abandons the start.
            throw new InvalidOperationException(ResourceStrings.Get(739881289));
        }

        string[] ips = bridgeIp.Split(new char[] { ';' });
        if (ips.Length == 0)
        {
            throw new InvalidOperationException(ResourceStrings.Get(739881265));
        }

        return ips[0].Split(new char[] { '|' })[0];
    }
    #endregion

    #region Property Changed
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            // The add and remove accessors update the delegate field with a compare-and-swap loop.
            // If another thread replaced the field between the read and the exchange, the loop
            // retries from the new value, so no subscription is lost.
            PropertyChangedEventHandler handler = this.propertyChanged;
            PropertyChangedEventHandler assumed;
            do
            {
                assumed = handler;
                PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                handler = Interlocked.CompareExchange(ref this.propertyChanged, newValue, assumed);
            }
            while (handler != assumed);
        }
        remove
        {
            PropertyChangedEventHandler handler2 = this.propertyChanged;
            PropertyChangedEventHandler assumed2;
            do
            {
                assumed2 = handler2;
                PropertyChangedEventHandler newValue2 = (PropertyChangedEventHandler)Delegate.Remove(assumed2, value);
                handler2 = Interlocked.CompareExchange(ref this.propertyChanged, newValue2, assumed2);
            }
            while (handler2 != assumed2);
        }
    }

    protected void OnPropertyChanged(string name)
    {            
        // With no subscribers nothing is raised.
        if (this.propertyChanged != null)
        {
            this.propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
    #endregion

    #region Device.Communication.HMI Events UI Handler
    private void OnPHMIConnectionSuccessfulUiHandler(string pageName)
    {
        // Sets CONNECTING rather than CONNECTED, because CONNECTED comes only from a received
        // frame. The page name also becomes the screen name and the app tab label.
        this.PhmiConnectionStatus = PhmiConnectionState.CONNECTING;
        this.ScreenName = pageName;
        this.companionAppTabLink.DisplayName = pageName;
    }

    private void OnPHMIDisconnectOrConnectionErrorUiHandler()
    {
        this.PhmiConnectionStatus = PhmiConnectionState.DISCONNECTED;

        // The default disconnect text is added only when no message is already shown.
        if (MessageString == string.Empty)
        {
            this.AddPhmIErrorMessage(ResourceStrings.Get(739881114));
        }

        this.ChangeStateToPhmiAnErrorMessage();
    }

    private void OnPHMINewFrameUiHandler(System.Windows.Media.Imaging.BitmapSource bitmap)
    {
        // The first frame after a start is what moves the status from CONNECTING to CONNECTED;
        // later frames leave it unchanged because the setter ignores equal values.
        this.ScreenSource = bitmap;

        // Screen is connected if we receive frame
        this.PhmiConnectionStatus = PhmiConnectionState.CONNECTED;
    }

    private void OnPHMICommunicationErrorUiHandler(string jsonErrorMessage)
    {
        // Shows the session's own error text, then goes back to the login page if the companion
        // page is showing.
        this.AddPhmIErrorMessage(jsonErrorMessage);
        this.ChangeStateToPhmiAnErrorMessage();
    }
    
    private void RestartScreen()
    {
        string retVal = string.Empty;
        // A cancelled prompt sends an empty password, so the session always gets a reply.
        if (DialogHelper.PromptForPassword(ResourceStrings.Get(739823643), ResourceStrings.Get(739881214), this.Device.DeviceWindow, ref retVal) == false)
        {
            retVal = string.Empty;
        }

        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback((arg) =>
        {
            this.phmiClient.SendText(retVal);
        }));
    }        
    #endregion

    internal sealed class ScreenResolutionItem
    {
        /// <summary>
        /// Width2 and Height2 are the unswapped values that the connect path copies into Width and
        /// Height.
        /// </summary>
        public uint Width2;
        public uint Height2;
        private string label;

        public ScreenResolutionItem(uint width, uint height, string label = "")
        {
            this.Width2 = width;
            this.Height2 = height;
            this.label = label;
        }

        public string DisplayText
        {
            get
            {
                // Combines width, a ResourceStrings separator, height and the label; some entries
                // have an empty label.
                return this.Width2.ToString() + ResourceStrings.Get(739872729) + this.Height2.ToString() + this.label;
            }
        }

        /// <summary>
        /// The point of the panel's screen under a point of its picture shown at shownWidth x shownHeight
        /// (the screen page's mouse), kept on the screen.
        /// </summary>
        public Point ToScreen(Point position, double shownWidth, double shownHeight)
        {
            uint cwd = this.Width2;
            uint cwe = this.Height2;
            // Scales linearly from the shown size to the panel size. For example, (100, 150) on a
            // picture shown at 400 x 300 of an 800 x 600 screen maps to (200, 300).
            position.X = position.X * (double)cwd / shownWidth;
            position.Y = position.Y * (double)cwe / shownHeight;
            if (position.X < 0.0)
            {
                position.X = 0.0;
            }
            if (position.Y < 0.0)
            {
                position.Y = 0.0;
            }
            // Clamps to the last pixel, so with a width of 800 any X of 799 or more becomes 799.
            if (position.X >= (double)(cwd - 1))
            {
                position.X = cwd - 1;
            }
            if (position.Y >= (double)(cwe - 1))
            {
                position.Y = cwe - 1;
            }
            return position;
        }
    }

    /// <summary>
    /// Measures time since Start in Clock.GetTickCount units; a stopped timer never reports expiry.
    /// </summary>
    private sealed class IdleTimer
    {
        private bool running;
        private int startTick;
        private int timeout = 45000;

        public IdleTimer(int timeout = 45000)
        {
            this.timeout = timeout;
        }

        public void Stop()
        {
            this.running = false;
        }

        public void Start()
        {
            this.startTick = Clock.GetTickCount();
            this.running = true;
        }

        public bool IsExpired()
        {
            if (!this.running)
            {
                return false;
            }

            // Example: started at tick 1000 with timeout 45000, it reports expiry once the tick
            // count passes 46000.
            return Clock.GetTickCount() - this.startTick > this.timeout;
        }
    }
}
