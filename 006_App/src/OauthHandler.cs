using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

using App.Network;

using ZENSATIA.Common;

internal sealed class TokenAcquirer
{
  public TokenAcquirer(
    AuthContext routerConnection,
    AuthMode authMode,
    Window window,
    IValueResolver configurableServer,
    ProviderSettings? authInfo = null)
  {
    routerConnection_ = routerConnection;
    authMode_ = authMode;
    window_ = window;
    configurableServer_ = configurableServer;
    authInfo_ = authInfo;

    if (!authInfo_.HasValue)
    {
      routerConnection_.AddExecutingOauthOperation();
    }
    else
    {
      tokenCache_ = new TokenCache(authInfo_.Value.GetAccountId());
    }
  }

  public void AddStatusHandler(EventHandler<RouterEventArgs> handler)
  {
    EventHandler<RouterEventArgs> oldHandler = OauthOperationStartedEventHandler_;
    EventHandler<RouterEventArgs> expectedHandler;

    do
    {
      expectedHandler = oldHandler;
      EventHandler<RouterEventArgs> newHandler = (EventHandler<RouterEventArgs>)Delegate.Combine(expectedHandler, handler);
      oldHandler = System.Threading.Interlocked.CompareExchange(
        ref OauthOperationStartedEventHandler_, newHandler, expectedHandler);
    }
    while (oldHandler != expectedHandler);
  }

  public void RemoveStatusHandler(EventHandler<RouterEventArgs> handler)
  {
    EventHandler<RouterEventArgs> oldHandler = OauthOperationStartedEventHandler_;
    EventHandler<RouterEventArgs> expectedHandler;

    do
    {
      expectedHandler = oldHandler;
      EventHandler<RouterEventArgs> newHandler = (EventHandler<RouterEventArgs>)Delegate.Remove(expectedHandler, handler);
      oldHandler = System.Threading.Interlocked.CompareExchange(
        ref OauthOperationStartedEventHandler_, newHandler, expectedHandler);
    }
    while (oldHandler != expectedHandler);
  }

  public void AddResultHandler(EventHandler<OperationCompletedEventArgs> handler)
  {
    EventHandler<OperationCompletedEventArgs> oldHandler = OauthOperationCompletedEventHandler_;
    EventHandler<OperationCompletedEventArgs> expectedHandler;

    do
    {
      expectedHandler = oldHandler;
      EventHandler<OperationCompletedEventArgs> newHandler = (EventHandler<OperationCompletedEventArgs>)Delegate.Combine(expectedHandler, handler);
      oldHandler = System.Threading.Interlocked.CompareExchange(
        ref OauthOperationCompletedEventHandler_, newHandler, expectedHandler);
    }
    while (oldHandler != expectedHandler);
  }

  public void RemoveResultHandler(EventHandler<OperationCompletedEventArgs> handler)
  {
    EventHandler<OperationCompletedEventArgs> oldHandler = OauthOperationCompletedEventHandler_;
    EventHandler<OperationCompletedEventArgs> expectedHandler;

    do
    {
      expectedHandler = oldHandler;
      EventHandler<OperationCompletedEventArgs> newHandler = (EventHandler<OperationCompletedEventArgs>)Delegate.Remove(expectedHandler, handler);
      oldHandler = System.Threading.Interlocked.CompareExchange(
        ref OauthOperationCompletedEventHandler_, newHandler, expectedHandler);
    }
    while (oldHandler != expectedHandler);
  }

  public Task StartAuthorization()
  {
    return Task.Run(new Func<Task>(FetchTokenAsyncInternal));
  }

  private bool RefreshTokenFetched_(string refreshToken)
  {
    OauthOperationStartedEventHandler_?.Invoke(this, new RouterEventArgs(GrantType.ByRefreshToken));

    try
    {
      TokenPayload payload = new TokenHttpClient(routerConnection_, AppDialogs.Settings.CertificateDir, configurableServer_).RequestTokenByRefresh(refreshToken);

      if (payload == null)
      {
        OauthOperationCompletedEventHandler_?.Invoke(this, new OperationCompletedEventArgs(
          GrantType.ByRefreshToken,
          OperationCompletedEventArgs.OperationResult.Failed,
          StringTable.Get(-74269636),
          null,
          null,
          null));
        return false;
      }

      OauthOperationCompletedEventHandler_?.Invoke(this, new OperationCompletedEventArgs(
        GrantType.ByRefreshToken,
        OperationCompletedEventArgs.OperationResult.Succeeded,
        null,
        payload.GetAccessToken(),
        payload.GetIdToken(),
        routerConnection_.GetDeviceId()));

      if (authInfo_.HasValue && payload.HasRefreshToken())
      {
        tokenCache_.Save(authInfo_.Value.GetCacheKey(), payload.GetRefreshToken());
      }

      return true;
    }
    catch (Exception ex)
    {
      Logger.LogError(StringTable.Get(-74271750) + ex.Message + "." + (ex.InnerException != null ? (" Inner Exception: " + ex.InnerException.Message) : String.Empty));
      OauthOperationCompletedEventHandler_?.Invoke(this, new OperationCompletedEventArgs(
        GrantType.ByRefreshToken,
        OperationCompletedEventArgs.OperationResult.Failed,
        StringTable.Get(-74271860),
        null,
        null,
        null));
      return false;
    }
  }

