// The records of the cloud sign-in (TokenAcquirer, TokenHttpClient, ConnectOperation).
using System;
using System.Threading;

/// <summary>How TokenAcquirer gets the authorization code: ConnectOperation or DeviceCodeAuthStrategy.</summary>
internal enum AuthMode
{
    Interactive,
    DeviceCode
}

/// <summary>
/// One sign-in at the identity provider: the provider's addresses (below the provider URL of the
/// settings), the client, the user's credentials, the certificate folder and the id of the request.
/// </summary>
internal sealed class AuthContext
{
    // A native client without a redirect page takes the code from the reply itself (RFC 8252 "oob").
    private const string RedirectUri = "urn:ietf:wg:oauth:2.0:oob";
    private readonly string providerUrl;
    private readonly string clientId;
    private readonly Guid requestId = Guid.NewGuid();
    private int executingOperations;

    public AuthContext(string providerUrl, string clientId, string userName, string domain, string password, string certificateDir)
    {
        this.providerUrl = providerUrl.TrimEnd('/') + "/";
        this.clientId = clientId;
        UserName = userName;
        Domain = domain;
        Password = password;
        CertificateDir = certificateDir;
    }

    public string UserName { get; }

    public string Domain { get; }

    public string Password { get; }

    public string CertificateDir { get; }

    /// <summary>The interactive operations started on this sign-in.</summary>
    public int ExecutingOperations => executingOperations;

    public void AddExecutingOauthOperation() => Interlocked.Increment(ref executingOperations);

    public string GetClientId() => clientId;

    public string GetRedirectUri() => RedirectUri;

    public string GetAuthorizeUrl() => providerUrl + "authorize";

    public string GetTokenUrl() => providerUrl + "token";

    public Guid? GetDeviceId() => requestId;
}

/// <summary>The tokens of the token endpoint's reply; the refresh token is optional.</summary>
internal sealed class TokenPayload
{
    private readonly string accessToken;
    private readonly string idToken;
    private readonly string refreshToken;

    public TokenPayload(string accessToken, string idToken, string refreshToken)
    {
        this.accessToken = accessToken;
        this.idToken = idToken;
        this.refreshToken = refreshToken;
    }

    public string GetAccessToken() => accessToken;

    public string GetIdToken() => idToken;

    public bool HasRefreshToken() => !string.IsNullOrEmpty(refreshToken);

    public string GetRefreshToken() => refreshToken;
}

/// <summary>An authenticator's answer: the authorization code, or none, with the flag set when the user cancelled.</summary>
internal struct TaggedText
{
    private readonly string text;
    private readonly bool flag;

    public TaggedText(string text, bool flag)
    {
        this.text = text;
        this.flag = flag;
    }

    public string GetText() => text;

    public bool GetFlag() => flag;
}

/// <summary>The window identity IdentifierGenerator makes: the process, the window handle and a random id.</summary>
internal sealed class StatusRecord
{
    public StatusRecord(int processId, IntPtr windowHandle, string uuid)
    {
        ProcessId = processId;
        WindowHandle = windowHandle;
        Uuid = uuid;
    }

    public int ProcessId { get; }

    public IntPtr WindowHandle { get; }

    public string Uuid { get; }
}

/// <summary>The log texts of 001's RefreshTokenStore (TokenAcquirer's TokenCache).</summary>
internal static class Constants
{
    public const string BadRefreshFile = "Cannot read the refresh token file ";
    public const string RefreshFileNotFound = ": not found.";
    public const string BadRefreshDataReadout = "Cannot read the refresh token: ";
    public const string BadRefreshData = "Cannot save the refresh token: ";
    public const string InnerExceptionBoth = ".";
    public const string InnerExceptionTag = " Inner exception: ";
}
