using System;
using System.Windows;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;

/// <summary>
/// The router configurator's main window: what its callers ask of it (message boxes, questions and
/// notifications on the UI thread, and navigation back to the page it started on). Its menu opens the
/// router page (its home page), the Wi-Fi section, the sign-in page, the appearance settings and the log.
/// </summary>
internal sealed class MainWindow : ModernWindow
{
    public const string SignInPage = "/LegacyRouterConfigurator;component/src/Login/SignInPage.xaml";

    public MainWindow()
    {
        Title = LocalizationResources.AppResources.LegacyRouterConfiguratorName;
        LinkGroup router = new LinkGroup { DisplayName = "Router" };
        router.Links.Add(Page("Router", "src/Views/RouterPage.xaml"));
        router.Links.Add(Page("Wi-Fi", "src/App/Network/SettingsWindow.xaml"));
        LinkGroup settings = new LinkGroup { DisplayName = "Settings" };
        settings.Links.Add(Page("Sign in", "src/Login/SignInPage.xaml"));
        settings.Links.Add(Page("Appearance", "src/App/Network/TreeListBoxControl.xaml"));
        settings.Links.Add(Page("Log", "src/ConnectionSettings/LogView.xaml"));
        MenuLinkGroups.Add(router);
        MenuLinkGroups.Add(settings);
        ContentSource = router.Links[0].Source;
        Navigation = new WindowNavigation(this);
        // The router settings hub is what the window's pages bind to.
        DataContext = new RouterSettingsViewModel(Dispatcher);
    }

    private static Link Page(string name, string path)
    {
        return new Link { DisplayName = name, Source = new Uri("/LegacyRouterConfigurator;component/" + path, UriKind.Relative) };
    }

    public WindowNavigation Navigation { get; }

    public void ShowMessage(string text, MessageBoxImage icon)
    {
        Dispatcher.Invoke(new Action(() => MessageBox.Show(this, text, Title, MessageBoxButton.OK, icon)));
    }

    public bool AskQuestion(string text, string caption, MessageBoxImage icon)
    {
        return Dispatcher.Invoke(() => MessageBox.Show(this, text, caption, MessageBoxButton.YesNo, icon)) == MessageBoxResult.Yes;
    }

    public void ShowNotification(string text)
    {
        ShowMessage(text, MessageBoxImage.Asterisk);
    }

    /// <summary>Shows the message later on the UI thread, without waiting for it.</summary>
    public void PostMessage(string text, MessageBoxImage icon)
    {
        Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(this, text, Title, MessageBoxButton.OK, icon)));
    }

    public void ShowError(string text)
    {
        ShowMessage(text, MessageBoxImage.Hand);
    }

    public void PostInfo(string text)
    {
        PostMessage(text, MessageBoxImage.Asterisk);
    }

    // The names App.Network.SettingsViewModel calls ShowMessage and AskQuestion by.
    public void ble(string text, MessageBoxImage icon) => ShowMessage(text, icon);

    public bool blg(string text, string caption, MessageBoxImage icon) => AskQuestion(text, caption, icon);

    /// <summary>The window's page navigation: HomePage is the page shown when the window was made.</summary>
    internal sealed class WindowNavigation
    {
        private readonly ModernWindow window;

        public WindowNavigation(ModernWindow window)
        {
            this.window = window;
            HomePage = window.ContentSource;
        }

        public Uri HomePage { get; }

        public void Navigate(Uri page)
        {
            window.ContentSource = page;
        }
    }
}
