using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class StringResources
{
    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager(StringDecoder.eai(-1160710924), typeof(StringResources).Assembly);
        }
        return resourceManager;
    }

    internal static System.Globalization.CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(System.Globalization.CultureInfo culture)
    {
        resourceCulture = culture;
    }

    private static ResourceManager resourceManager;

    private static System.Globalization.CultureInfo resourceCulture;
}

namespace App.Network
{
    internal sealed class MessageDialog : Window, IComponentConnector
    {
        internal MessageDialog(string caption, string message, DialogButtons buttons, MessageBoxImage icon, bool showOkButton = false)
        {
            InitializeComponent();
            okButton.Visibility = ((showOkButton) ? Visibility.Visible : Visibility.Hidden);
            messageText.Text = message;
            SetCaption(caption);
            SetButtons(buttons);
            SetIcon(icon);
        }

        internal MessageDialog(string caption, string message, DialogButtons buttons, DialogStyle style, bool showOkButton = false)
        {
            InitializeComponent();
            okButton.Visibility = ((showOkButton) ? Visibility.Visible : Visibility.Hidden);
            messageText.Text = message;
            SetCaption(caption);
            SetButtons(buttons);
            SetIcon(style);
        }

        internal string GetCaption()
        {
            return titleText.Text;
        }

        internal void SetCaption(string caption)
        {
            titleText.Text = caption;
        }

        public MessageBoxResult GetResult()
        {
            return result;
        }

        public void SetResult(MessageBoxResult value)
        {
            result = value;
        }

        public DialogResultCode GetDialogResult()
        {
            return dialogResult;
        }

        public void SetDialogResult(DialogResultCode value)
        {
            dialogResult = value;
        }

        private void SetButtons(DialogButtons buttons)
        {
            switch (buttons)
            {
            case DialogButtons.Ok:
                yesButton.Visibility = Visibility.Visible;
                return;
            case DialogButtons.YesNo:
                yesButton.Visibility = Visibility.Visible;
                noButton.Visibility = Visibility.Visible;
                return;
            case DialogButtons.YesNoCancel:
                yesButton.Visibility = Visibility.Visible;
                noButton.Visibility = Visibility.Visible;
                cancelButton.Visibility = Visibility.Visible;
                return;
            default:
                yesButton.Visibility = Visibility.Collapsed;
                noButton.Visibility = Visibility.Collapsed;
                cancelButton.Visibility = Visibility.Collapsed;
                return;
            }
        }

        private void SetIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
            case MessageBoxImage.Hand:
                handIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed));
                return;
            case MessageBoxImage.Question:
                questionIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (exclamationIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case MessageBoxImage.Exclamation:
                exclamationIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case MessageBoxImage.Asterisk:
                asteriskIcon.Visibility = Visibility.Visible;
                exclamationIcon.Visibility = (handIcon.Visibility = (questionIcon.Visibility = Visibility.Collapsed));
                return;
            default:
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed)));
                return;
            }
        }

        private void SetIcon(DialogStyle style)
        {
            switch (style)
            {
            case DialogStyle.Information:
                asteriskIcon.Visibility = Visibility.Visible;
                exclamationIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.Question:
                questionIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (exclamationIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.Warning:
                exclamationIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.Error:
                handIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.None:
            default:
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed)));
                return;
            }
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult(DialogResultCode.No);
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult(DialogResultCode.Cancel);
            Close();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Application.LoadComponent(this, new Uri(StringDecoder.eai(-1160711846), UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                buttonPanel = (StackPanel)target;
                return;
            case 2:
                okButton = (Button)target;
                okButton.Click += delegate(object sender, RoutedEventArgs e)
                {
                    SetDialogResult(DialogResultCode.Ok);
                    Close();
                };
                return;
            case 3:
                questionIcon = (Control)target;
                return;
            case 4:
                handIcon = (Control)target;
                return;
            case 5:
                asteriskIcon = (Control)target;
                return;
            case 6:
                exclamationIcon = (Control)target;
                return;
            case 7:
                messageText = (TextBlock)target;
                return;
            case 8:
                titleText = (TextBlock)target;
                return;
            case 9:
                yesButton = (Button)target;
                yesButton.Click += delegate(object sender, RoutedEventArgs e)
                {
                    SetDialogResult(DialogResultCode.Yes);
                    Close();
                };
                return;
            case 10:
                noButton = (Button)target;
                noButton.Click += NoButton_Click;
                return;
            case 11:
                cancelButton = (Button)target;
                cancelButton.Click += CancelButton_Click;
                return;
            }
            contentLoaded = true;
        }

        private MessageBoxResult result;

        private DialogResultCode dialogResult;

        internal StackPanel buttonPanel;

        internal Button okButton;

        internal Control questionIcon;

        internal Control handIcon;

        internal Control asteriskIcon;

        internal Control exclamationIcon;

        internal TextBlock messageText;

        internal TextBlock titleText;

        internal Button yesButton;

        internal Button noButton;

        internal Button cancelButton;

        private bool contentLoaded;
    }
}
namespace App.Network
{
    internal sealed class AppStartup : Application, IStartupHook
    {
        public AppStartup()
        {
            InitializeLogging();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string text = string.Format(StringDecoder.eai(-1160711282), version.Major, version.Minor, version.Build);
            Logger.bie(StringDecoder.eai(-1160711268) + text + StringDecoder.eai(-1160711316));
        }