  private async Task FetchTokenAsyncInternal()
  {
    try
    {
      if (authInfo_.HasValue)
      {
        string refreshToken;

        if (tokenCache_.TryLoad(authInfo_.Value.GetCacheKey(), out refreshToken) && !String.IsNullOrEmpty(refreshToken))
        {
          if (RefreshTokenFetched_(refreshToken))
          {
            return;
          }

          Logger.LogWarning(StringTable.Get(-74269277) + authInfo_.Value.GetCacheKey() + StringTable.Get(-74269334) + authInfo_.Value.GetAccountId() + StringTable.Get(-74274162));
        }
      }

      if (!authInfo_.HasValue || !authInfo_.Value.IsSilentOnly())
      {
        await AuthorizeAsync_();
      }
    }
    catch (Exception ex)
    {
      Logger.LogError("FetchTokenAsyncInternal: Unknown exception: " + ex.Message + "." + (ex.InnerException != null ? (" Inner Exception: " + ex.InnerException.Message) : String.Empty));
    }
  }

  private async Task AuthorizeAsync_()
  {
    OauthOperationStartedEventHandler_?.Invoke(this, new RouterEventArgs(GrantType.ByAuthorizationCode));
    cancellationTokenSource_ = new System.Threading.CancellationTokenSource();

    try
    {
      codeVerifier_ = IdentifierGenerator.NewToken();
      string codeChallenge = IdentifierGenerator.HashIdentifier(codeVerifier_);

      if (!cancellationTokenSource_.IsCancellationRequested)
      {
        IAuthenticator fetcher = CreateAuthorizationHandler_(authMode_);
        TaggedText fetchResult = await fetcher.AuthenticateAsync(
          routerConnection_,
          window_,
          codeChallenge,
          cancellationTokenSource_.Token);

        if (!String.IsNullOrEmpty(fetchResult.GetText()))
        {
          await ParseToken_(fetchResult.GetText());
        }
        else
        {
          getTokenCompletedCallback_(new OperationCompletedEventArgs(
            GrantType.ByAuthorizationCode,
            fetchResult.GetFlag() ? OperationCompletedEventArgs.OperationResult.Cancelled : OperationCompletedEventArgs.OperationResult.Failed,
            fetchResult.GetFlag() ? "You cancelled to authorize the certificate." : "Failed to get authorization code",
            null,
            null,
            null));
        }
      }
      else
      {
        cancellationTokenSource_ = null;
      }
    }
    catch (Exception ex)
    {
      Logger.LogError("ParseToken_: Unknown exception: " + ex.Message + "." + (ex.InnerException != null ? (" Inner Exception: " + ex.InnerException.Message) : String.Empty));
      getTokenCompletedCallback_(new OperationCompletedEventArgs(
        GrantType.ByAuthorizationCode,
        OperationCompletedEventArgs.OperationResult.Failed,
        "Failed to get authorization code",
        null,
        null,
        null));
    }
  }

  private Task ParseToken_(string code)
  {
    return Task.Run(() =>
    {
      if (cancellationTokenSource_?.IsCancellationRequested ?? false)
      {
        cancellationTokenSource_ = null;
        return;
      }

      try
      {
        TokenPayload payload = new TokenHttpClient(routerConnection_, AppDialogs.Settings.CertificateDir, configurableServer_).RequestTokenByCode(code, codeVerifier_);

        if (payload == null)
        {
          getTokenCompletedCallback_(new OperationCompletedEventArgs(
            GrantType.ByAuthorizationCode,
            OperationCompletedEventArgs.OperationResult.Failed,
            StringTable.Get(-74269485),
            null,
            null,
            null));
          return;
        }

        getTokenCompletedCallback_(new OperationCompletedEventArgs(
          GrantType.ByAuthorizationCode,
          OperationCompletedEventArgs.OperationResult.Succeeded,
          null,
          payload.GetAccessToken(),
          payload.GetIdToken(),
          routerConnection_.GetDeviceId()));

        if (authInfo_.HasValue && payload.HasRefreshToken())
        {
          tokenCache_.Save(authInfo_.Value.GetCacheKey(), payload.GetRefreshToken());
        }
      }
      catch (Exception ex)
      {
        Logger.LogError("ParseToken_: Unknown exception: " + ex.Message + "." + (ex.InnerException != null ? (" Inner Exception: " + ex.InnerException.Message) : String.Empty));
        getTokenCompletedCallback_(new OperationCompletedEventArgs(
          GrantType.ByAuthorizationCode,
          OperationCompletedEventArgs.OperationResult.Failed,
          "Failed to get authorization code",
          null,
          null,
          null));
      }
    });
  }

