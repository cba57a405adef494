using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

internal sealed class TokenHttpClient
{
  [DllImport("Tools0.dll", EntryPoint = "HttpUrlEncodedPost", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
  private static extern bool HttpUrlEncodedPost(
    Int32 _parProto,
    String _parHost,
    Int32 _parPort,
    String _parMethod,
    String _parUrl,
    String _parPayload,
    Int32 _parTimeOut,
    String _parPath,
    String _parFormsToPost,
    String _parSecure2PassCert,
    out Int32 _retStPostResult,
    [MarshalAs(UnmanagedType.BStr)] out String _retStBuffer);

  public TokenHttpClient(AuthContext context, string certificateDir, IValueResolver serverOptionsResolver)
  {
    context_ = context;
    certificateDir_ = certificateDir;
    serverOptionsResolver_ = serverOptionsResolver;
  }

  public TokenPayload RequestTokenByRefresh(string refreshToken)
  {
    string form = StringTable.Get(-74272304) + context_.GetClientId() + StringTable.Get(-74272282) + refreshToken;
    IReadOnlyDictionary<string, string> response = PostForm_(form);

    string accessToken;
    string idToken;

    if (response == null || !response.TryGetValue(StringTable.Get(-74272368), out accessToken) || !response.TryGetValue(StringTable.Get(-74272321), out idToken))
    {
      return null;
    }

    string newRefreshToken;

    if (!response.TryGetValue(StringTable.Get(-74272338), out newRefreshToken))
    {
      return new TokenPayload(accessToken, idToken, null);
    }

    return new TokenPayload(accessToken, idToken, newRefreshToken);
  }

  public TokenPayload RequestTokenByCode(string code, string codeVerifier)
  {
    string form = StringTable.Get(-74272422) + code
                + StringTable.Get(-74272000) + context_.GetClientId()
                + StringTable.Get(-74272434) + codeVerifier
                + StringTable.Get(-74271977) + context_.GetRedirectUri()
                + StringTable.Get(-74272392);
    IReadOnlyDictionary<string, string> response = PostForm_(form);

    string accessToken;
    string idToken;

    if (response == null || !response.TryGetValue(StringTable.Get(-74272368), out accessToken) || !response.TryGetValue(StringTable.Get(-74272321), out idToken))
    {
      return null;
    }

    string refreshToken;

    if (!response.TryGetValue(StringTable.Get(-74272338), out refreshToken))
    {
      return new TokenPayload(accessToken, idToken, null);
    }

    return new TokenPayload(accessToken, idToken, refreshToken);
  }

  /// <summary>
  /// The authorization request of the interactive sign-in (ConnectOperation): the user's credentials and
  /// the code challenge go to the authorization endpoint, whose reply carries the code; null when refused.
  /// </summary>
  public string RequestAuthorizationCode(string codeChallenge)
  {
    string form = "response_type=code&client_id=" + Uri.EscapeDataString(context_.GetClientId())
                + "&redirect_uri=" + Uri.EscapeDataString(context_.GetRedirectUri())
                + "&code_challenge=" + codeChallenge + "&code_challenge_method=S256"
                + "&username=" + Uri.EscapeDataString(context_.UserName ?? String.Empty)
                + "&domain=" + Uri.EscapeDataString(context_.Domain ?? String.Empty)
                + "&password=" + Uri.EscapeDataString(context_.Password ?? String.Empty);
    string code;
    return PostForm_(context_.GetAuthorizeUrl(), form).TryGetValue("code", out code) ? code : null;
  }

  private IReadOnlyDictionary<string, string> PostForm_(string form)
  {
    return PostForm_(context_.GetTokenUrl(), form);
  }

  private IReadOnlyDictionary<string, string> PostForm_(string url, string form)
  {
    Uri tokenUri = new Uri(url);
    string host = tokenUri.Host;
    int port = tokenUri.Port;
    string path = tokenUri.PathAndQuery;
    ServerOptions options = serverOptionsResolver_.Resolve();

    int status;
    string response;

    if (!HttpUrlEncodedPost((int)options.GetProxyType(), options.GetProxyHost(), options.GetProxyPort(), options.GetProxyUser(), options.GetProxyPassword(), host, port, path, form, certificateDir_, out status, out response)
        || !IsSuccessStatus_(status))
    {
      Logger.LogError(StringTable.Get(-74272491) + response);
      return new Dictionary<string, string>();
    }

    return JsonConvert.DeserializeObject<Dictionary<string, string>>(response);
  }

  private bool IsSuccessStatus_(int status)
  {
    if (status < 200)
    {
      return false;
    }

    return status <= 299;
  }

  private readonly AuthContext context_;
  private readonly string certificateDir_;
  private readonly IValueResolver serverOptionsResolver_;
}
