/*
 * Holds sign-in state, user identity, proxy settings and the server URL for binding, and manages
 * the JWT session lifetime. Most setters write through to SettingsStore and raise PropertyChanged,
 * and the proxy setters also copy each value into ProxyConfig. The constructor loads server, user
 * and proxy settings through those same setters, so loading writes the values back to the store.
 * SignIn starts the session and arms a timer for the token's expiry, and the check is redone on
 * the UI thread. Changing the server URL signs out, and GetApiClient lazily creates the client
 * that also serves as the session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Timers;
using System.Windows;
using LegacyRouterConfigurator.Login;
using Microsoft.Win32;
using Timer = System.Timers.Timer;

namespace ConnectionSettings
{
  /// <summary>
  /// A class that stores the logged in User's credentials as well as
  /// configuration of the application that are dependent on the User being logged
  /// in.
  /// </summary>
  internal sealed class SettingsViewModel : INotifyPropertyChanged
  {
    private string email;
    private string userName;
    private string domain;
    private string userPassword;
    private bool signedIn;
    private ObservableCollection<DirectoryItem> directoryItems;
    public bool IsSuspended = false;
    /// <summary>
    /// Serves both as the public server address and as the fallback when no URL is stored;
    /// comparing against it decides which server option is selected.
    /// </summary>
    private static readonly string DefaultWebApiUrl = LocalizationResources.AppResources.WebApiURL;
    private ProxyKind proxyType = ProxyKind.None;
    private List<ProxyTypeEntry> proxyTypeList;
    private string proxyUserName;
    private string proxyPassword;
    private string proxyAddress;
    private int proxyPort;
    /// <summary>
    /// Display text for each server option, exposed through ServerOptions.
    /// </summary>
    private Dictionary<ServerOptionKind, string> serverOptions = new Dictionary<ServerOptionKind, string>
    {
      { ServerOptionKind.PublicServerOptionType, "Public" },
      { ServerOptionKind.PrivateServerOptionType, "Private" }
    };
    private ServerOptionKind selectedServerOption;
    private string webApiUrl;
    private RelayCommand importCaCommand;
    /// <summary>
    /// Told about sign-in and sign-out; when it is null, those notifications are skipped.
    /// </summary>
    public SessionListener Listener;
    /// <summary>
    /// Assigned only in GetApiClient, which stores the ApiClient it creates here and hands the same
    /// object out as IApiClient.
    /// </summary>
    private SessionManager session;

    /// <summary>
    /// Server settings load first; when a URL is stored, assigning WebApiUrl runs ChangeServerUrl,
    /// which signs out and logs before any session exists.
    /// </summary>
    public SettingsViewModel()
    {
      LoadServerSettings();
      LoadUserSettings();
      LoadProxySettings();
    }

    public string EMail
    {
      get => email;
      set
      {
        if (email == value)
          return;
        email = value;
        SettingsStore.GetInstance().SetValue(nameof (EMail), value);
        OnPropertyChanged(nameof (EMail));
      }
    }

    public string UserName
    {
      get => userName;
      set
      {
        if (userName == value)
          return;
        userName = value;
        SettingsStore.GetInstance().SetValue(nameof (UserName), value);
        OnPropertyChanged(nameof (UserName));
      }
    }

    /// <summary>
    /// Unlike EMail and UserName there is no equality check, so every assignment writes to the
    /// store and notifies.
    /// </summary>
    public string Domain
    {
      get => domain;
      set
      {
        domain = value;
        SettingsStore.GetInstance().SetValue(nameof (Domain), value);
        OnPropertyChanged(nameof (Domain));
      }
    }

    /// <summary>
    /// Kept in memory only and never written to SettingsStore; SignOut blanks it.
    /// </summary>
    public string UserPassword
    {
      get => userPassword;
      set
      {
        userPassword = value;
        OnPropertyChanged("UserPassword");
      }
    }

    public bool SignedIn
    {
      get => signedIn;
      set
      {
        if (signedIn == value)
          return;
        signedIn = value;
        OnPropertyChanged(nameof (SignedIn));
      }
    }

    public ObservableCollection<DirectoryItem> DirectoryViewModel
    {
      get => directoryItems;
      set
      {
        directoryItems = value;
        OnPropertyChanged(nameof (DirectoryViewModel));
      }
    }

    public bool IsUIEnabled => true;

    /// <summary>
    /// Plain accessor over the backing list that ProxyTypes fills on first use.
    /// </summary>
    public List<ProxyTypeEntry> proxyTypes
    {
      get => proxyTypeList;
      set => proxyTypeList = value;
    }

    /// <summary>
    /// Builds the three choices (none, HTTP, SOCKS5) once and returns the same list afterwards.
    /// </summary>
    public List<ProxyTypeEntry> ProxyTypes
    {
      get
      {
        if (proxyTypes == null)
        {
          proxyTypes = new List<ProxyTypeEntry>();
          proxyTypes.Add(new ProxyTypeEntry()
          {
            Kind = ProxyKind.None,
            DisplayName =
              LocalizationResources.AppResources.No
          });
          proxyTypes.Add(new ProxyTypeEntry()
          {
            Kind = ProxyKind.HTTP,
            DisplayName = "HTTP"
          });
          proxyTypes.Add(new ProxyTypeEntry()
          {
            Kind = ProxyKind.SOCKS5,
            DisplayName = "SOCKS5"
          });
        }
        return proxyTypes;
      }
    }

    /// <summary>
    /// Also notifies the two flags derived from the proxy kind so that bound controls re-evaluate
    /// them; the store keeps the enum as its integer text.
    /// </summary>
    public ProxyKind ProxyType
    {
      get => proxyType;
      set
      {
        proxyType = value;
        SettingsStore.GetInstance().SetValue("ProxyType",
          ((int)value).ToString());
        ProxyConfig.Type = value;
        OnPropertyChanged("ProxyType");
        OnPropertyChanged("IsManualProxy");
        OnPropertyChanged("IsProxyAuthenticationSupported");
      }
    }

    /// <summary>
    /// True for HTTP and SOCKS5, false for None or any other value.
    /// </summary>
    public bool IsManualProxy
    {
      get
      {
        if (ProxyType != ProxyKind.HTTP)
          return ProxyType == ProxyKind.SOCKS5;
        return true;
      }
    }

    public bool IsProxyAuthenticationSupported
    {
      // Only HTTP offers user name and password fields.
      get => ProxyType == ProxyKind.HTTP;
    }

    public string ProxyUserName
    {
      get => proxyUserName;
      set
      {
        proxyUserName = value;
        ProxyConfig.UserName = value;
        SettingsStore.GetInstance().SetValue("ProxyUserName", value);
        OnPropertyChanged("ProxyUserName");
      }
    }

    public string ProxyPassword
    {
      get => proxyPassword;
      set
      {
        proxyPassword = value;
        ProxyConfig.Password = value;
        SettingsStore.GetInstance().SetValue("ProxyPassword", value);
        OnPropertyChanged("ProxyPassword");
      }
    }

    public string ProxyAddress
    {
      get => proxyAddress;
      set
      {
        proxyAddress = value;
        ProxyConfig.Address = value;
        SettingsStore.GetInstance().SetValue("ProxyAddress", value);
        OnPropertyChanged("ProxyAddress");
      }
    }

    public int ProxyPort
    {
      get => proxyPort;
      set
      {
        proxyPort = value;
        ProxyConfig.Port = value;
        SettingsStore.GetInstance().SetValue("ProxyPort", value.ToString());
        OnPropertyChanged("ProxyPort");
      }
    }

    public Dictionary<ServerOptionKind, string> ServerOptions
    {
      get => serverOptions;
    }

    /// <summary>
    /// Changing the option also notifies IsServerPrivate and then rewrites WebApiUrl.
    /// </summary>
    public ServerOptionKind SelectedServerOption
    {
      get => selectedServerOption;
      set
      {
        if (selectedServerOption == value)
          return;
        selectedServerOption = value;
        OnPropertyChanged("SelectedServerOption");
        OnPropertyChanged("IsServerPrivate");
        // Public always forces the default URL. Private clears the URL while it is still the
        // default, so switching from public leaves it empty until the user types an address.
        // ChangeServerUrl ignores the empty value, so nothing is stored or signed out until then.
        // A custom URL already in place is kept.
        WebApiUrl = selectedServerOption == ServerOptionKind.PublicServerOptionType
          ? DefaultWebApiUrl
          : (WebApiUrl == DefaultWebApiUrl
            ? string.Empty
            : WebApiUrl);
      }
    }

    public string WebApiUrl
    {
      get => webApiUrl;
      set
      {
        // The equality check stops a repeated assignment of the same text from signing the user
        // out again.
        if (webApiUrl == value)
          return;
        webApiUrl = value;
        OnPropertyChanged("WebApiUrl");
        ChangeServerUrl(value);
      }
    }

    public bool IsServerPrivate
    {
      get => SelectedServerOption == ServerOptionKind.PrivateServerOptionType;
    }

    public string CertificateDir
    {
      get => Path.Combine(AppPaths.GetDataDirectory(), "crt");
    }

    public RelayCommand ImportCACommand
    {
      // Created on first access and always executable.
      get => importCaCommand ??
        (importCaCommand =
          new RelayCommand(new Action<object>(OnImportCA),
            parameter => true));
    }

    /// <summary>
    /// Lets the user pick one .crt file and imports it as ca.crt in CertificateDir, reporting the
    /// outcome with a log entry and a message box; cancelling the dialog does nothing.
    /// </summary>
    private void ImportCertificate()
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.DefaultExt = ".crt";
      openFileDialog.Filter = "Crt Files(*.crt)|*.crt";
      openFileDialog.Multiselect = false;
      openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
      if (openFileDialog.ShowDialog().GetValueOrDefault())
      {
        try
        {
          // The extension is checked again, ignoring case, independently of the dialog filter.
          if (!string.Equals(Path.GetExtension(openFileDialog.FileName), ".crt", StringComparison.OrdinalIgnoreCase))
          {
            DialogService.Current.ShowMessage("Invalid CRT file.",
              MessageBoxImage.Hand);
          }
          else
          {
            string destFileName = Path.Combine(CertificateDir, "ca.crt");
            if (CertificateImporter.GetInstance().Import(openFileDialog.FileName, destFileName))
            {
              Logger.Info("CRT file imported.");
              DialogService.Current.ShowMessage("CRT file imported successfully.",
                MessageBoxImage.Asterisk);
            }
            else
            {
              Logger.Error("Import of CRT File failed!");
              DialogService.Current.ShowMessage("Import of CRT file failed.",
                MessageBoxImage.Hand);
            }
          }
        }
        catch (FileNotFoundException ex1)
        {
          // A missing file shows the exception's own message; any other exception is reported as
          // bad file content.
          Logger.Error("Import of CRT File failed! Reason : " + ex1.Message);
          DialogService.Current.ShowMessage(ex1.Message, MessageBoxImage.Hand);
        }
        catch (Exception ex2)
        {
          Logger.Error("Import of CRT File failed! Reason : " + ex2.Message);
          DialogService.Current.ShowMessage("Invalid CRT file content.",
            MessageBoxImage.Hand);
        }
      }
    }

    private JwtToken CurrentToken { get; set; }

    private Timer ExpiryTimer { get; set; }

    private void StartSession(JwtToken jwtToken)
    {
      CurrentToken = jwtToken;
      ScheduleExpiryCheck(jwtToken);
      // ScheduleExpiryCheck signs out synchronously when the token has already expired, which
      // clears CurrentToken; this identity check then skips starting the session with that token.
      if (CurrentToken != jwtToken)
        return;
      session.Start(jwtToken);
    }

    /// <summary>
    /// Works with no timer and no session, so signing out before any sign-in only clears state.
    /// </summary>
    private void EndSession()
    {
      CurrentToken = null;
      ExpiryTimer?.Dispose();
      ExpiryTimer = null;
      session?.Stop();
    }

    private void ScheduleExpiryCheck(JwtToken jwtToken)
    {
      var tokenExpiry = TokenExpiry.GetExpiry(jwtToken);
      // A token without an expiry gets no timer and is never timed out here.
      if (tokenExpiry == null)
        return;
      if (tokenExpiry.Value < DateTime.Now)
      {
        OnTokenExpired();
        return;
      }
      var timeSpan = tokenExpiry.Value - DateTime.Now;
      // System.Timers.Timer rejects intervals above int.MaxValue milliseconds, so long lifetimes
      // are split. A token expiring in 30 days first waits 2147483647 ms (about 24.86 days), then
      // the elapsed handler reschedules for the remaining 5.14 days or so.
      var tokenExpiryInterval = Math.Min(int.MaxValue, timeSpan.TotalMilliseconds);
      ExpiryTimer = new Timer(tokenExpiryInterval);
      ExpiryTimer.Elapsed += OnExpiryTimerElapsed;
      ExpiryTimer.Start();
    }

    /// <summary>
    /// Runs on a thread-pool thread. It hands the re-check of the current token to the UI thread,
    /// which either signs out or schedules again.
    /// </summary>
    private void OnExpiryTimerElapsed(object sender, ElapsedEventArgs e)
    {
      var timer = (Timer)sender;
      // Stopping at once keeps AutoReset from firing again while the UI-thread work is pending.
      timer.Stop();
      Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
      {
        // A timer that was disposed or replaced, by EndSession or by a newer schedule, no longer
        // matches ExpiryTimer, so its queued callback is dropped.
        if (ExpiryTimer != timer)
          return;
        ExpiryTimer.Elapsed -= OnExpiryTimerElapsed;
        ExpiryTimer.Dispose();
        ExpiryTimer = null;
        ScheduleExpiryCheck(CurrentToken);
      }));
    }

    private void OnTokenExpired()
    {
      // Signs out before asking, so the session is gone whatever the answer; only a positive
      // answer opens the sign-in dialog.
      SignOut();
      Logger.Info("JWT token has expired. Please login after sometime");
      if (!DialogService.Current.AskQuestion("JWT token has expired. Please login after sometime", "Session Expiry",
        MessageBoxImage.Exclamation))
        return;
      DialogService.SignInDialog.Open(null);
    }

    public void SignIn(JwtToken jwtToken)
    {
      StartSession(jwtToken);
      // A token found already expired leaves CurrentToken cleared, so SignedIn stays unset and the
      // listener is not told.
      if (CurrentToken != jwtToken)
        return;
      SignedIn = true;
      Listener?.OnSignedIn();
    }

    public void SignOut()
    {
      // Unlike Suspend, this also blanks the in-memory password and notifies the listener.
      EndSession();
      SignedIn = false;
      UserPassword = string.Empty;
      Listener?.OnSignedOut();
    }

    public void Suspend()
    {
      // Stops the session and timer but leaves SignedIn and the password unchanged and tells no
      // listener.
      EndSession();
      IsSuspended = true;
    }

    public IApiClient GetApiClient()
    {
      // The client is built once with the URL current at that moment; later URL changes reach it
      // through SetServerUrl in ChangeServerUrl.
      if (session != null)
        return (IApiClient)session;
      session = new ApiClient(CertificateDir, WebApiUrl, new RequestPolicy());
      return (IApiClient)session;
    }

    public void ChangeServerUrl(string url)
    {
      // An empty or whitespace URL is ignored entirely: nothing is stored and no sign-out happens.
      if (string.IsNullOrWhiteSpace(url))
        return;
      SettingsStore.GetInstance().SetValue("WebApiUrl", url);
      session?.SetServerUrl(url);
      SignOut();
      Logger.Info("Server updated. Logged out!");
    }

    private void LoadUserSettings()
    {
      Domain = SettingsStore.GetInstance()
        .GetString(nameof (Domain), string.Empty);
      UserName = SettingsStore.GetInstance()
        .GetString(nameof (UserName),
          string.Empty);
      EMail = SettingsStore.GetInstance()
        .GetString(nameof (EMail),
          string.Empty);
    }

    private void LoadProxySettings()
    {
      // The stored integer is cast straight to ProxyKind; 1 is used when none is stored.
      ProxyType =
        (ProxyKind)SettingsStore.GetInstance().GetInt(nameof (ProxyType), 1);
      ProxyAddress = SettingsStore.GetInstance()
        .GetString(nameof (ProxyAddress),
          string.Empty);
      ProxyPort = SettingsStore.GetInstance().GetInt(nameof (ProxyPort), 80);
      ProxyUserName = SettingsStore.GetInstance()
        .GetString(nameof (ProxyUserName),
          string.Empty);
      ProxyPassword = SettingsStore.GetInstance()
        .GetString(nameof (ProxyPassword),
          string.Empty);
      // A stored port of 0 is replaced with 80, which writes the setting a second time.
      if (ProxyPort != 0)
        return;
      ProxyPort = 80;
    }

    private void LoadServerSettings()
    {
      WebApiUrl = SettingsStore.GetInstance()
        .GetString(nameof (WebApiUrl),
          DefaultWebApiUrl);
      // Runs after WebApiUrl is loaded. The default URL maps to Public, which equals the field's
      // initial value, so the setter returns early. Any other URL maps to Private, whose setter
      // keeps that URL because it differs from the default.
      SelectedServerOption =
        WebApiUrl == DefaultWebApiUrl
          ? ServerOptionKind.PublicServerOptionType
          : ServerOptionKind.PrivateServerOptionType;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate first means a handler removed on another thread between the check and
      // the call cannot cause a null invocation.
      PropertyChangedEventHandler changedEventHandler = PropertyChanged;
      if (changedEventHandler == null)
        return;
      changedEventHandler(this,
        new PropertyChangedEventArgs(propertyName));
    }

    private void OnImportCA(object parameter)
    {
      ImportCertificate();
    }

    /// <summary>
    /// One entry of the proxy choice list: the kind plus its display text.
    /// </summary>
    internal sealed class ProxyTypeEntry
    {
      private ProxyKind kind;
      private string displayName;

      public ProxyKind Kind
      {
        get => kind;
        set => kind = value;
      }

      public string DisplayName
      {
        get => displayName;
        set => displayName = value;
      }
    }

    public enum ServerOptionKind
    {
      PublicServerOptionType,
      PrivateServerOptionType
    }
  }
}