  private void getTokenCompletedCallback_(OperationCompletedEventArgs args)
  {
    cancellationTokenSource_ = null;

    OauthOperationCompletedEventHandler_?.Invoke(this, args);
  }

  private IAuthenticator CreateAuthorizationHandler_(AuthMode authMode)
  {
    switch (authMode)
    {
      case AuthMode.Interactive: return new ConnectOperation(configurableServer_);
      case AuthMode.DeviceCode: return new DeviceCodeAuthStrategy();
      default: throw new ArgumentOutOfRangeException("Unexpected server");
    }
  }

  public void Cancel()
  {
    if (cancellationTokenSource_ == null)
    {
      return;
    }

    cancellationTokenSource_.Cancel();
    getTokenCompletedCallback_(new OperationCompletedEventArgs(GrantType.ByAuthorizationCode, OperationCompletedEventArgs.OperationResult.Cancelled, "You cancelled to authorize the certificate.", null, null, null));
  }

  private EventHandler<RouterEventArgs> OauthOperationStartedEventHandler_;
  private EventHandler<OperationCompletedEventArgs> OauthOperationCompletedEventHandler_;
  private readonly ProviderSettings? authInfo_;
  private readonly AuthContext routerConnection_;
  private readonly AuthMode authMode_;
  private readonly Window window_;
  private readonly IValueResolver configurableServer_;
  private readonly TokenCache tokenCache_;
  private System.Threading.CancellationTokenSource cancellationTokenSource_;
  private string codeVerifier_;

  internal struct ProviderSettings
  {
    public ProviderSettings(string accountId, string cacheKey, bool silentOnly)
    {
      accountId_ = accountId;
      cacheKey_ = cacheKey;
      silentOnly_ = silentOnly;
    }

    public string GetAccountId()
    {
      return accountId_;
    }

    public string GetCacheKey()
    {
      return cacheKey_;
    }

    public bool IsSilentOnly()
    {
      return silentOnly_;
    }

    private readonly string accountId_;
    private readonly string cacheKey_;
    private readonly bool silentOnly_;
  }
}


public sealed class AllTrueVisibilityConverter : IMultiValueConverter
{
  public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    return values.OfType<bool>().All(j => j) ? Visibility.Visible : (parameter != null && (String)parameter == "Hidden" ? Visibility.Hidden : Visibility.Collapsed);
  }
  public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
  {
    throw new NotImplementedException();
  }
}

internal sealed class AppVersion : IEquatable<AppVersion>
{
  public AppVersion(int major, int minor, int build)
  {
    SetMajor(major);
    SetMinor(minor);
    SetBuild(build);
  }

  public AppVersion(int packedVersion)
  {
    SetBuild(packedVersion % 10000);
    SetMajor(packedVersion / 10000 / 100);
    SetMinor(packedVersion / 10000 % 100);
  }

  public AppVersion(ZENSATIAVersion version)
  {
    SetMajor(version.Major);
    SetMinor(version.Minor);
    SetBuild(version.Build);
  }

  public int GetMajor()
  {
    return major_;
  }

  public void SetMajor(int major)
  {
    major_ = major;
  }

  public int GetMinor()
  {
    return minor_;
  }

  public void SetMinor(int minor)
  {
    minor_ = minor;
  }

  public int GetBuild()
  {
    return build_;
  }

  public void SetBuild(int build)
  {
    build_ = build;
  }

  public override string ToString()
  {
    return GetMajor().ToString() + "." + GetMinor().ToString() + "." + GetBuild().ToString();
  }

  public override bool Equals(object obj)
  {
    if (obj == null)
    {
      return false;
    }

    if (GetType() != obj.GetType())
    {
      return false;
    }

    return Equals((AppVersion)obj);
  }

  public override int GetHashCode()
  {
    unchecked
    {
      int hashCode = -876560933;
      hashCode = (hashCode + GetMajor()) * -1521134295;
      hashCode = (hashCode + GetMinor()) * -1521134295;
      return hashCode + GetBuild();
    }
  }

  public bool Equals(AppVersion other)
  {
    return other != null
      && other.GetMajor() == GetMajor()
      && other.GetMinor() == GetMinor()
      && other.GetBuild() == GetBuild();
  }

  private int major_;
  private int minor_;
  private int build_;
}
