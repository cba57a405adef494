namespace App.Views {
    using FirstFloor.ModernUI.Presentation;
    using FirstFloor.ModernUI.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    internal sealed partial class MainWindow : ModernWindow {
        private DeviceManager manager;
        public HomePage homePage;
        public StartPage sidebarPanel;
        public MainView toolbarPanel;
        public DomainPage contentListView;
        public OptionsPage detailPanel;
        public LogPanel statusBar;
        public ConnectionLogPage headerPanel;
        public FooterPanel footerPanel;
        public ModernTabPage contentHost;
        public ContentPanelControl menuPanel;
        public CommandPanel settingsPanel;
        public CompanyBannerControl aboutPanel;
        public BlankView progressPanel;
        public StatePanel statePanel;
        public SearchPage servicePanel;
        public SplashControl helpPanel;
        public DiagnosticLogViewerView filterPanel;
        public DeviceDetailsPage recordPanel;
        public ViewModelPage reportPanel;
        public DeviceOverviewPage exportPanel;
        private MessageHandler messageHandler;
        public Link LoginLink;
        public Link LogoutLink;
        public Link ShowDetailsLink;
        public Link ShowOverviewLink;
        public Link ShowHistoryLink;
        public Link ShowLogLink;
        public Link AboutLink;
        public LinkGroup MainMenuGroup;
        public Link HomeLink;
        public Link ProjectsLink;
        public Link ReportsLink;
        public Link HelpLink;
        public Link ContactLink;
        /// <summary>
        /// Logo file path, fixed once per process. RefreshLogo falls back to a null logo when no
        /// file is at this path.
        /// </summary>
        private static readonly string LogoPath = Path.Combine(AppDispatcher.bnm(), ResourceStrings.blv(739808350), ResourceStrings.blv(739808332), ResourceStrings.blv(739789557));
        private Link defaultTitleLink;
        private System.Timers.Timer logoTimer;
        private bool logoToggle;
        private bool activatedOnce;
        private ModernFrame contentFrame;
        private bool forceClose;
        /// <summary>
        /// Sets the shared manager and shell window before InitializeComponent, so anything built
        /// during initialisation can reach them. The dispatcher is passed to AppDispatcher before
        /// the menus and pages are built.
        /// </summary>
        public MainWindow() {
            ShellApplication.Manager = new DeviceManager();
            // The web API client asks the hub for its address; the hub's product update check runs through it.
            ShellApplication.SetConfiguration(new HttpApiClient(ShellApplication.Manager, ShellApplication.AppTitle));
            ShellApplication.Manager.VersionController = new UpdateChecker(ShellApplication.GetConfiguration());
            ShellApplication.shellWindow = this;
            AppDispatcher.bnl(Dispatcher);

            this.manager = ShellApplication.Manager;

            // Hook up the data context by hand
            this.DataContext = this.manager;
            InitializeComponent();
            FindDefaultTitleLink();
            RefreshLogo();

            // Blinks the logo every 500 ms while enabled. It runs on a thread-pool timer, so each
            // tick must marshal back to the UI dispatcher.
            logoTimer = new System.Timers.Timer(500);
            logoTimer.AutoReset = true;
            logoTimer.Elapsed += OnLogoTimerElapsed;

            // Make sure that dates are displayed consistently regardless of what region we're running in
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            CreateLinks();
            CreatePages();
            // The login page (HomePage) opens first.
            NavigateTo(PageTarget.ManageAccount);

            // Messages raised while IsSendingMessagesBeforeLogin is set are dropped. No menu or
            // logo changes happen until that flag clears.
            ShellApplication.Manager.StatusEvents += (kind, data) => {
                if (ShellApplication.Manager.IsSendingMessagesBeforeLogin) {
                    return;
                }
                switch (kind) {
                    case NotificationKind.SessionReset:
                        OnPolicyChanged();
                        break;
                    case NotificationKind.ConnectionLost:
                        OnPolicyDetached();
                        break;
                    case NotificationKind.PolicyStateChanged:
                        // The payload for PolicyStateChanged must be a boxed bool, or this
                        // unboxing cast throws inside the handler.
                        bool result = (bool)data;
                        SetLogoAnimation(result);
                        break;
                    case NotificationKind.DomainInfoUpdated:
                        OnUbiquityStateChanged();
                        break;
                }
            };

            // Added after CreateLinks and CreatePages, so the manager's load handler sees the
            // finished menus and pages.
            this.Loaded += manager.StartUpdateCheck;
        }

        /// <summary>
        /// Reloads the logo from disk, or clears it when the file is gone. This is also the way the
        /// logo returns to rest after blinking stops.
        /// </summary>
        private void RefreshLogo() {
            if (File.Exists(LogoPath)) {
                LoadLogoFromFile();
            } else {
                LogoData = null;
            }
        }

        /// <summary>
        /// Keeps the first title link whose source matches the same string NavigateTo uses for
        /// MyCloud. It stays null when none matches.
        /// </summary>
        private void FindDefaultTitleLink() {
            foreach (Link link in this.TitleLinks) {
                if (link.Source != null) {
                    if (link.Source.ToString() == ResourceStrings.blv(739789550)) {
                        this.defaultTitleLink = link;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Shared view models give paired pages one state object. The two domain pages share one
        /// view model, and the three account pages share another.
        /// </summary>
        private void CreatePages() {
            this.ContentLoader = new ContentLoader(this);

            this.homePage = new HomePage();
            this.sidebarPanel = new StartPage();
            this.sidebarPanel.DataContext = this.manager;

            MapViewModel eventManager = new MapViewModel(manager);

            this.toolbarPanel = new MainView(manager,eventManager);
            this.toolbarPanel.DataContext = this.manager;

            DomainSettingsViewModel certProvider = new DomainSettingsViewModel(manager); 
            this.contentListView = new DomainPage(certProvider);
            this.detailPanel = new OptionsPage(certProvider);

            this.statusBar = new LogPanel();
            this.statusBar.DataContext = this.manager;

            this.headerPanel = new ConnectionLogPage();
            this.headerPanel.DataContext = this.manager;

            this.footerPanel = new FooterPanel();

            this.menuPanel = new ContentPanelControl();

            this.settingsPanel = new CommandPanel(manager);
            this.aboutPanel = new CompanyBannerControl();
            this.settingsPanel.DataContext = this.manager;
            
            this.progressPanel = new BlankView();
            this.progressPanel.DataContext = this.manager;

            this.contentHost = new ModernTabPage();
            // The tab host loads content through the window's own loader, so tabbed pages resolve
            // the same way as pages in the main frame.
            this.contentHost.MainTab.ContentLoader = ContentLoader;

            this.statePanel = new StatePanel();
            this.statePanel.DataContext = this.manager;

            this.servicePanel = new SearchPage(new DomainOperationLogViewModel());
            this.filterPanel = new DiagnosticLogViewerView(new ConnectionLogViewModel());
            this.helpPanel = new SplashControl();

            AccountViewModel dataManager = new AccountViewModel(manager);
            this.recordPanel = new DeviceDetailsPage(dataManager);
            this.reportPanel = new ViewModelPage(dataManager);
            this.exportPanel = new DeviceOverviewPage(dataManager);
        }

        /// <summary>
        /// The links are created here, but only the ones added at the end appear at start-up.
        /// Login, Logout and ShowDetails stay off the menus until their Set*Visible methods add
        /// them.
        /// </summary>
        private void CreateLinks() {
            this.LoginLink = new Link {
                DisplayName = ResourceStrings.blv(739789447),
                Source = new Uri(ResourceStrings.blv(739789489), UriKind.Relative)
            };
            this.LogoutLink = new Link {
                DisplayName = ResourceStrings.blv(739789482),
                Source = new Uri(ResourceStrings.blv(739789396), UriKind.Relative)
            };
            this.HomeLink = new Link {
                DisplayName = ResourceStrings.blv(739789424),
                Source = new Uri(ResourceStrings.blv(739789417), UriKind.Relative)
            };
            this.ProjectsLink = new Link {
                DisplayName = ResourceStrings.blv(739789314),
                Source = new Uri(ResourceStrings.blv(739789325), UriKind.Relative)
            };
            this.ReportsLink = new Link {
                DisplayName = ResourceStrings.blv(739789359),
                Source = new Uri(ResourceStrings.blv(739790299), UriKind.Relative)
            };
            this.HelpLink = new Link {
                DisplayName = ResourceStrings.blv(739790323),
                Source = new Uri(ResourceStrings.blv(739790309), UriKind.Relative)
            };
            this.ContactLink = new Link {
                DisplayName = ResourceStrings.blv(739790208),
                Source = new Uri(ResourceStrings.blv(739790220), UriKind.Relative)
            };
            this.MainMenuGroup = new LinkGroup {
                DisplayName = ResourceStrings.blv(739790244),
            };
            this.ShowDetailsLink = new Link {
                DisplayName = ResourceStrings.blv(739790161),
                Source = new Uri(ResourceStrings.blv(739790145), UriKind.Relative)
            };
            this.ShowOverviewLink = new Link {
                DisplayName = ResourceStrings.blv(739790178),
                Source = new Uri(ResourceStrings.blv(739790099), UriKind.Relative)
            };
            this.ShowHistoryLink = new Link {
                DisplayName = ResourceStrings.blv(739790129),
                Source = new Uri(ResourceStrings.blv(739790119), UriKind.Relative)
            };
            // Shown without a caption; only its source is set.
            this.ShowLogLink = new Link {
                DisplayName = string.Empty,
                Source = new Uri(ResourceStrings.blv(739790043), UriKind.Relative)
            };
            // OptionsLink comes from XAML, so only its caption is set here and it keeps its
            // declared group.
            OptionsLink.DisplayName = ResourceStrings.blv(739790073);
            AboutLink = new Link {
                DisplayName = string.Empty,
                Source = new Uri(ResourceStrings.blv(739789970), UriKind.Relative)
            };

            // Start-up order of DetailsGroup is Overview, History, Log. The Insert indexes in the
            // Set*LinkVisible methods assume this order.
            this.MainMenuGroup.Links.Add(HomeLink);
            this.MainMenuGroup.Links.Add(ProjectsLink);
            this.MainMenuGroup.Links.Add(ReportsLink);
            this.MainMenuGroup.Links.Add(HelpLink);
            this.MainMenuGroup.Links.Add(ContactLink);
            this.DetailsGroup.Links.Add(ShowOverviewLink);
            this.DetailsGroup.Links.Add(ShowHistoryLink);
            this.DetailsGroup.Links.Add(ShowLogLink);
            this.AboutGroup.Links.Add(AboutLink);
        }

        /// <summary>
        /// A bad image file is only logged. LogoData keeps whatever it held before.
        /// </summary>
        private void LoadLogoFromFile() {
            try {
                LogoData = new BitmapImage(new Uri(LogoPath));
            } catch (Exception ex) {
                Logger.fif(ResourceStrings.blv(739789985) + ex.Message);
            }
        }

        public void SetMainMenuVisible(bool show) {
            SetLinkGroupVisible(this.MainMenuGroup, show);
        }

        /// <summary>
        /// Inserts at index 1, after Overview. If Overview is hidden and the group has fewer than
        /// one entry, Insert throws.
        /// </summary>
        public void SetDetailsLinkVisible(bool setVisibility) {
            if (setVisibility) {
                if (!this.DetailsGroup.Links.Contains(this.ShowDetailsLink)) {
                    this.DetailsGroup.Links.Insert(1, ShowDetailsLink);
                }
            } else {
                if (this.DetailsGroup.Links.Contains(ShowDetailsLink)) {
                    this.DetailsGroup.Links.Remove(ShowDetailsLink);
                }
            }
        }

        /// <summary>
        /// Always goes first so Overview leads the group whenever it is shown.
        /// </summary>
        public void SetOverviewLinkVisible(bool setVisibility) {
            if (setVisibility) {
                if (!this.DetailsGroup.Links.Contains(this.ShowOverviewLink)) {
                    this.DetailsGroup.Links.Insert(0, ShowOverviewLink);
                }
            } else {
                if (this.DetailsGroup.Links.Contains(ShowOverviewLink)) {
                    this.DetailsGroup.Links.Remove(ShowOverviewLink);
                }
            }
        }

        /// <summary>
        /// Also inserts at index 1. When ShowDetails is present, History and ShowDetails swap
        /// places according to which was added last.
        /// </summary>
        public void SetHistoryLinkVisible(bool setVisibility) {
            if (setVisibility) {
                if (!this.DetailsGroup.Links.Contains(this.ShowHistoryLink)) {
                    this.DetailsGroup.Links.Insert(1, ShowHistoryLink);
                }
            } else {
                if (this.DetailsGroup.Links.Contains(ShowHistoryLink)) {
                    this.DetailsGroup.Links.Remove(ShowHistoryLink);
                }
            }
        }

        /// <summary>
        /// Appended, so Log is always last when it is added after the others.
        /// </summary>
        public void SetLogLinkVisible(bool setVisibility) {
            if (setVisibility) {
                if (!this.DetailsGroup.Links.Contains(this.ShowLogLink)) {
                    this.DetailsGroup.Links.Add(ShowLogLink);
                }
            } else {
                if (this.DetailsGroup.Links.Contains(ShowLogLink)) {
                    this.DetailsGroup.Links.Remove(ShowLogLink);
                }
            }
        }

        /// <summary>
        /// Login and Logout are always shown or hidden together. The Contains checks make repeated
        /// calls harmless.
        /// </summary>
        public void SetAccountLinksVisible(bool setVisibility) {
            if (setVisibility) {
                if (!this.AccountGroup.Links.Contains(this.LoginLink)) {
                    this.AccountGroup.Links.Add(LoginLink);
                }

                if (!this.AccountGroup.Links.Contains(this.LogoutLink)) {
                    this.AccountGroup.Links.Add(LogoutLink);
                }
            } else {
                if (this.AccountGroup.Links.Contains(LoginLink)) {
                    this.AccountGroup.Links.Remove(LoginLink);
                }

                if (this.AccountGroup.Links.Contains(LogoutLink)) {
                    this.AccountGroup.Links.Remove(LogoutLink);
                }
            }
        }

        /// <summary>
        /// Adding an already present group or removing an absent one is a no-op, so callers may
        /// repeat a call.
        /// </summary>
        private void SetLinkGroupVisible(LinkGroup group, bool show) {
            if (show) {
                if (!this.MenuLinkGroups.Contains(group)) {
                    this.MenuLinkGroups.Add(group);
                }
            } else if (!show && this.MenuLinkGroups.Contains(group)) {
                this.MenuLinkGroups.Remove(group);
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher because the timer and the logo state are shared with
        /// ToggleLogo. When stopping, the toggle is reset so the next blink starts from the same
        /// frame, and the logo returns to the static file.
        /// </summary>
        private void SetLogoAnimation(bool enabled) {
            AppDispatcher.bnk().BeginInvoke(new Action(() => {
                if (enabled) {
                    logoTimer.Enabled = true;
                } else {
                    logoTimer.Enabled = false;
                    this.logoToggle = false;
                    RefreshLogo();
                }
            }));
        }

        private void OnLogoTimerElapsed(object sender, System.Timers.ElapsedEventArgs e) {
            AppDispatcher.bnk().BeginInvoke(new Action(ToggleLogo));
        }

        private void OnPolicyDetached() {
            // Only an interactive last connection moves the user to the Download page and resets
            // the menus. A non-interactive detach leaves the UI alone.
            if (ShellApplication.Manager.ServerProtocol.IsLastConnectionInteractive) {
                NavigateTo(PageTarget.Download);
                // A null group name clears MainMenuGroup's group key, in contrast to
                // OnPolicyApplied, which uses AboutGroup's name.
                ResetMainMenuGroup(null);
                ClearNavigationHistory();
            }
        }

        private void OnPolicyChanged() {
            AppDispatcher.bnk().BeginInvoke(new Action(OnPolicyApplied));
        }

        private void OnUbiquityStateChanged() {
            // update menus
            if (ShellApplication.Manager.CurrentDomainProperties.UbiquityExpired || ShellApplication.Manager.CurrentDomainProperties.UbiquityXLite) {
                ShellApplication.shellWindow.Dispatcher.
                BeginInvoke(new Action(() => {
                    ShellApplication.shellWindow.SetLogLinkVisible(true);
                    ShellApplication.shellWindow.SetOverviewLinkVisible(false);
                    ShellApplication.shellWindow.SetHistoryLinkVisible(false);
                }));
            } else {
                ShellApplication.shellWindow.Dispatcher.
                BeginInvoke(new Action(() => {
                    ShellApplication.shellWindow.SetLogLinkVisible(false);
                    ShellApplication.shellWindow.SetOverviewLinkVisible(true);
                    ShellApplication.shellWindow.SetHistoryLinkVisible(true);
                }));
            }
        }

        /// <summary>
        /// The group is removed before its GroupName changes and then added again, so the menu is
        /// rebuilt with the new name.
        /// </summary>
        private void ResetMainMenuGroup(string groupName) {
            SetMainMenuVisible(false);
            this.MainMenuGroup.GroupName = groupName;
            SetMainMenuVisible(true);
        }

        /// <summary>
        /// Saves the panel state and the window bounds, then ends the process with exit code 1. Any
        /// work that must survive shutdown has to happen before Environment.Exit.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e) {
            this.toolbarPanel.SaveExpanderState();
            this.statePanel.nfg();

            AppSettings st = AppSettings.bts();
            st.bud(ResourceStrings.blv(739789945), this.Top.ToString());
            st.bud(ResourceStrings.blv(739789892), this.Left.ToString());
            st.bud(ResourceStrings.blv(739789828), this.Width.ToString());
            st.bud(ResourceStrings.blv(739789933), this.Height.ToString());

            manager.Shutdown();
            Environment.Exit(1);
        }

        /// <summary>
        /// Bounds count as visible only when one screen's working area holds the whole rectangle.
        /// Otherwise the size is capped to 90% of the primary screen and the window is centred on
        /// it. Example: on a 1920x1080 area, 2000x1200 becomes 1728x972 at (96, 54). Bounds that
        /// fit are returned unchanged.
        /// </summary>
        public static void CenterOnScreen(ref int x, ref int y, ref int w, ref int h) {
            Rectangle defaultBounds = new Rectangle(x, y, w, h);
            if (!System.Windows.Forms.Screen.AllScreens.Any(s => s.WorkingArea.Contains(defaultBounds))) {
                // default bounds must not be visible so move to center of screen
                Rectangle screenSize = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                w = (int)Math.Min(w, screenSize.Width * .9);
                h = (int)Math.Min(h, screenSize.Height * .9);
                var screenCenterX = screenSize.Width / 2.0;
                var screenCenterY = screenSize.Height / 2.0;
                // The centre is computed from the width and height alone, so the result ignores
                // the working area's own X/Y offset.
                x = (int)(screenCenterX - w / 2.0);
                y = (int)(screenCenterY - h / 2.0);
            }
        }

        private void OnWindowActivated(object sender, EventArgs e) {
            // Runs only on the first activation. The adapter start-up happens on the thread pool
            // so it does not block the window. Any failure is logged and reported through the
            // dispatched ShowMessage.
            if (!activatedOnce) {
                activatedOnce = true;
                ThreadPool.QueueUserWorkItem(
                (object state) => {
                    try {
                        AdapterCommandClient.Instance();
                        int result = 0;
                        if (Clock.duk()) {
                            result = AppSettings.bts().bub(ResourceStrings.blv(739789580), 0);
                            AdapterCommandClient.Instance().SetUeaDeviceType(result);
                        }
                    } catch {
                        Logger.fif(ResourceStrings.blv(739789601));
                        ShellApplication.shellWindow.ShowMessage(ResourceStrings.blv(739824408), MessageBoxImage.Hand);
                    }
                });
            }
        }

        public void ShowErrorMessage(string result) {
            AppDispatcher.bnk().BeginInvoke(new Action(() => {
                MainWindow.ShowMessageBox(this, result, MessageBoxImage.Asterisk);
            }));
        }

        public void ShowMessage(string message, MessageBoxImage image = MessageBoxImage.Asterisk) {
            AppDispatcher.bnk().BeginInvoke(new Action(delegate {
                ShowMessageBox(this, message, image);
            }));
        }

        /// <summary>
        /// ShowMessage for the hub: the sign-in check's result, the clipboard's paste error.
        /// </summary>
        public void mue(string message, MessageBoxImage image = MessageBoxImage.Asterisk) {
            ShowMessage(message, image);
        }

        public void muf(string message, MessageBoxImage image) {
            ShowMessage(message, image);
        }

        public void ShowTitledMessage(string title, string message, MessageBoxImage image) {
            AppDispatcher.bnk().BeginInvoke(new Action(delegate {
                ShowMessageBoxWithOwner(title, this, message, image);
            }));
        }

        /// <summary>
        /// Unlike ShowMessage, this does not marshal, so it must be called on the UI thread and it
        /// blocks until the dialog closes.
        /// </summary>
        public void ShowOwnedMessage(string message, MessageBoxImage image) {
            ShowMessageBox(this, message, image);
        }

        public static void ShowMessageBox(Window parentWindow, string message, MessageBoxImage image) {
            ShowMessageBoxWithOwner(ShellApplication.AppTitle, parentWindow, message, image);
        }
        /// <summary>
        /// Failures while showing the dialog are logged with the message text and swallowed.
        /// Callers never see an exception.
        /// </summary>
        public static void ShowMessageBoxWithOwner(string title, Window parentWindow, string message, MessageBoxImage image) {
            try {
                MessageDialog displayDialog = new MessageDialog {
                    Title = title,
                    Message = message
                };
                displayDialog.SetImageKind(image);
                displayDialog.Owner = parentWindow;
                displayDialog.Buttons = new List<Button> { displayDialog.OkButton };

                displayDialog.ShowDialog();
            } catch (Exception ex) {
                Logger.fif(ResourceStrings.blv(739789886) + message + ResourceStrings.blv(739790812) + ex.Message);
            }
        }

        public bool ConfirmYesNo(string title, string message, MessageBoxImage image) {
            // If the dialog is closed without an answer, the null result counts as "no".
            return ShowYesNoDialog(this, title, message, false, image).GetValueOrDefault(false);
        }
        /// <summary>ConfirmYesNo for the directory tree's nodes.</summary>
        public bool mug(string title, string message, MessageBoxImage image) {
            return ConfirmYesNo(title, message, image);
        }

        public bool AskQuestion(string title, string message, MessageBoxImage image) {
            return ConfirmYesNo(title, message, image);
        }

        public bool ShowErrorMessageYesNo(string title, string message, MessageBoxImage image) {
            return ConfirmYesNo(title, message, image);
        }

        public bool? ConfirmYesNoCancel(string title, string message, bool showCancel, MessageBoxImage image) {
            return ShowYesNoDialog(this, title, message, showCancel, image);
        }

        /// <summary>
        /// Returns null when the dialog closes without any button being chosen. With showCancel,
        /// callers must tell null apart from false.
        /// </summary>
        public static bool? ShowYesNoDialog(Window parentWindow, string title, string message, bool showCancel, MessageBoxImage image) {
            MessageDialog displayDialog = new MessageDialog {
                Title = title,
                Message = message
            };
            displayDialog.SetImageKind(image);
            displayDialog.Owner = parentWindow;

            List<Button> buttons = new List<Button> { displayDialog.YesButton, displayDialog.NoButton };
            if (showCancel) {
                buttons.Add(displayDialog.CancelButton);
            }
            displayDialog.Buttons = buttons;
            displayDialog.ShowDialog();

            return displayDialog.FinalResult;
        }

        public bool PromptForInput(string title, string message, ref string resultString) {
            return PromptForInputOwned(title, message, this, ref resultString);
        }

        public static bool PromptForInputOwned(string title, string message, Window owner, ref string resultString) {
            return ShowInputDialog(title, message, owner, ref resultString, FieldMode.PlainText);
        }

        public static bool PromptForPassword(string title, string message, Window owner, ref string resultString) {
            return ShowInputDialog(title, message, owner, ref resultString, FieldMode.Password);
        }

        /// <summary>
        /// resultString is written only when the dialog ends with true. On cancel, the caller's
        /// value is left untouched. Existing non-blank text is preselected so typing replaces it.
        /// </summary>
        private static bool ShowInputDialog(string title, string message, Window owner, ref string resultString, FieldMode searchDialogSimple) {
            SecretInputDialog textBoxDialog = new SecretInputDialog(searchDialogSimple) {
                Title = title
            };
            textBoxDialog.GetPromptLabel().Text = message;
            textBoxDialog.SetEnteredSecret(resultString);
            if (!string.IsNullOrWhiteSpace(resultString)) {
                textBoxDialog.SelectAllText();
            }
            textBoxDialog.Owner = owner;
            textBoxDialog.ShowDialog();

            bool result = textBoxDialog.FinalResult == true;
            if (result) {
                resultString = textBoxDialog.GetEnteredSecret();
            }
            return result;
        }

        /// <summary>
        /// The argument is ignored; this always goes to the ManageAccount page.
        /// </summary>
        public void NavigateToSupport(bool value) {
            NavigateTo(PageTarget.ManageAccount);
        }

        /// <summary>
        /// Sets forceClose so OnWindowClosing skips the confirmation for open device windows.
        /// </summary>
        public void ForceClose() {
            forceClose = true;
            Close();
        }

        /// <summary>
        /// Looked up once in the template and cached. It returns null if the template part is not
        /// found, and callers check for that.
        /// </summary>
        public ModernFrame GetContentFrame() {
            if (null == this.contentFrame) {
                this.contentFrame = this.Template.FindName(ResourceStrings.blv(739773075), this) as ModernFrame;
            }
            return (this.contentFrame);
        }

        public void ClearNavigationHistory() {
            var frame = GetContentFrame();
            if (null != frame) {
                frame.ClearHistory();
            }
        }

        /// <summary>
        /// An enum value not covered here leaves the link empty, so ContentSource becomes an empty
        /// relative URI.
        /// </summary>
        public void NavigateTo(PageTarget page) {
            string link = string.Empty;
            switch (page) {
                case PageTarget.MyCloud:
                    link = ResourceStrings.blv(739789550);
                    break;
                case PageTarget.ManageAccount:
                    link = ResourceStrings.blv(739789489);
                    break;
                case PageTarget.Download:
                    link = ResourceStrings.blv(739790671);
                    break;
                case PageTarget.Status:
                    link = ResourceStrings.blv(739790695);
                    break;
                case PageTarget.Logout:
                    link = ResourceStrings.blv(739790099);
                    break;
                case PageTarget.Exit:
                    link = ResourceStrings.blv(739790145);
                    break;
                case PageTarget.Map:
                    // The directory page with the device map (MainView, toolbarPanel), by the layout name
                    // the window's ContentLoader serves it under.
                    link = nameof(MainView) + ".xaml";
                    break;
            }

            ContentSource = new Uri(link, UriKind.Relative);
        }

        /// <summary>
        /// Opens a page of the main menu (MainMenuGroup): the hub goes Home after creating a domain and to
        /// Reports after asking for a session's records.
        /// </summary>
        public void ShowPanel(PanelKind.DeviceGroup panel) {
            ContentSource = (panel == PanelKind.DeviceGroup.Reports ? ReportsLink : HomeLink).Source;
        }

        public void mup(PanelKind.DeviceGroup panel) {
            ShowPanel(panel);
        }

        /// <summary>
        /// The directory page as the user node brings it up before it selects a node there.
        /// </summary>
        public PageLink Navigation => new PageLink(this, PageTarget.Map);

        /// <summary>
        /// The notices the hub adds for the user (NotificationAdder), kept in a list.
        /// </summary>
        public NotificationPanel NotificationPanel { get; } = new NotificationPanel();

        /// <summary>
        /// After a directory load the hub tells whether the user administers the domain's root folder: the
        /// account links (the account page and sign-out), which ClearViewState hides when a session ends,
        /// are shown to such a user. No other call shows them.
        /// </summary>
        public void UpdateAdministratorState(bool isAdministratorInRootFolder) {
            SetAccountLinksVisible(isAdministratorInRootFolder);
        }

        /// <summary>
        /// Runs a command the hub names. RefreshLicenseAssignedCount (a device's licence was released)
        /// counts the devices again, the licensed ones among them, which the window shows; other commands
        /// do nothing.
        /// </summary>
        public void ExecuteCommand(string command) {
            if (command == "RefreshLicenseAssignedCount") {
                manager.RecalculateDeviceCounts();
            }
        }

        public void RestoreWindow() {
            if (WindowState == WindowState.Minimized || Visibility == Visibility.Hidden) {
                Show();
                WindowState = WindowState.Normal;
            }
            if (!IsActive) {
                Activate();
            }
        }

        /// <summary>
        /// Each tick alternates between two images. The flag flips inside BeginInit/EndInit after
        /// the current frame is chosen.
        /// </summary>
        private void ToggleLogo() {
            BitmapImage logoData = new BitmapImage();
            logoData.BeginInit();
            logoData.UriSource = logoToggle ? new Uri(ResourceStrings.blv(739790574)) : new Uri(ResourceStrings.blv(739790546));
            logoToggle = !logoToggle;
            logoData.EndInit();

            LogoData = logoData;
        }

        private void OnWindowClosing(object sender, CancelEventArgs e) {
            // Only asks when device windows are open. Declining the prompt cancels the close.
            // Confirming it, or a forced close, runs the protocol shutdown call before the window
            // goes.
            if (DeviceWindow.openWindowCount > 0) {
                if (!forceClose && !(this.ConfirmYesNo(ResourceStrings.blv(739790835), ResourceStrings.blv(739790826), MessageBoxImage.Asterisk) == true)) {
                    e.Cancel = true;
                    return;
                }

                ShellApplication.Manager.ServerProtocol.gua();
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher. The menu group takes AboutGroup's name and the back stack is
        /// cleared, so the user cannot navigate back to pages from before the policy.
        /// </summary>
        private void OnPolicyApplied() {
            manager.nqe?.__n5b2698022342846c8b2ff71b();
            ResetMainMenuGroup(AboutGroup.GroupName);
            ClearNavigationHistory();
        }
    }
}