        public void ActivateMainWindow()
        {
            MainWindowInstance.RequestActivate();
        }

        public Window GetMainWindow()
        {
            return MainWindowInstance;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            AppStartup.StartupState state = new AppStartup.StartupState();
            startupGuard = new StartupGuard(this);
            if (!startupGuard.__n60e1c4ab76636a5b55348400(StringDecoder.eai(-1160711297)))
            {
                Shutdown(1);
                return;
            }
            state.mainWindow = new MainWindow();
            base.Dispatcher.BeginInvoke(new Action(state.ShowWindow), new object[0]);
        }

        [HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.bii((Exception)e.ExceptionObject);
        }

        private void InitializeLogging()
        {
            string text = EnvironmentInfo.dqs().drc(StringDecoder.eai(-1160717198), StringDecoder.eai(-1160717243));
            Logger.bia(EnvironmentInfo.dqs().dqy(), StringDecoder.eai(-1160711392), text);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeApp()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            base.Startup += App_Startup;
            Application.LoadComponent(this, new Uri(StringDecoder.eai(-1160711373), UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [STAThread]
        public static void Main()
        {
            AppStartup app = new AppStartup();
            app.InitializeApp();
            app.Run();
        }

        public static MainWindow MainWindowInstance;

        private StartupGuard startupGuard;

        private bool contentLoaded;

        private sealed class StartupState
        {
            internal void ShowWindow()
            {
                mainWindow.Show();
            }

            public MainWindow mainWindow;
        }
    }
}
namespace App.Network
{
    internal static class AppServices
    {
        public static FileService FileService
        {
            get
            {
                return AppServices.fileService;
            }
        }

        public static DialogService GetDialogService()
        {
            return AppServices.dialogService;
        }

        public static NavigationService NavigationService
        {
            get
            {
                return AppServices.navigationService;
            }
        }

        public static LogService LogService
        {
            get
            {
                return AppServices.logService;
            }
        }

        public static ClipboardService GetClipboardService()
        {
            return AppServices.clipboardService;
        }

        public static TimerService GetTimerService()
        {
            return AppServices.timerService;
        }

        public static ThemeService GetThemeService()
        {
            return AppServices.themeService;
        }

        public static ProfileService GetProfileService()
        {
            return AppServices.profileService;
        }

        public static NetworkService GetNetworkService()
        {
            return AppServices.networkService;
        }

        public static CacheService GetCacheService()
        {
            return AppServices.cacheService;
        }

        public static ValidationService GetValidationService()
        {
            return AppServices.validationService;
        }

        public static ConfigService GetConfigService()
        {
            return AppServices.configService;
        }

        private static readonly FileService fileService = new FileService();

        private static readonly DialogService dialogService = new DialogService();

        private static readonly NavigationService navigationService = new NavigationService();

        private static readonly LogService logService = new LogService();

        private static readonly ClipboardService clipboardService = new ClipboardService();

        private static readonly TimerService timerService = new TimerService();

        private static readonly ThemeService themeService = new ThemeService();

        private static readonly ProfileService profileService = new ProfileService();

        private static readonly NetworkService networkService = new NetworkService();

        private static readonly CacheService cacheService = new CacheService();

        private static readonly ValidationService validationService = new ValidationService();

        private static readonly ConfigService configService = new ConfigService();
    }
}
namespace App.Network
{
    internal static class SharedServices
    {
        public static ReportBuilder GetReportBuilder()
        {
            return SharedServices.reportBuilder;
        }

        public static ExportService GetExportService()
        {
            return SharedServices.exportService;
        }

        public static ImportService GetImportService()
        {
            return SharedServices.importService;
        }

        public static SearchService GetSearchService()
        {
            return SharedServices.searchService;
        }

        public static PrintService PrintService
        {
            get
            {
                return SharedServices.printService;
            }
        }

        public static EventBus GetEventBus()
        {
            return SharedServices.eventBus;
        }

        public static ReportService GetReportService()
        {
            return SharedServices.reportService;
        }

        private static readonly ReportBuilder reportBuilder = new ReportBuilder();

        private static readonly ExportService exportService = new ExportService();

        private static readonly ImportService importService = new ImportService();

        private static readonly SearchService searchService = new SearchService();

        private static readonly PrintService printService = new PrintService();

        private static readonly EventBus eventBus = new EventBus();

        private static readonly ReportService reportService = new ReportService();
    }
}
namespace App.Network
{
    internal static class PasswordBoxHelper
    {
        private static void OnBoundPasswordChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox;
            if ((passwordBox = (target as PasswordBox)) != null)
            {
                if (!GetBindPassword(target))
                {
                    return;
                }
                passwordBox.PasswordChanged -= HandlePasswordChanged;
                string newValue = (string)e.NewValue;
                if (!GetUpdatingPassword(passwordBox))
                {
                    passwordBox.Password = newValue;
                }
                passwordBox.PasswordChanged += HandlePasswordChanged;
                return;
            }
        }

        private static void OnBindPasswordChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox;
            if ((passwordBox = (target as PasswordBox)) == null)
            {
                return;
            }
            bool flag = (bool)e.OldValue;
            bool flag2 = (bool)e.NewValue;
            if (flag)
            {
                passwordBox.PasswordChanged -= HandlePasswordChanged;
            }
            if (flag2)
            {
                passwordBox.PasswordChanged += HandlePasswordChanged;
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox;
            if ((passwordBox = (sender as PasswordBox)) == null)
            {
                return;
            }
            SetUpdatingPassword(passwordBox, true);
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }

        public static void SetBindPassword(DependencyObject target, bool value)
        {
            target.SetValue(PasswordBoxHelper.BindPasswordProperty, value);
        }

        public static bool GetBindPassword(DependencyObject target)
        {
            return (bool)target.GetValue(PasswordBoxHelper.BindPasswordProperty);
        }

        public static string GetBoundPassword(DependencyObject target)
        {
            return (string)target.GetValue(PasswordBoxHelper.BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject target, string value)
        {
            target.SetValue(PasswordBoxHelper.BoundPasswordProperty, value);
        }

        private static bool GetUpdatingPassword(DependencyObject target)
        {
            return (bool)target.GetValue(PasswordBoxHelper.UpdatingPasswordProperty);
        }

        private static void SetUpdatingPassword(DependencyObject target, bool value)
        {
            target.SetValue(PasswordBoxHelper.UpdatingPasswordProperty, value);
        }

        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(StringDecoder.eai(-1160710862), typeof(string), typeof(PasswordBoxHelper), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPasswordProperty = DependencyProperty.RegisterAttached(StringDecoder.eai(-1160710898), typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, OnBindPasswordChanged));

        private static readonly DependencyProperty UpdatingPasswordProperty = DependencyProperty.RegisterAttached(StringDecoder.eai(-1160710883), typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false));
    }
}
namespace App.Network
{
    public sealed class MainWindow : Window, IComponentConnector
    {
        public MainWindow()
        {
            InitializeComponent();
            Window.StyleProperty.OverrideMetadata(typeof(Window), new FrameworkPropertyMetadata
            {
                DefaultValue = FindResource(typeof(Window))
            });
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            AppStartup.MainWindowInstance = this;
            DispatcherHelper.bat(base.Dispatcher);
            viewModel = new ProxySettingsViewModel();
            base.DataContext = viewModel;
        }

        public void RequestActivate()
        {
            base.Dispatcher.BeginInvoke(new Action(ActivateWindow), new object[0]);
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            WindowHelper.cts((Window)sender);
        }

        private void dje_zDVEDWAV9UKC7M2AZGXRR5STBMKBQ_ejd(object sender, EventArgs e)
        {
            Close();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Application.LoadComponent(this, new Uri(StringDecoder.eai(-1160711916), UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateHandler(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId != 1)
            {
                contentLoaded = true;
                return;
            }
            ((MainWindow)target).SourceInitialized += MainWindow_SourceInitialized;
        }

        private void ActivateWindow()
        {
            if (base.WindowState == WindowState.Minimized || base.Visibility != Visibility.Visible)
            {
                Show();
                base.WindowState = WindowState.Normal;
            }
            Activate();
            Topmost = true;
            Topmost = false;
            base.Focus();
        }

        private ProxySettingsViewModel viewModel;

        private bool contentLoaded;
    }
}
