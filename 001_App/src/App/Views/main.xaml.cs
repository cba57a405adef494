/*
 * Hosts the session window for one device. The constructor binds the device, builds the page
 * views, fills the side menu from the device's capabilities and shows the connecting page. Status
 * and ConnectionState changes on the device are sent to the dispatcher and move the content frame
 * between the connecting, waiting, start and end-of-connection pages. After Loaded restores the
 * saved bounds, an 80 ms timer polls the foreground window and reports focus gained or lost to the
 * presence service once per change. A borderless maximized remote display window can stand in for
 * this one, and Closing and Closed stop real-time display, save the bounds and drop the device
 * subscription.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for DeviceWindow.xaml
    /// </summary>
    internal sealed partial class DeviceWindow : ModernWindow {
    /// <summary>
    /// Native call used by BringToFront. Passing true for the second argument asks for the Alt+Tab
    /// style of switching.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

    /// <summary>
    /// Returns the handle of the window that currently has the foreground; UpdateTimer_Tick
    /// compares it against this window's handle.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr GetForegroundWindow();

    /// <summary>
    /// The helper's Handle is zero until the window's native window exists, so this only has an
    /// effect once the window has been shown.
    /// </summary>
    public void BringToFront() {
        var windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(this);
        SwitchToThisWindow(windowInteropHelper.Handle, true);
    }

    /// <summary>
    /// The view fields are filled by SetupDataContexts. DiagnosticsView, PagesView, PagesMenu and
    /// DataloggerPanel stay null when the device or machine lacks the matching feature.
    /// </summary>
    public FileExchangePanel OverviewView;
    public DeviceStatusView SettingsView;
    public DevicePage2 SummaryView;
    public DeviceListPage StatusView;
    public DeviceView FilesView;
    public FirewallRuleGroupPage DiagnosticsView;
    public DevicePage RemoteView;
    /// <summary>
    /// StatusBar and Navigation are not built on their own; they are taken from RemoteView, so the
    /// remote display window wires its events into those parts of RemoteView.
    /// </summary>
    public ChatPanel StatusBar;
    public NavigationPanel Navigation;
    public ResourceView InfoView;
    public PlaceholderView HeaderView;
    public SerialMenuControl TabsView;
    public ConnectionPage PagesView;
    public PhmiFileUploadMenu PagesMenu;
    public DataLoadPage DataloggerPanel;
    public ChatPanel ToolbarPanel;
    /// <summary>
    /// Non-null only while ToggleRemoteDisplay has the full-screen window open; this window is
    /// hidden during that time.
    /// </summary>
    public RemoteDisplayWindow RemoteWindow;

    /// <summary>
    /// The owner of the device windows; OnDeviceWindowClosed asks it to forget this window's
    /// device.
    /// </summary>
    private DeviceManager deviceManager;
    private DispatcherTimer updateTimer;
    /// <summary>
    /// The same object as Device, kept in a plain field by the Device setter. Its being non-null is
    /// what stops a second assignment.
    /// </summary>
    private DeviceModel deviceMan;
    /// <summary>
    /// True between a NotifyFocusGained and the matching NotifyFocusLost, so each focus change is
    /// reported only once.
    /// </summary>
    private bool focusChangeNotified;

    /// <summary>
    /// Page kinds in the order their menu entries were added. ValidateInitialTab picks the start
    /// page from this list.
    /// </summary>
    private List<PageKind> MenuIndexOrder = new List<PageKind>();

    /// <summary>
    /// Static count of device windows alive in the process: incremented in the constructor and
    /// decremented in OnDeviceWindowClosed.
    /// </summary>
    public static int openWindowCount = 0;

    public static readonly DependencyProperty DeviceProperty =
        DependencyProperty.Register("Device", typeof(DeviceModel), typeof(DeviceWindow));

    /// <summary>
    /// The order matters: Device must be set before SetupDataContexts and the menus, which read
    /// deviceMan. initialRemoteDisplayTab must be set before SetupMenuItems validates it.
    /// </summary>
    public DeviceWindow(DeviceManager deviceManager, DeviceModel device, PageKind tabID) {
        DataContext = device;
        Device = device;
        initialRemoteDisplayTab = tabID;
        this.deviceManager = deviceManager;
        InitializeComponent();
        SetupDataContexts();
        SetupMenuItems();
        openWindowCount++;
        // The timer is only created here; OnDeviceWindowLoaded starts it once the window handle it
        // compares against exists.
        updateTimer = new DispatcherTimer();
        updateTimer.Tick += UpdateTimer_Tick;
        updateTimer.Interval = new TimeSpan(0, 0, 0, 0, 80);
        // The window opens on the connecting page. OnDevicePropertyChanged moves it on when the
        // device's state changes.
        NavigateToPage(PageKind.Connecting);
    }


        /// <summary>
        /// This initializer runs before the constructor body, so the tabID passed to the
        /// constructor always replaces it. The menu setup may later replace it again.
        /// </summary>
        private PageKind initialRemoteDisplayTab = PageKind.Remote_Desktop;

        public DeviceModel Device {
            get { return (DeviceModel)GetValue(DeviceProperty); }
            // Only the first assignment takes effect. That one links the device back to this
            // window, subscribes to its changes and stores it in the dependency property. Later
            // assignments are ignored.
            private set {
                if (deviceMan == null) {
                    deviceMan = value;
                    deviceMan.DeviceWindow = this;
                    deviceMan.PropertyChanged += OnDevicePropertyChanged;
                    SetValue(DeviceProperty, value);
                }
            }
        }

        /// <summary>
        /// Only Status and ConnectionState changes are handled. Each handler is queued on the
        /// window's dispatcher, so it runs on the UI thread whichever thread raised the event.
        /// </summary>
        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "Status" && e.PropertyName != "ConnectionState")
                return;

            // The checks run in this order and the first match wins. For example, a device that is
            // connected but has no P2P link yet gets the connecting page, even if it also reports
            // waiting.
            if (deviceMan.IsDeviceConnected && deviceMan.IsP2PConnected) {
                Dispatcher.BeginInvoke(new Action(OnDeviceConnected));
                return;
            }

            if (deviceMan.IsDeviceConnected && !deviceMan.IsP2PConnected) {
                Dispatcher.BeginInvoke(new Action(OnDeviceConnecting));
                return;
            }

            if (deviceMan.IsDeviceWaiting) {
                Dispatcher.BeginInvoke(new Action(OnDeviceWaiting));
                return;
            }

            if (deviceMan.IsDeviceDisconnected) {
                Dispatcher.BeginInvoke(new Action(OnDeviceDisconnected));
            }
        }

        /// <summary>
        /// The bounds the last device window saved are restored, each falling back to this window's own
        /// and kept on a visible screen. The focus timer starts only now, when the window handle it
        /// compares against exists.
        /// </summary>
        private void OnDeviceWindowLoaded(object sender, RoutedEventArgs e) {
            // Each value falls back to the window's current size or position when nothing is
            // stored. The cast to int drops the fraction, so 812.6 becomes 812.
            int left = (int)AppSettings.GetInstance().Get<double>("DeviceWindowLeft", Left);
            int top = (int)AppSettings.GetInstance().Get<double>("DeviceWindowTop", Top);
            int width = (int)AppSettings.GetInstance().Get<double>("DeviceWindowWidth", Width);
            int height = (int)AppSettings.GetInstance().Get<double>("DeviceWindowHeight", Height);
            MainWindow.CenterOnScreen(ref left, ref top, ref width, ref height);
            Left = left;
            Top = top;
            Width = width;
            Height = height;
            updateTimer.Start();
        }

        private void OnDeviceWindowClosed(object sender, EventArgs e) {
            // These keys are the ones OnDeviceWindowLoaded reads back, so the next device window
            // opens where this one was closed.
            AppSettings.GetInstance().SetValue("DeviceWindowTop", Top.ToString());
            AppSettings.GetInstance().SetValue("DeviceWindowLeft", Left.ToString());
            AppSettings.GetInstance().SetValue("DeviceWindowWidth", Width.ToString());
            AppSettings.GetInstance().SetValue("DeviceWindowHeight", Height.ToString());
            AppSettings.GetInstance().Save();
            openWindowCount--;
            deviceManager.RemoveDeviceWindow(Device);
            updateTimer.Stop();
            // If focus was last reported as gained, a matching loss is sent now, because the
            // stopped timer will not send it.
            if (focusChangeNotified) {
                PresenceService.GetInstance().NotifyFocusLost(deviceMan);
                focusChangeNotified = false;
            }
            // The subscription and back-reference set up by the Device setter are undone here, so
            // the device no longer points to or calls into a closed window.
            deviceMan.PropertyChanged -= OnDevicePropertyChanged;
            Device.DeviceWindow = null;
        }

        /// <summary>
        /// The hub hands an open window the key of the remote desktop session it asked for again.
        /// </summary>
        public void AttachSession(SessionKey session) {
            Device.SessionKey = session;
        }

        /// <summary>
        /// Maps a page kind to the relative XAML page it opens; setting ContentSource makes the
        /// window's frame navigate to that page. Note that Ending_a_Connection opens
        /// DeviceMenu.xaml.
        /// </summary>
        public void NavigateToPage(PageKind tabID) {
            string path = null;
            switch (tabID) {
                case PageKind.Remote_VPN_Configuration:
                    path = "/Appz/RemoteAccessVPNDisplay.xaml";
                    break;
                case PageKind.Logger:
                    path = "/Appz/LogDisplay.xaml";
                    break;
                case PageKind.ePortal_Upload:
                    path = "/Appz/PhmiFileUploadMenu.xaml";
                    break;
                case PageKind.ePortal:
                    path = "/Appz/PhmiPagesMenu.xaml";
                    break;
                case PageKind.Remote_Desktop:
                    path = "/Appz/RemoteDesktopDisplay.xaml";
                    break;
                case PageKind.Ending_a_Connection:
                    path = "/Appz/DeviceMenu.xaml";
                    break;
                case PageKind.Remote_Serial_COM:
                    path = "/Appz/RemoteSerialCOMDisplay.xaml";
                    break;
                case PageKind.Remote_USB:
                    path = "/Appz/RemoteUSBDisplay.xaml";
                    break;
                case PageKind.System_Info:
                    path = "/Appz/SystemInfoDisplay.xaml";
                    break;
                case PageKind.File_Explorer:
                    path = "/Appz/FileExplorerDisplay.xaml";
                    break;
                case PageKind.Logger_Setup:
                    path = "/Appz/LoggerMenu.xaml";
                    break;
                case PageKind.Chat_with_engineers:
                    path = "/Appz/ChatDisplay.xaml";
                    break;
                case PageKind.Processes:
                    path = "/Appz/ProcessViewDisplay.xaml";
                    break;
                case PageKind.Connecting:
                    path = "/Appz/ConnectingDisplay.xaml";
                    break;
                case PageKind.Waiting:
                    path = "/Appz/WaitingDisplay.xaml";
                    break;
                case PageKind.none:
                    break;
            }

            ContentSource = new Uri(path, UriKind.Relative);
        }

        /// <summary>
        /// Toggles between two states, based on whether RemoteWindow is null. The first call hides
        /// this window and opens the full-screen copy; the next call closes that copy and shows
        /// this window again.
        /// </summary>
        public void ToggleRemoteDisplay() {
            if (RemoteWindow == null) {
                // deviceMan.DeviceWindow is this window, as set by the Device setter.
                deviceMan.DeviceWindow.Hide();
                RemoteWindow = new RemoteDisplayWindow();
                RemoteWindow.DataContext = deviceMan;
                RemoteWindow.PanelHost.Device = deviceMan;
                RemoteWindow.WindowStyle = WindowStyle.None;
                RemoteWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                RemoteWindow.Show();
                RemoteWindow.WindowState = WindowState.Maximized;
                // The new window starts with this window's log text, and its side panel opens if
                // this window's panel is visible, so the two look the same.
                RemoteWindow.PanelHost.SidePanel.LogBox.Text = StatusBar.LogBox.Text;
                if (StatusBar.Visibility == Visibility.Visible) {
                    RemoteWindow.PanelHost.TogglePanel();
                }

                // Messages typed in the full-screen side panel are appended to this window's
                // StatusBar, and its layout changes toggle RemoteView's panel. The closing branch
                // removes both handlers again.
                RemoteWindow.PanelHost.SidePanel.MessageSubmitted += StatusBar.AppendMessage;
                RemoteWindow.PanelHost.LayoutChanged += RemoteView.TogglePanel;

                // The selected page is copied from Navigation while IsSyncingSelection is set, and
                // the flag is cleared again right after.
                RemoteWindow.PanelHost.RemoteDisplayView.IsSyncingSelection = true;
                RemoteWindow.PanelHost.RemoteDisplayView.PageSelector.SelectedIndex = Navigation.PageSelector.SelectedIndex;
                RemoteWindow.PanelHost.RemoteDisplayView.IsSyncingSelection = false;
                RemoteWindow.PanelHost.RemoteDisplayView.ExitFullScreenButton.Visibility = Visibility.Visible;
                RemoteWindow.PanelHost.RemoteDisplayView.FullScreenButton.Visibility = Visibility.Collapsed;
                return;
            }

            RemoteWindow.PanelHost.LayoutChanged -= RemoteView.TogglePanel;
            RemoteWindow.PanelHost.SidePanel.MessageSubmitted -= StatusBar.AppendMessage;
            RemoteWindow.Close();
            RemoteWindow = null;
            // Display updates are routed back to this window's Navigation view before it is shown
            // again.
            deviceMan.RemoteDisplay.DisplayHandler = new DeviceHandle(Navigation.HandleDisplayUpdate);
            deviceMan.DeviceWindow.Show();
        }

        /// <summary>
        /// Must run after InitializeComponent and before SetupMenuItems, because DeviceOverviewMenu
        /// reads PagesMenu.DataContext.
        /// </summary>
        public void SetupDataContexts() {
            HeaderView = new PlaceholderView {DataContext = Device};
            InfoView = new ResourceView {DataContext = Device};
            TabsView = new SerialMenuControl {DataContext = Device};
            RemoteView = new DevicePage {DataContext = Device, Device = deviceMan};
            Navigation = RemoteView.RemoteDisplayView;
            StatusBar = RemoteView.SidePanel;

            StatusView = new DeviceListPage(Device);
            OverviewView = new FileExchangePanel {Device = Device};
            SettingsView = new DeviceStatusView(Device);
            FilesView = new DeviceView {
                Device = Device,
                DataContext = new ConnectionViewModel(Device)
            };

            // The USB view model is only created when UsbDeviceNative.ShouldUseService() is true,
            // the same check the menus use for the USB entry.
            if (UsbDeviceNative.ShouldUseService())
                DiagnosticsView = new FirewallRuleGroupPage {DataContext = new RemoteUsbViewModel(Device)};

            SummaryView = new DevicePage2 {
                Device = Device,
                DataContext = Device
            };

            // PagesView and PagesMenu share one view model. DeviceOverviewMenu later gives that
            // model the two ePortal menu links.
            if (deviceMan.DeviceInfo.IsAvailableForWebpages) {
                PagesView = new ConnectionPage {DataContext = deviceMan.PhmiPagesViewModel};
                PagesMenu = new PhmiFileUploadMenu {DataContext = deviceMan.PhmiPagesViewModel};
            }

            if (deviceMan.DeviceInfo.IsAvailableForDataLogging) {
                DataloggerPanel = new DataLoadPage {DataContext = deviceMan.DataloggerViewModel};
            }

            ToolbarPanel = new ChatPanel(true) {
                Device = Device,
                DataContext = Device
            };

            // ModernWindow uses ContentLoader to load each page that ContentSource points to.
            ContentLoader = new PageContentLoader(this);
        }

        /// <summary>
        /// Routers get grouped menus; other devices get one group per feature. Either way,
        /// MenuIndexOrder is filled before the start tab is checked.
        /// </summary>
        public void SetupMenuItems() {
            if (Device.IsRouter) {
                DeviceOverviewMenu();
            } else {
                MicroDeviceOverviewMenu();
            }

            ValidateInitialTab();
        }

        /// <summary>
        /// If the requested start page has no menu entry, the first entry is used instead. For
        /// example, a router that has web pages but no remote desktop, asked to start on
        /// Remote_Desktop, starts on ePortal_Upload.
        /// </summary>
        private void ValidateInitialTab() {
            if (MenuIndexOrder.Contains(initialRemoteDisplayTab))
                return;

            initialRemoteDisplayTab = MenuIndexOrder.Count > 0 ? MenuIndexOrder[0] : PageKind.Ending_a_Connection;
        }

        /// <summary>
        /// Builds one menu group with one link per dictionary key. The key is the relative page URI
        /// and the value is the link's display text.
        /// </summary>
        private void AddNewMenuItemGroup(string displayName, Dictionary<string, string> links) {
            var group = new LinkGroup {DisplayName = displayName};

            foreach (string uri in links.Keys) {
                var link = new Link {
                    DisplayName = links[uri],
                    Source = new Uri(uri, UriKind.Relative)
                };
                group.Links.Add(link);
            }

            MenuLinkGroups.Add(group);
        }

        private void AddNewMenuItemGroup(string displayName, string uri) {
            var dictionary = new Dictionary<string, string>();
            // A single link with empty text, so the group's display name is the only label given.
            dictionary[uri] = string.Empty;
            AddNewMenuItemGroup(displayName, dictionary);
        }

        private Link GetLinkBySource(string uri) {
            return getLinkBySource(new System.Uri(uri, UriKind.Relative));
        }

        /// <summary>
        /// Searches every group in turn and returns the first link whose Source equals path, or
        /// null if none does. Uri equality compares values, so a Uri rebuilt from the same string
        /// matches.
        /// </summary>
        private Link getLinkBySource(Uri path) {
            foreach (var group in MenuLinkGroups) {
                foreach (var link in group.Links) {
                    if (link.Source == path) {
                        return link;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The ePortal entries exist only when IsAvailableForWebpages is true. SetupDataContexts
        /// created PagesMenu under that same condition, so the cast below has a view model to work
        /// on.
        /// </summary>
        private void DeviceOverviewMenu() {

            if(deviceMan.DeviceInfo.IsAvailableForWebpages)
            {
                // PHMI links
                {
                    var dictionary = new Dictionary<string, string>();
                    dictionary["/Appz/PhmiFileUploadMenu.xaml"] = "eupload.portal";
                    dictionary["/Appz/PhmiPagesMenu.xaml"] = string.Empty;

                    AddNewMenuItemGroup("ePortal", dictionary);
                }

                MenuIndexOrder.Add(PageKind.ePortal_Upload);
                MenuIndexOrder.Add(PageKind.ePortal);

                ((PhmiScreenViewModel)PagesMenu.DataContext).SetLinks(
                                        GetLinkBySource("/Appz/PhmiFileUploadMenu.xaml"),
                                        GetLinkBySource("/Appz/PhmiPagesMenu.xaml")
                    );
            }

            if (deviceMan.DeviceInfo.IsAvailableForDataLogging)
            {
                // Data Logger links
                {
                    var dictionary = new Dictionary<string, string>();
                    dictionary["/Appz/LogDisplay.xaml"] = "Log Display";
                    dictionary["/Appz/LoggerMenu.xaml"] = "Files";

                    AddNewMenuItemGroup("Logger", dictionary);
                }

                MenuIndexOrder.Add(PageKind.Logger);
                MenuIndexOrder.Add(PageKind.Logger_Setup);
            }

            if (deviceMan.DeviceInfo.IsAvailableForVPN) {
                AddNewMenuItemGroup("Remote Access VPN", "/Appz/RemoteAccessVPNDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Remote_VPN_Configuration);
            }

            if (deviceMan.DeviceInfo.IsAvailableForRemoteSerial) {
                AddNewMenuItemGroup("Serial", "/Appz/RemoteSerialCOMDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Remote_Serial_COM);
            }

            if (deviceMan.DeviceInfo.IsAvailableForRemoteUSB && UsbDeviceNative.ShouldUseService()) {
                AddNewMenuItemGroup("USB", "/Appz/RemoteUSBDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Remote_USB);
            }

            // System Info, Processes, Files and Remote Desktop share a single Main group that is
            // added last. System_Info is always recorded in MenuIndexOrder.
            var dict = new Dictionary<string, string>();
            dict["/Appz/SystemInfoDisplay.xaml"] = "System Info";
            MenuIndexOrder.Add(PageKind.System_Info);

            if (deviceMan.DeviceInfo.IsAvailableForProcesses) {
                dict["/Appz/ProcessViewDisplay.xaml"] = "Processes";
                MenuIndexOrder.Add(PageKind.Processes);
            }

            if (deviceMan.DeviceInfo.IsAvailableForFileExplorer) {
                dict["/Appz/FileExplorerDisplay.xaml"] = "Files";
                MenuIndexOrder.Add(PageKind.File_Explorer);
            }

            if (deviceMan.DeviceInfo.CanRemoteDesktop) {
                dict["/Appz/RemoteDesktopDisplay.xaml"] = "Remote Desktop";
                MenuIndexOrder.Add(PageKind.Remote_Desktop);
            }

            AddNewMenuItemGroup("Main", dict);
        }

        /// <summary>
        /// Each available feature gets its own group, and System Info is always added last.
        /// </summary>
        private void MicroDeviceOverviewMenu() {
            if (deviceMan.DeviceInfo.CanRemoteDesktop) {
                AddNewMenuItemGroup("Remote Desktop", "/Appz/RemoteDesktopDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Remote_Desktop);
            }

            if (deviceMan.DeviceInfo.IsAvailableForProcesses) {
                AddNewMenuItemGroup("Processes", "/Appz/ProcessViewDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Processes);
            }

            if (deviceMan.DeviceInfo.IsAvailableForFileExplorer) {
                // The File Explorer entry opens the same page that Logger_Setup maps to in
                // NavigateToPage, so Logger_Setup is the kind recorded.
                AddNewMenuItemGroup("File Explorer", "/Appz/LoggerMenu.xaml");
                MenuIndexOrder.Add(PageKind.Logger_Setup);
            }

            if (deviceMan.DeviceInfo.IsAvailableForVPN) {
                AddNewMenuItemGroup("Remote Access VPN", "/Appz/RemoteAccessVPNDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Remote_VPN_Configuration);
            }

            if (deviceMan.DeviceInfo.IsAvailableForRemoteSerial) {
                AddNewMenuItemGroup("Serial", "/Appz/RemoteSerialCOMDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Remote_Serial_COM);
            }

            if (deviceMan.DeviceInfo.IsAvailableForRemoteUSB && UsbDeviceNative.ShouldUseService()) {
                AddNewMenuItemGroup("USB", "/Appz/RemoteUSBDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Remote_USB);
            }

            // Chat is offered only when it is both available and supported, and only when remote
            // desktop is not available.
            if (deviceMan.DeviceInfo.IsAvailableForChat && deviceMan.DeviceInfo.SupportsChat && !deviceMan.DeviceInfo.IsAvailableForRemoteDesktop) {
                AddNewMenuItemGroup("Chat with engineers", "/Appz/ChatDisplay.xaml");
                MenuIndexOrder.Add(PageKind.Chat_with_engineers);
            }

            AddNewMenuItemGroup("System Info", "/Appz/SystemInfoDisplay.xaml");
            MenuIndexOrder.Add(PageKind.System_Info);
        }

        /// <summary>
        /// Runs before OnDeviceWindowClosed. It closes the full-screen window and turns off
        /// real-time display, and if enabled it asks for a connection-end comment, with this window
        /// passed along.
        /// </summary>
        private void OnDeviceWindowClosing(object sender, CancelEventArgs e) {
            if (RemoteWindow != null)
                RemoteWindow.Close();

            Device.RemoteDisplay.SwitchRealTimeOff();

            if (Device.ConnectionEndCommentEnabled) {
                ShellApplication.Manager.InsertConnectionComment(Device.DeviceInfo.GUID, Device.ConnectionID, this);
            }
        }

        /// <summary>
        /// Runs every 80 ms once the window has loaded. If the window is in the foreground but
        /// keyboard focus is outside Navigation, neither branch runs and the focus state stays as
        /// it was.
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs e) {
            var currentFocusedWindow = GetForegroundWindow();
            var thisWindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            // For example, after the user Alt+Tabs away from a window whose gain was reported, the
            // next tick sends one NotifyFocusLost and sets the flag back to false; later ticks
            // send nothing more.
            if (currentFocusedWindow != thisWindowHandle) {
                Navigation.OnWindowBecameInactive();
                if (focusChangeNotified) {
                    PresenceService.GetInstance().NotifyFocusLost(deviceMan);
                    focusChangeNotified = false;
                }
            } else if (Navigation.IsKeyboardFocusWithin) {
                Navigation.OnWindowBecameActive();
                if (!focusChangeNotified) {
                    PresenceService.GetInstance().NotifyFocusGained(deviceMan);
                    focusChangeNotified = true;
                }
            }
        }

        /// <summary>
        /// Clears the content frame's history after each state page is opened, so the frame keeps
        /// no back entries from earlier pages.
        /// </summary>
        private void EnablePageLoadOpaque() {
            var frame = this.Template.FindName("ContentFrame", this) as ModernFrame;
            if (frame != null)
                frame.ClearHistory();
        }

        /// <summary>
        /// Opens the start page chosen by ValidateInitialTab. A VPN device whose VPN setup flag is
        /// set starts the VPN connection if the command allows it; otherwise, real-time remote
        /// display starts when the device supports remote desktop.
        /// </summary>
        private void OnDeviceConnected() {
            NavigateToPage(initialRemoteDisplayTab);

            if (Device.DeviceInfo.IsRemoteAccessVPN && Device.VPNSetupFlag) {
                if (Device.vpnInitiator.ConnectCommand.CanExecute(null))
                    Device.vpnInitiator.ConnectCommand.Execute(null);
            } else if (deviceMan.DeviceInfo.CanRemoteDesktop) {
                Device.RemoteDisplay.SwitchRealTime();
            }

            EnablePageLoadOpaque();
        }

        private void OnDeviceConnecting() {
            NavigateToPage(PageKind.Connecting);
            EnablePageLoadOpaque();
        }

        private void OnDeviceWaiting() {
            NavigateToPage(PageKind.Waiting);
            EnablePageLoadOpaque();
        }

        private void OnDeviceDisconnected() {
            NavigateToPage(PageKind.Ending_a_Connection);
            EnablePageLoadOpaque();

            // If the full-screen window is open, its connected indicator is hidden and its
            // disconnected indicator is shown to match the new state.
            if (RemoteWindow != null) {
                RemoteWindow.PanelHost.RemoteDisplayView.ConnectedIndicator.Visibility = Visibility.Collapsed;
                RemoteWindow.PanelHost.RemoteDisplayView.DisconnectedIndicator.Visibility = Visibility.Visible;
            }
        }
    }
}
