/*
 * Runs a sign-in against an identity provider on a worker thread and reports progress and the
 * outcome through two events. StartAsync enters EnsureAuthorizedAsync, which first tries a refresh
 * token stored under the context's token key. It falls back to an interactive authorization-code
 * flow, in an embedded window or a browser, only when no context was given or the context's
 * auto-refresh flag is off. A successful login raises finished and, when a context exists and the
 * server result asks for it, saves the new refresh token. The cancellation field is shared by
 * AuthorizeAsync, ExchangeCodeAsync, Complete and Cancel, and null there means no interactive
 * attempt is pending.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

/// <summary>
/// このアプリケーション専用のOAuth認証処理
/// </summary>
internal sealed class AuthFlow
{
    /// <summary>
    /// Immutable triple: the account whose token store is opened, the key the refresh token is kept
    /// under, and whether the interactive fallback is skipped.
    /// </summary>
    internal struct AuthContext
    {
        private readonly string accountKey;
        private readonly string tokenKey;
        private readonly bool autoRefresh;

        public AuthContext(string accountKey, string tokenKey, bool autoRefresh)
        {
            this.accountKey = accountKey;
            this.tokenKey = tokenKey;
            this.autoRefresh = autoRefresh;
        }

        public string GetAccountKey()
        {
            return this.accountKey;
        }

        public string GetTokenKey()
        {
            return this.tokenKey;
        }

        public bool GetAutoRefresh()
        {
            return this.autoRefresh;
        }
    }

    /// <summary>
    /// Backing delegates for the two events; they are raised through ?.Invoke, so having no
    /// subscriber is not an error.
    /// </summary>
    private EventHandler<LoginEventArgs> statusChanged;
    private EventHandler<LoginResultEventArgs> finished;

    /// <summary>
    /// Null means no saved-token handling: no store is created, and tokens are neither loaded nor
    /// saved.
    /// </summary>
    private readonly AuthContext? context;
    private readonly IdentityProviderSettings settings;
    private readonly AuthenticatorKind authenticatorKind;
    private readonly Window owner;
    private readonly DeviceInfoSource deviceInfo;
    private readonly RefreshTokenStore tokenStore;

    /// <summary>
    /// Created for each interactive attempt and cleared by Complete; a null value tells pending
    /// steps that the attempt has already ended.
    /// </summary>
    private CancellationTokenSource cancellation;
    /// <summary>
    /// The raw random state is kept for the code exchange, while only its hash goes to the
    /// authenticator.
    /// </summary>
    private string state;

    public AuthFlow(IdentityProviderSettings settings, AuthenticatorKind authenticatorKind, Window owner, DeviceInfoSource deviceInfo, AuthContext? context = null)
    {
        this.settings = settings;
        this.authenticatorKind = authenticatorKind;
        this.owner = owner;
        this.deviceInfo = deviceInfo;

        this.context = context;
        AuthContext? nullable = this.context;
        if (!nullable.HasValue)
        {
            // Without a context, the settings are adjusted through RemoveRequiredScope and the
            // method returns early, so tokenStore stays null; every later use of it is guarded by
            // context.HasValue.
            this.settings.RemoveRequiredScope();
            return;
        }
        this.tokenStore = new RefreshTokenStore(this.context.Value.GetAccountKey());
    }

    /// <summary>
    /// Lock-free add: the handler is combined into the current list and published with
    /// CompareExchange. If another thread swapped the field in the meantime, the loop retries with
    /// the value it saw, so no concurrent subscription is lost.
    /// </summary>
    public void AddStatusChanged(EventHandler<LoginEventArgs> handler)
    {
        EventHandler<LoginEventArgs> previous = this.statusChanged;
        for (; ; )
        {
            EventHandler<LoginEventArgs> comparand = previous;
            EventHandler<LoginEventArgs> value = (EventHandler<LoginEventArgs>)Delegate.Combine(comparand, handler);
            previous = Interlocked.CompareExchange<EventHandler<LoginEventArgs>>(ref this.statusChanged, value, comparand);
            if ((object)previous == (object)comparand)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same retry loop as AddStatusChanged, but Delegate.Remove takes the handler out; removing a
    /// handler that is absent leaves the list unchanged.
    /// </summary>
    public void RemoveStatusChanged(EventHandler<LoginEventArgs> handler)
    {
        EventHandler<LoginEventArgs> previous = this.statusChanged;
        for (; ; )
        {
            EventHandler<LoginEventArgs> comparand = previous;
            EventHandler<LoginEventArgs> value = (EventHandler<LoginEventArgs>)Delegate.Remove(comparand, handler);
            previous = Interlocked.CompareExchange<EventHandler<LoginEventArgs>>(ref this.statusChanged, value, comparand);
            if ((object)previous == (object)comparand)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same compare-and-swap pattern, for the finished event.
    /// </summary>
    public void AddFinished(EventHandler<LoginResultEventArgs> handler)
    {
        EventHandler<LoginResultEventArgs> previous = this.finished;
        for (; ; )
        {
            EventHandler<LoginResultEventArgs> comparand = previous;
            EventHandler<LoginResultEventArgs> value = (EventHandler<LoginResultEventArgs>)Delegate.Combine(comparand, handler);
            previous = Interlocked.CompareExchange<EventHandler<LoginResultEventArgs>>(ref this.finished, value, comparand);
            if ((object)previous == (object)comparand)
            {
                break;
            }
        }
    }

    public void RemoveFinished(EventHandler<LoginResultEventArgs> handler)
    {
        EventHandler<LoginResultEventArgs> previous = this.finished;
        for (; ; )
        {
            EventHandler<LoginResultEventArgs> comparand = previous;
            EventHandler<LoginResultEventArgs> value = (EventHandler<LoginResultEventArgs>)Delegate.Remove(comparand, handler);
            previous = Interlocked.CompareExchange<EventHandler<LoginResultEventArgs>>(ref this.finished, value, comparand);
            if ((object)previous == (object)comparand)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Runs the whole flow on the thread pool; exceptions are logged inside EnsureAuthorizedAsync
    /// rather than faulting the returned task.
    /// </summary>
    public Task StartAsync()
    {
        return Task.Run(new Func<Task>(this.EnsureAuthorizedAsync));
    }

    /// <summary>
    /// Returns true only when the server accepted the token. Every path raises finished once, with
    /// Failed on a null result or an exception.
    /// </summary>
    private bool TryLoginWithRefreshToken(string refreshToken)
    {
        this.statusChanged?.Invoke(this, new LoginEventArgs(LoginMethod.ByRefreshToken));
        try
        {
            ServerClient client = new ServerClient(this.settings, LocalStore.GetInstance().GetFolderPath(), this.deviceInfo);
            AuthResult2 result = client.QueryByToken(refreshToken);
            if (result == null)
            {
                this.finished?.Invoke(this, new LoginResultEventArgs(LoginMethod.ByRefreshToken, LoginResultEventArgs.ResultCode.Failed, ResourceStrings.Get(739794023), null, null, null, true));
                return false;
            }
            LoginResultEventArgs args = new LoginResultEventArgs(LoginMethod.ByRefreshToken, LoginResultEventArgs.ResultCode.Succeeded, null, result.GetUserName(), result.GetEmail(), this.settings.DomainId(), true);
            this.finished?.Invoke(this, args);
            // The rotated refresh token is saved only after listeners have been told of success;
            // tokenStore is non-null here because context has a value.
            if (this.context.HasValue && result.ShouldSave() && args.IsSucceeded())
            {
                this.tokenStore.Save(this.context.Value.GetTokenKey(), result.GetRefreshToken());
            }
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ResourceStrings.Get(739793957) + ex.Message + ResourceStrings.Get(739807519) + ((ex.InnerException != null) ? (ResourceStrings.Get(739794197) + ex.InnerException.Message) : string.Empty));
            this.finished?.Invoke(this, new LoginResultEventArgs(LoginMethod.ByRefreshToken, LoginResultEventArgs.ResultCode.Failed, ResourceStrings.Get(739794935), null, null, null, true));
            return false;
        }
    }

    /// <summary>
    /// Interactive path: a fresh cancellation source marks the attempt as pending, the
    /// authenticator receives a hash of a random state, and a returned code is passed on to
    /// ExchangeCodeAsync.
    /// </summary>
    private async Task AuthorizeAsync()
    {
        this.statusChanged?.Invoke(this, new LoginEventArgs(LoginMethod.ByAuthorizationCode));
        this.cancellation = new CancellationTokenSource();
        try
        {
            this.state = InstanceIdentity.NewRandomToken();
            string hashedState = InstanceIdentity.HashToToken(this.state);
            if (this.cancellation.IsCancellationRequested)
            {
                this.cancellation = null;
                return;
            }
            AuthorizationResponse response = await this.CreateAuthenticator(this.authenticatorKind).RequestTokenAsync(this.settings, this.owner, hashedState, this.cancellation.Token);
            // An empty code means the user cancelled or the provider failed; the response's cancel
            // flag picks Cancelled or Failed.
            if (string.IsNullOrEmpty(response.GetCode()))
            {
                // If Cancel already ran, it cleared the source and raised Cancelled itself, so
                // returning here keeps finished from firing a second time.
                if (this.cancellation == null || this.cancellation.IsCancellationRequested)
                {
                    return;
                }
                this.Complete(new LoginResultEventArgs(
                    LoginMethod.ByAuthorizationCode,
                    response.IsCancelled() ? LoginResultEventArgs.ResultCode.Cancelled : LoginResultEventArgs.ResultCode.Failed,
                    response.IsCancelled() ? ResourceStrings.Get(739794002) : ResourceStrings.Get(739794077),
                    null, null, null, true));
                return;
            }
            // The exchange runs on another pool thread, and errors from its server call are caught
            // there rather than by the catch below.
            await this.ExchangeCodeAsync(response.GetCode());
        }
        catch (Exception ex)
        {
            Logger.Error(string.Concat(ResourceStrings.Get(739794126), ex.Message, ResourceStrings.Get(739807519), (ex.InnerException != null) ? string.Concat(ResourceStrings.Get(739794197), ex.InnerException.Message) : string.Empty));
            this.Complete(new LoginResultEventArgs(LoginMethod.ByAuthorizationCode, LoginResultEventArgs.ResultCode.Failed, ResourceStrings.Get(739794077), null, null, null, true));
        }
    }

    /// <summary>
    /// Exchanges the code, together with the raw state, for user details. A source found null or
    /// cancelled means Cancel or Complete already ended the attempt, so the exchange stops without
    /// raising anything.
    /// </summary>
    private Task ExchangeCodeAsync(string code)
    {
        return Task.Run(() =>
        {
            CancellationTokenSource source = this.cancellation;
            if (source == null || source.IsCancellationRequested)
            {
                this.cancellation = null;
                return;
            }
            try
            {
                AuthResult2 result = new ServerClient(this.settings, LocalStore.GetInstance().GetFolderPath(), this.deviceInfo).QueryByKey(code, this.state);
                if (result == null)
                {
                    this.Complete(new LoginResultEventArgs(LoginMethod.ByAuthorizationCode, LoginResultEventArgs.ResultCode.Failed, ResourceStrings.Get(739794226), null, null, null, true));
                    return;
                }
                LoginResultEventArgs args = new LoginResultEventArgs(LoginMethod.ByAuthorizationCode, LoginResultEventArgs.ResultCode.Succeeded, null, result.GetUserName(), result.GetEmail(), this.settings.DomainId(), true);
                // Complete clears the cancellation source before raising finished, so a Cancel
                // that arrives during the handlers does nothing.
                this.Complete(args);
                if (this.context.HasValue && result.ShouldSave() && args.IsSucceeded())
                {
                    this.tokenStore.Save(this.context.Value.GetTokenKey(), result.GetRefreshToken());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Concat(ResourceStrings.Get(739794126), ex.Message, ResourceStrings.Get(739807519), (ex.InnerException != null) ? string.Concat(ResourceStrings.Get(739794197), ex.InnerException.Message) : string.Empty));
                this.Complete(new LoginResultEventArgs(LoginMethod.ByAuthorizationCode, LoginResultEventArgs.ResultCode.Failed, ResourceStrings.Get(739794077), null, null, null, true));
            }
        });
    }

    /// <summary>
    /// Clearing the source first marks the attempt as done for Cancel and for the checks in
    /// AuthorizeAsync and ExchangeCodeAsync.
    /// </summary>
    private void Complete(LoginResultEventArgs args)
    {
        this.cancellation = null;
        this.finished?.Invoke(this, args);
    }

    /// <summary>
    /// Maps the configured kind to an authenticator. Any other enum value throws, and the catch in
    /// AuthorizeAsync turns that into a Failed result.
    /// </summary>
    private ITokenAuthenticator CreateAuthenticator(AuthenticatorKind kind)
    {
        if (kind == AuthenticatorKind.EmbeddedWindow)
        {
            return new WindowAuthenticator(this.deviceInfo);
        }
        if (kind == AuthenticatorKind.Browser)
        {
            return new BrowserAuthenticator();
        }
        throw new ArgumentOutOfRangeException(ResourceStrings.Get(739794819));
    }

    /// <summary>
    /// Does nothing unless an interactive attempt is pending; otherwise it signals the token to the
    /// authenticator and reports Cancelled itself.
    /// </summary>
    public void Cancel()
    {
        if (this.cancellation == null)
        {
            return;
        }
        this.cancellation.Cancel();
        this.Complete(new LoginResultEventArgs(LoginMethod.ByAuthorizationCode, LoginResultEventArgs.ResultCode.Cancelled, ResourceStrings.Get(739794830), null, null, null, true));
    }

    /// <summary>
    /// Example: with a context whose autoRefresh is true and no stored token, no event is raised at
    /// all; with autoRefresh false, the interactive flow follows a missing or failed refresh token.
    /// </summary>
    private async Task EnsureAuthorizedAsync()
    {
        try
        {
            if (this.context.HasValue)
            {
                AuthContext authContext = this.context.Value;
                string refreshToken;
                // An empty stored token counts as none, so no refresh request is made.
                if (this.tokenStore.TryLoad(authContext.GetTokenKey(), out refreshToken) && !string.IsNullOrEmpty(refreshToken))
                {
                    if (this.TryLoginWithRefreshToken(refreshToken))
                    {
                        return;
                    }
                    // A failed refresh has already raised a Failed finished event, so when the
                    // interactive fallback then runs, listeners see a second result.
                    Logger.Warning(string.Concat(
                        ResourceStrings.Get(739794306),
                        this.context.Value.GetTokenKey(),
                        ResourceStrings.Get(739794261),
                        this.context.Value.GetAccountKey(),
                        ResourceStrings.Get(739807458)));
                }
            }
            if (!this.context.HasValue || !this.context.Value.GetAutoRefresh())
            {
                await this.AuthorizeAsync();
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ResourceStrings.Get(739794248) + ex.Message + ResourceStrings.Get(739807519) + ((ex.InnerException != null) ? (ResourceStrings.Get(739794197) + ex.InnerException.Message) : string.Empty));
        }
    }
}
