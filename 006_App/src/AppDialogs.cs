using System;
using System.Windows;
using App.Network;

/// <summary>
/// The router configurator's application, which its files call AppDialogs: it holds the sign-in
/// session and server settings (one App.Network.SettingsViewModel, read as Session and as Settings),
/// the main window (also the poster of messages) and the navigator that runs an action after sign-in.
/// </summary>
internal sealed class AppDialogs : Application
{
    public static SettingsViewModel Session { get; private set; }

    public static SettingsViewModel Settings => Session;

    public static SettingsViewModel Manager => Session;

    public static new MainWindow MainWindow { get; private set; }

    public static MainWindow Messages => MainWindow;

    public static new AppDialogs Current => (AppDialogs)Application.Current;

    public static SignInNavigator Navigator { get; } = new SignInNavigator();

    // The names App.Network.SettingsViewModel calls the main window and the navigator by.
    public static MainWindow bgh => MainWindow;

    public static SignInNavigator bgj => Navigator;

    public void ShowMessage(string text, MessageBoxImage icon) => MainWindow.ShowMessage(text, icon);

    [STAThread]
    public static void Main()
    {
        AppDialogs app = new AppDialogs();
        Session = new SettingsViewModel();
        MainWindow = new MainWindow();
        // The settings (server, proxy, account, appearance) are kept in memory as they change and
        // written to the settings file when the program ends.
        app.Exit += (sender, e) => AppConfig.Instance.Save();
        app.Run(MainWindow);
    }
}

/// <summary>
/// Runs an action once the session is signed in: at once when it already is, else it opens the sign-in
/// page (LegacyRouterConfigurator.Login.SignInPage) and, when SignedIn next turns true, goes back to the
/// home page and runs the action.
/// </summary>
internal sealed class SignInNavigator
{
    private Action pending;

    public void SignInAndRun(Action then)
    {
        if (AppDialogs.Session.SignedIn)
        {
            then?.Invoke();
            return;
        }
        if (pending == null)
        {
            AppDialogs.Session.PropertyChanged += OnSessionChanged;
        }
        pending = then;
        AppDialogs.MainWindow.Dispatcher.BeginInvoke(new Action(() => AppDialogs.MainWindow.Navigation.Navigate(new Uri(MainWindow.SignInPage, UriKind.Relative))));
    }

    // The name App.Network.SettingsViewModel calls SignInAndRun by.
    public void __n4eca30d5b470a139698aec7f(Action then) => SignInAndRun(then);

    private void OnSessionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (!AppDialogs.Session.SignedIn)
        {
            return;
        }
        AppDialogs.Session.PropertyChanged -= OnSessionChanged;
        Action then = pending;
        pending = null;
        AppDialogs.MainWindow.Navigation.Navigate(AppDialogs.MainWindow.Navigation.HomePage);
        then?.Invoke();
    }
}
