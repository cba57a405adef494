/*
 * Hosts one device's connection window. The constructor wires the device, builds the pages and the
 * navigation menu, and shows a handshake page until the device's PropertyChanged handler sees both
 * the device link and the peer-to-peer link up; it then navigates to the requested page, or to a
 * fallback picked from the menu entries. Later connection changes swap in handshake, waiting or
 * menu pages on the dispatcher and clear the frame history. An 80 ms timer, started on load, polls
 * the foreground window and keyboard focus. It starts or stops key capture in the connection list
 * and takes or releases a focus lock for the device. Window geometry is restored from settings on
 * load and saved on close, and a separate maximized window can be toggled to show the remote
 * display full screen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;

namespace App
{
    internal sealed partial class DeviceShell
    {
        /// <summary>
        /// Page instances built once in MakeMenu and kept for the window's lifetime; webPagesView,
        /// webLinksView and dataLoggerView stay null unless the device reports the matching
        /// capability.
        /// </summary>
        public OverviewPage overviewView;
        public StatusPage statusView;
        public SettingsPage settingsView;
        public ProcessPage processView;
        public ExplorerPage explorerView;
        public ProcessListPage processListView;
        public RemoteDesktopPage remoteDesktopView;
        /// <summary>
        /// The display view owned by remoteDesktopView, not a separate instance;
        /// ToggleRemoteDisplay copies its title to the full-screen window and hooks its
        /// OnDisplayChanged there.
        /// </summary>
        public RemoteDisplayView remoteDisplayPanel;
        /// <summary>
        /// Taken from remoteDesktopView in MakeMenu; the focus timer starts and stops keyboard
        /// capture on it, so it must be set before the timer first ticks.
        /// </summary>
        public ConnectionListPage connectionList;
        public DeviceInfoPage deviceInfoView;
        public DeviceSummaryView summaryView;
        public FilesPage filesView;
        public WebPagesPage webPagesView;
        public WebLinksPage webLinksView;
        public DataLoggerPage dataLoggerView;
        public RemoteDisplayView remoteDisplayView;
        /// <summary>
        /// Null while no full-screen window is open; ToggleRemoteDisplay uses null versus non-null
        /// to decide whether to open or close it.
        /// </summary>
        public RemoteDisplayWindow remoteWindow;

        private ServerMessageHandler _server;
        private DispatcherTimer _countTimer;
        /// <summary>
        /// Set once by the Device setter; later assignments are ignored, so this is the device for
        /// the whole window lifetime.
        /// </summary>
        private DeviceInfo _device;
        /// <summary>
        /// True while a FocusLockService lock is held for this device, so Lock and Unlock are each
        /// called only on a change of state rather than on every tick.
        /// </summary>
        private bool _keyboardLocked;
        /// <summary>
        /// Kept so OnClosed can detach the exact lambda that was added to the device's
        /// PropertyChanged.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler _devicePropertyChanged;

        /// <summary>
        /// Page to show once the connection is up; InitMenuLayout replaces it with a menu entry if
        /// the device's menu does not offer it.
        /// </summary>
        private PageKind CurrentNavigationPage = PageKind.RemoteDisplay;
        /// <summary>
        /// Page kinds present in the navigation menu, in the order the Init methods add them; the
        /// first entry is the fallback for CurrentNavigationPage.
        /// </summary>
        private List<PageKind> HomeMenuEntries = new List<PageKind>();

        /// <summary>
        /// Count of open shells across the process, raised in the constructor and lowered in
        /// OnClosed.
        /// </summary>
        public static int OpenWindowCount = 0;

        /// <summary>
        /// Win32 call that brings a window to the foreground; ActivateWindow passes this window's
        /// handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern void SwitchToThisWindow(IntPtr hWnd, bool turnOn);

        /// <summary>
        /// Returns the handle of the window that currently has the foreground; the focus timer
        /// compares it with this window's handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Backing dependency property for Device so bindings can read it; it is written only
        /// through the private setter.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty
            = DependencyProperty.Register(nameof(Device), typeof(DeviceInfo), typeof(DeviceShell));

        /// <summary>
        /// Order matters: Device must be set before MakeMenu, because the menu builders read
        /// _device, and MakeMenu must precede ResetMenu, which casts webLinksView's DataContext.
        /// The requested page is only stored here; the window starts on the handshake page.
        /// </summary>
        public DeviceShell(ServerMessageHandler server, DeviceInfo device, PageKind page)
        {
            DataContext = device;
            Device = device;
            CurrentNavigationPage = page;
            _server = server;
            InitializeComponent();
            MakeMenu();
            ResetMenu();
            OpenWindowCount++;

            // Created here but started only in OnLoaded and stopped in OnClosed.
            _countTimer = new DispatcherTimer();
            _countTimer.Tick += (s, e) =>
            {
                IntPtr foreground = GetForegroundWindow();
                IntPtr handle = new WindowInteropHelper(this).Handle;

                // When another window is in front, capture and the lock are released so keys typed
                // elsewhere are not taken.
                if (foreground != handle)
                {
                    connectionList.StopKeyboardCapture();
                    if (_keyboardLocked)
                    {
                        FocusLockService.GetInstance().Unlock(_device);
                        _keyboardLocked = false;
                    }
                    return;
                }

                // Capture follows keyboard focus inside the connection list: clicking into the
                // list while this window is in front starts capture and takes the lock on the next
                // tick, within about 80 ms.
                if (connectionList.IsKeyboardFocusWithin)
                {
                    connectionList.StartKeyboardCapture();
                    if (!_keyboardLocked)
                    {
                        FocusLockService.GetInstance().Lock(_device);
                        _keyboardLocked = true;
                    }
                }
                else
                {
                    connectionList.StopKeyboardCapture();
                    if (_keyboardLocked)
                    {
                        FocusLockService.GetInstance().Unlock(_device);
                        _keyboardLocked = false;
                    }
                }
            };
            // 80 milliseconds between polls.
            _countTimer.Interval = new TimeSpan(0, 0, 0, 0, 80);

            // Shows the handshake page until the device handler reports both connections up.
            SetContentSource(PageKind.HandshakeView);
        }

        /// <summary>
        /// Brings this window to the front through its native Win32 handle.
        /// </summary>
        public void ActivateWindow()
        {
            var interop = new System.Windows.Interop.WindowInteropHelper(this);

            SwitchToThisWindow(interop.Handle, true);
        }

        public DeviceInfo Device
        {
            get { return (DeviceInfo)GetValue(DeviceProperty); }
            // Only the first assignment takes effect. It records the device, points the device's
            // DeviceWindow back to this shell and subscribes the connection handler before
            // publishing the value through DeviceProperty.
            private set
            {
                if (_device == null)
                {
                    _device = value;
                    _device.DeviceWindow = this;
                    _device.PropertyChanged += _devicePropertyChanged = (s, e) =>
                    {
                        // Only the two connection flags matter; every other property change is
                        // ignored.
                        if (e.PropertyName != "IsP2PConnected" && e.PropertyName != "IsDeviceConnected")
                        {
                            return;
                        }

                        // With both links up, the handler navigates to the stored page. It then
                        // starts the VPN when DeviceInfo.IsRemoteAccessVPN and IsSecondGeneration
                        // are both true, or otherwise fits the remote display if remote desktop is
                        // possible. Finally it clears history so Back cannot return to the
                        // handshake page.
                        if (_device.IsDeviceConnected && _device.IsP2PConnected)
                        {
                            // UI work is queued on the window's dispatcher, so it runs on the UI
                            // thread whichever thread raises PropertyChanged.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                SetContentSource(CurrentNavigationPage);

                                if (Device.DeviceInfo.IsRemoteAccessVPN && Device.IsSecondGeneration)
                                {
                                    // CanExecute guards against running the connect command when
                                    // it is not currently allowed.
                                    if (Device.vpnInitiator.ConnectCommand.CanExecute(null))
                                        Device.vpnInitiator.ConnectCommand.Execute(null);
                                }
                                else if (_device.DeviceInfo.CanRemoteDesktop)
                                {
                                    Device.RemoteDisplay.FitDisplayCommand();
                                }
                                ResetCurrentNavigationPage();
                            }));
                        }

                        else
                        {
                            // A device link that is up while the peer-to-peer link is down returns
                            // the window to the handshake page.
                            if (_device.IsDeviceConnected && !_device.IsP2PConnected)
                            {
                                Dispatcher.BeginInvoke(new Action(HandleP2PDisconnected));
                            }

                            else if (_device.IsDeviceWaiting)
                            {
                                // Neither link combination above applies here. A waiting device
                                // shows the waiting page, and a disconnected one goes to the menu
                                // through HandleDeviceDisconnected; a state matching none of these
                                // leaves the page unchanged.
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    SetContentSource(PageKind.WaitForDevice);
                                    ResetCurrentNavigationPage();
                                }));
                            }
                            else if (_device.IsDeviceDisconnected)
                            {
                                Dispatcher.BeginInvoke(new Action(HandleDeviceDisconnected));
                            }
                        }
                    };
                    SetValue(DeviceProperty, value);
                }
            }
        }

        /// <summary>
        /// Restores saved geometry, passing the current values as defaults, and adjusts it with
        /// MainWindow.ClampToScreen before applying it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            int left = AppSettings.GetInstance().Get<int>("DeviceView_ViewLeft", (int)Left);
            int top = AppSettings.GetInstance().Get<int>("DeviceView_ViewTop", (int)Top);
            int width = AppSettings.GetInstance().Get<int>("DeviceView_ViewWidth", (int)Width);
            int height = AppSettings.GetInstance().Get<int>("DeviceView_ViewHeight", (int)Height);

            MainWindow.ClampToScreen(ref left, ref top, ref width, ref height);
            Left = left;
            Top = top;
            Width = width;
            Height = height;

            // A device reporting a protocol version below 1020000 gets a page chosen right away.
            // Bit 0 of ProtocolFlags picks the VPN page; otherwise the remote display is shown and
            // fitted. For example, flags 3 gives 3 & 1 = 1, the VPN page, while flags 2 gives 0,
            // the remote display.
            if (_device.ProtocolVersion < 1020000)
            {
                if ((_device.ProtocolFlags & 0x1) == 1)
                {
                    SetContentSource(PageKind.Vpn);
                }
                else
                {
                    SetContentSource(PageKind.RemoteDisplay);
                    Device.RemoteDisplay.FitDisplayCommand();
                }
            }
            // Polling begins only once the window is loaded, so the handle it compares against
            // exists.
            _countTimer.Start();
        }

        /// <summary>
        /// Saves geometry, then tears down what setup created: the open-window counter, the
        /// server's device entry, the timer, the PropertyChanged handler, keyboard capture and any
        /// held lock, and finally the device's reference to this window.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            // Stored as strings; OnLoaded reads them back as int.
            AppSettings.GetInstance().Set("DeviceView_ViewLeft", Left.ToString());
            AppSettings.GetInstance().Set("DeviceView_ViewTop", Top.ToString());
            AppSettings.GetInstance().Set("DeviceView_ViewWidth", Width.ToString());
            AppSettings.GetInstance().Set("DeviceView_ViewHeight", Height.ToString());
            AppSettings.GetInstance().Save();

            OpenWindowCount--;
            _server.RemoveDevice(Device);
            _countTimer.Stop();
            // Detaching stops later connection changes from navigating a closed window.
            _device.PropertyChanged -= _devicePropertyChanged;
            connectionList.StopKeyboardCapture();
            // Releases a lock still held if the window closes while the connection list had focus.
            if (_keyboardLocked)
            {
                FocusLockService.GetInstance().Unlock(_device);
                _keyboardLocked = false;
            }
            Device.DeviceWindow = null;
        }

        /// <summary>
        /// Runs before Closed. It closes a full-screen display window if one is open, closes the
        /// device's remote viewer, and ends the session through the manager when
        /// ConnectionEndCommentEnabled is set.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (remoteWindow != null)
            {
                remoteWindow.Close();
            }

            Device.RemoteDisplay.CloseViewer();

            if (Device.ConnectionEndCommentEnabled)
            {
                ControlCenterApp.Manager.EndSession(Device.DeviceInfo.GUID, Device.ConnectionID, this);
            }
        }

        /// <summary>
        /// Maps a page kind to the relative XAML URI loaded into the content frame. Logger and
        /// Explorer URIs come from StringResources, the same lookups used as menu link keys, so
        /// navigation and menu links share a Source. A kind with no case leaves uri null, and the
        /// Uri constructor then throws ArgumentNullException.
        /// </summary>
        public void SetContentSource(PageKind type)
        {
            string uri = null;
            switch (type)
            {
                case PageKind.Vpn:
                    {
                        uri = "/Navigation/DeviceViews/VpnView.xaml";
                    }
                    break;
                case PageKind.Logger:
                    {
                        uri = StringResources.Get(-2001893114);
                    }
                    break;
                case PageKind.Dashboard:
                    {
                        uri = "/Navigation/DeviceViews/DashboardView.xaml";
                    }
                    break;
                case PageKind.PhmiPage:
                    {
                        uri = "/Navigation/DeviceViews/PhmiPageView.xaml";
                    }
                    break;
                case PageKind.RemoteDisplay:
                    {
                        uri = "/Navigation/DeviceViews/RemoteDisplayView.xaml";
                    }
                    break;
                case PageKind.Menu:
                    {
                        uri = "/Navigation/DeviceViews/DeviceMenuView.xaml";
                    }
                    break;
                case PageKind.Serial:
                    {
                        uri = "/Navigation/DeviceViews/SerialView.xaml";
                    }
                    break;
                case PageKind.Usb:
                    {
                        uri = "/Navigation/DeviceViews/UsbView.xaml";
                    }
                    break;
                case PageKind.Settings:
                    {
                        uri = "/Navigation/DeviceViews/SettingsView.xaml";
                    }
                    break;
                case PageKind.Explorer:
                    {
                        uri = StringResources.Get(-2001893189);
                    }
                    break;
                case PageKind.Files:
                    {
                        uri = "/Navigation/DeviceViews/RemoteFilesView.xaml";
                    }
                    break;
                case PageKind.Chat:
                    {
                        uri = "/Navigation/DeviceViews/ChatView.xaml";
                    }
                    break;
                case PageKind.Processes:
                    {
                        uri = "/Navigation/DeviceViews/ProcessesView.xaml";
                    }
                    break;
                case PageKind.HandshakeView:
                    {
                        uri = "/Navigation/DeviceViews/HandshakeView.xaml";
                    }
                    break;
                case PageKind.WaitForDevice:
                    {
                        uri = "/Navigation/DeviceViews/WaitForDeviceView.xaml";
                    }
                    break;
            }
            ContentSource = new Uri(uri, UriKind.Relative);
            
        }

        /// <summary>
        /// Opens or closes the full-screen remote display window. Opening hides this shell (the
        /// device's DeviceWindow is this shell, set in the Device setter), shows a borderless
        /// maximized window bound to the same device, and mirrors the title, display panel and
        /// selected screen. Closing removes the two event subscriptions, closes the window and
        /// shows the shell again.
        /// </summary>
        public void ToggleRemoteDisplay()
        {
            if (remoteWindow == null)
            {
                _device.DeviceWindow.Hide();
               
                remoteWindow = new RemoteDisplayWindow();

                remoteWindow.DataContext = _device;
                remoteWindow.RemoteDisplayViewer.Device = _device;
                remoteWindow.WindowStyle = WindowStyle.None;
                remoteWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                
                remoteWindow.Show();
                remoteWindow.WindowState = WindowState.Maximized;

                remoteWindow.RemoteDisplayViewer.DisplayView.TitleBox.Text = remoteDisplayPanel.TitleBox.Text;
                if (remoteDisplayPanel.Visibility == Visibility.Visible)
                {
                    remoteWindow.RemoteDisplayViewer.UpdateDisplayPanel();
                }

                // Both handlers are detached with the same delegates in the close branch.
                remoteWindow.RemoteDisplayViewer.DisplayView.DisplayChanged += remoteDisplayPanel.OnDisplayChanged;

                remoteWindow.RemoteDisplayViewer.ConnectionChanged += remoteDesktopView.UpdateDisplayPanel;

                // IgnoreSelectionChange is set only while the shell's selected screen index is
                // copied across, then cleared.
                remoteWindow.RemoteDisplayViewer.ConnectionList.IgnoreSelectionChange = true;
                remoteWindow.RemoteDisplayViewer.ConnectionList.ScreenList.SelectedIndex = connectionList.ScreenList.SelectedIndex;
                remoteWindow.RemoteDisplayViewer.ConnectionList.IgnoreSelectionChange = false;
                // The full-screen window shows the exit button and hides the enter button.
                remoteWindow.RemoteDisplayViewer.ConnectionList.FullScreenExitButton.Visibility = Visibility.Visible;
                remoteWindow.RemoteDisplayViewer.ConnectionList.FullScreenButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                remoteWindow.RemoteDisplayViewer.ConnectionChanged -= remoteDesktopView.UpdateDisplayPanel;
                remoteWindow.RemoteDisplayViewer.DisplayView.DisplayChanged -= remoteDisplayPanel.OnDisplayChanged;

                remoteWindow.Close();
                remoteWindow = null;

                // A new ScreenModeSelector on the shell's ScreenModeHost is assigned to IqsFactory
                // before the shell reappears.
                _device.RemoteDisplay.IqsFactory = new ScreenModeSelector(connectionList.ScreenModeHost);
                _device.DeviceWindow.Show();
            }
        }

        /// <summary>
        /// Builds each page once and binds it to the device; pages that need a view model get one
        /// constructed from the device. Web page and data logger pages exist only for devices with
        /// those capabilities, and InitStationaryDevice relies on that.
        /// </summary>
        void MakeMenu()
        {
            summaryView = new DeviceSummaryView();
            summaryView.DataContext = Device;

            deviceInfoView = new DeviceInfoPage();
            deviceInfoView.DataContext = Device;

            filesView = new FilesPage();
            filesView.DataContext = Device;

            remoteDesktopView = new RemoteDesktopPage();
            remoteDesktopView.DataContext = Device;
            remoteDesktopView.Device = _device;

            // connectionList and remoteDisplayPanel are parts of remoteDesktopView, not separate
            // controls.
            connectionList = remoteDesktopView.ConnectionList;
            remoteDisplayPanel = remoteDesktopView.DisplayView;

            processView = new ProcessPage(Device);

            overviewView = new OverviewPage();
            overviewView.Device = Device;

            statusView = new StatusPage(Device);

            explorerView = new ExplorerPage();
            explorerView.Device = Device;
            explorerView.DataContext = new ExplorerViewModel(Device);

            processListView = new ProcessListPage();
            processListView.DataContext = new ProcessListViewModel(Device);

            settingsView = new SettingsPage();
            settingsView.Device = Device;
            settingsView.DataContext = Device;

            if (_device.DeviceInfo.IsAvailableForWebpages)
            {
                webPagesView = new WebPagesPage();
                webPagesView.DataContext = _device.PhmiPagesViewModel;

                webLinksView = new WebLinksPage();
                webLinksView.DataContext = _device.PhmiPagesViewModel;
            }

            if (_device.DeviceInfo.IsAvailableForDataLogging)
            {
                dataLoggerView = new DataLoggerPage();
                dataLoggerView.DataContext = _device.DataloggerViewModel;
            }

            remoteDisplayView = new RemoteDisplayView(true);
            remoteDisplayView.Device = Device;
            remoteDisplayView.DataContext = Device;

            this.ContentLoader = new ContentLoader(this);
        }

        /// <summary>
        /// Routers get the grouped stationary menu and other devices a list of mostly single-link
        /// groups; either way InitMenuLayout then checks the requested page against the entries
        /// added.
        /// </summary>
        void ResetMenu()
        {
            if (Device.IsRouter)
            {
                InitStationaryDevice();
            }
            else
            {
                InitNetworkDevice();
            }
            InitMenuLayout();
        }

        /// <summary>
        /// Keeps CurrentNavigationPage only if the menu offers it. For example, a router requested
        /// with RemoteDisplay that lacks remote desktop but has web pages falls back to Dashboard,
        /// the first entry added.
        /// </summary>
        void InitMenuLayout()
        {
            if (!HomeMenuEntries.Contains(CurrentNavigationPage))
            {
                if (HomeMenuEntries.Count > 0)
                    CurrentNavigationPage = HomeMenuEntries[0];
                else
                    CurrentNavigationPage = PageKind.Menu;
            }
        }

        /// <summary>
        /// Adds one link group built from the dictionary: each key is a relative URI used as the
        /// link Source, and each value is that link's display name.
        /// </summary>
        void MakeNavigatonPageGroup(string groupname, Dictionary<string,string> uridicts)
        {
            var navigationGroup = new LinkGroup();
            navigationGroup.DisplayName = groupname;
            foreach (var uriName in uridicts.Keys)
            {
                var linkItem = new FirstFloor.ModernUI.Presentation.Link();
                linkItem.DisplayName = uridicts[uriName];
                linkItem.Source = new Uri(uriName, UriKind.Relative);
                navigationGroup.Links.Add(linkItem);
            }
            this.MenuLinkGroups.Add(navigationGroup);
        }

        /// <summary>
        /// Single-link group whose link has an empty display name.
        /// </summary>
        void MakeNavigatonPageGroup(string groupname, string uriName)
        {
            var pageDict = new Dictionary<string, string>();
            pageDict[uriName] = String.Empty;
            MakeNavigatonPageGroup(groupname, pageDict);
        }

        Link GetNavigationLinkFromSource(string uriName)
        {
            return GetNavigationLinkFromSource(new Uri(uriName, UriKind.Relative));
        }

        /// <summary>
        /// Linear search across all groups that returns the first link whose Source equals the URI,
        /// or null if none does; Uri equality compares values, not references.
        /// </summary>
        Link GetNavigationLinkFromSource(Uri uri)
        {
            foreach (var group in this.MenuLinkGroups)
            {
                foreach (var link in group.Links)
                {
                    if (link.Source == uri)
                        return link;
                }
            }
            return null;
        }

        /// <summary>
        /// Router menu: optional groups for web pages, logging with files, VPN, serial and USB,
        /// then a utilities group holding Settings plus processes, file explorer and remote display
        /// when available. HomeMenuEntries receives the kinds in the same order.
        /// </summary>
        void InitStationaryDevice()
        {
            if (_device.DeviceInfo.IsAvailableForWebpages)
            {
                Dictionary<string, string> dict_phmi = new Dictionary<string, string>();
                dict_phmi["/Navigation/DeviceViews/DashboardView.xaml"] = Properties.Resources.DashboardMenuLink;
                dict_phmi["/Navigation/DeviceViews/PhmiPageView.xaml"] = String.Empty;
                // The group must exist before UpdateMenu looks up its two links by Source;
                // webLinksView is non-null here because MakeMenu creates it under the same
                // condition. The PHMI link has an empty display name.
                MakeNavigatonPageGroup(Properties.Resources.PhmiPages, dict_phmi);
                HomeMenuEntries.Add(PageKind.Dashboard);
                HomeMenuEntries.Add(PageKind.PhmiPage);

                ((PageLinksViewModel)webLinksView.DataContext).UpdateMenu(GetNavigationLinkFromSource("/Navigation/DeviceViews/DashboardView.xaml"), GetNavigationLinkFromSource("/Navigation/DeviceViews/PhmiPageView.xaml"));
            }

            if (_device.DeviceInfo.IsAvailableForDataLogging)
            {
                
                Dictionary<string, string> dict_logger = new Dictionary<string, string>();
                // The logger key is the same StringResources lookup that SetContentSource uses for
                // Logger, so the two Sources match.
                dict_logger[StringResources.Get(-2001893114)] = Properties.Resources.LoggerMenuLink;
                dict_logger["/Navigation/DeviceViews/RemoteFilesView.xaml"] = Properties.Resources.FileBrowserMenuLink;
                MakeNavigatonPageGroup(Properties.Resources.MessageSection, dict_logger);
                HomeMenuEntries.Add(PageKind.Logger);
                HomeMenuEntries.Add(PageKind.Files);
            }
            if (_device.DeviceInfo.IsAvailableForVPN)
            {
                MakeNavigatonPageGroup(Properties.Resources.VpnMenuLinkGroup, "/Navigation/DeviceViews/VpnView.xaml");
                HomeMenuEntries.Add(PageKind.Vpn);
            }
            if (_device.DeviceInfo.IsAvailableForRemoteSerial)
            {
                MakeNavigatonPageGroup(Properties.Resources.RemoteSerialMenuLinkGroup, "/Navigation/DeviceViews/SerialView.xaml");
                HomeMenuEntries.Add(PageKind.Serial);
            }
            if (_device.DeviceInfo.IsAvailableForRemoteUSB)
            {
                MakeNavigatonPageGroup(Properties.Resources.RemoteUsbMenuLinkGroup, "/Navigation/DeviceViews/UsbView.xaml");
                HomeMenuEntries.Add(PageKind.Usb);
            }
            // Settings is added unconditionally, so this group and HomeMenuEntries are never empty
            // for routers.
            Dictionary<string, string> dict_utils = new Dictionary<string, string>();
            dict_utils["/Navigation/DeviceViews/SettingsView.xaml"] = Properties.Resources.SettingsMenuLink;
            HomeMenuEntries.Add(PageKind.Settings);
            if (_device.DeviceInfo.IsAvailableForProcesses)
            {
                dict_utils["/Navigation/DeviceViews/ProcessesView.xaml"] = Properties.Resources.ProcessesMenuLink;
                HomeMenuEntries.Add(PageKind.Processes);
            }
            if (_device.DeviceInfo.IsAvailableForFileExplorer)
            {
                dict_utils[StringResources.Get(-2001893189)] = Properties.Resources.FileBrowserMenuLink;
                HomeMenuEntries.Add(PageKind.Explorer);
            }
            if (_device.DeviceInfo.CanRemoteDesktop)
            {
                dict_utils["/Navigation/DeviceViews/RemoteDisplayView.xaml"] = Properties.Resources.RemoteDisplayMenuLink;
                HomeMenuEntries.Add(PageKind.RemoteDisplay);
            }
            MakeNavigatonPageGroup(Properties.Resources.UtilitiesMenuLinkGroup, dict_utils);


        }

        /// <summary>
        /// Non-router menu: each available feature gets its own single-link group in a fixed order,
        /// ending with Settings, which is always added.
        /// </summary>
        void InitNetworkDevice()
        {
            if (_device.DeviceInfo.CanRemoteDesktop)
            {
                MakeNavigatonPageGroup(Properties.Resources.RemoteDisplayMenuLink, "/Navigation/DeviceViews/RemoteDisplayView.xaml");
                HomeMenuEntries.Add(PageKind.RemoteDisplay);
            }
            if (_device.DeviceInfo.IsAvailableForProcesses)
            {
                MakeNavigatonPageGroup(Properties.Resources.ProcessesMenuLink, "/Navigation/DeviceViews/ProcessesView.xaml");
                HomeMenuEntries.Add(PageKind.Processes);
            }
            if (_device.DeviceInfo.IsAvailableForFileExplorer)
            {

                // For these devices the file explorer capability adds the remote files page, not
                // the explorer page used for routers.
                MakeNavigatonPageGroup(Properties.Resources.FilesMenuLink, "/Navigation/DeviceViews/RemoteFilesView.xaml");
                HomeMenuEntries.Add(PageKind.Files);

            }
            if (_device.DeviceInfo.IsAvailableForVPN)
            {

                MakeNavigatonPageGroup(Properties.Resources.VpnMenuLinkGroup, "/Navigation/DeviceViews/VpnView.xaml");
                HomeMenuEntries.Add(PageKind.Vpn);
            }
            if (_device.DeviceInfo.IsAvailableForRemoteSerial)
            {

                MakeNavigatonPageGroup(Properties.Resources.RemoteSerialMenuLinkGroup, "/Navigation/DeviceViews/SerialView.xaml");
                HomeMenuEntries.Add(PageKind.Serial);
            }
            if (_device.DeviceInfo.IsAvailableForRemoteUSB)
            {

                MakeNavigatonPageGroup(Properties.Resources.RemoteUsbMenuLinkGroup, "/Navigation/DeviceViews/UsbView.xaml");
                HomeMenuEntries.Add(PageKind.Usb);
            }
            if (_device.DeviceInfo.IsAvailableForChat)
            {

                MakeNavigatonPageGroup(Properties.Resources.ChatMenuLink, "/Navigation/DeviceViews/ChatView.xaml");
                HomeMenuEntries.Add(PageKind.Chat);
            }

            MakeNavigatonPageGroup(Properties.Resources.SettingsMenuLink, "/Navigation/DeviceViews/SettingsView.xaml");
            HomeMenuEntries.Add(PageKind.Settings);
        }

        /// <summary>
        /// Clears the content frame's back history after a connection-driven page change; if the
        /// template has no ModernFrame named ContentFrame, nothing happens.
        /// </summary>
        void ResetCurrentNavigationPage()
        {
            ModernFrame frame = this.Template.FindName("ContentFrame", this) as ModernFrame;
            if (frame != null)
            {
                frame.ClearHistory();
            }
        }

        /// <summary>
        /// Peer-to-peer link lost while the device link is up: back to the handshake page with
        /// history cleared.
        /// </summary>
        void HandleP2PDisconnected()
        {
            SetContentSource(PageKind.HandshakeView);
            ResetCurrentNavigationPage();
        }

        /// <summary>
        /// Device gone: shows the menu and, if the full-screen window is open, switches its
        /// connection list from the connected panel to the disconnected panel.
        /// </summary>
        void HandleDeviceDisconnected()
        {
            SetContentSource(PageKind.Menu);
            ResetCurrentNavigationPage();
            if (remoteWindow != null)
            {
                remoteWindow.RemoteDisplayViewer.ConnectionList.ConnectedPanel.Visibility = Visibility.Collapsed;
                remoteWindow.RemoteDisplayViewer.ConnectionList.DisconnectedPanel.Visibility = Visibility.Visible;
            }
        }
    }
}
