using System;
using System.Net;
using Newtonsoft.Json;

/// <summary>
/// The requests of IEntityFactory, through Tools0's HTTP entry points: the path is taken below the
/// server URL that StoreToken keeps, parameters go as a JSON body, and the reply's JSON is read into T.
/// Each goes through the proxy the resolver names, with the certificate folder (_RouterHttpAddress).
/// Fetch and Lookup carry the signed-in JWT as the bearer token (HttpAuthenticatedPost/Get); Load and
/// Query go without it (HttpPost/Get). Each request first checks the server URL (ValidateTokenHost).
/// </summary>
internal sealed partial class AuthenticatedClient
{
    public void SaveToken(JwtToken token)
    {
        SetJwtToken(token);
    }

    public Result<T> Fetch<T>(string path, object parameters) => Send<T>(path, JsonConvert.SerializeObject(parameters), true);

    public Result<T> Lookup<T>(string path) => Send<T>(path, null, true);

    public Result<T> Load<T>(string path, object parameters) => Send<T>(path, JsonConvert.SerializeObject(parameters), false);

    public Result<T> Query<T>(string path) => Send<T>(path, null, false);

    private Result<T> Send<T>(string path, string content, bool authenticated)
    {
        if (!ValidateTokenHost(path))
        {
            return CreateResult<T>(false, 0, null, default(T));
        }
        if (authenticated && _jwtToken == null)
        {
            return CreateResult<T>(false, (int)HttpStatusCode.Unauthorized, null, default(T));
        }
        // Tools0's entries take their arguments in the order TokenHttpClient passes HttpUrlEncodedPost's:
        // the proxy, the server's host, port and path, the body, the certificate folder, then the token.
        Uri url = new Uri(_token.TrimEnd('/') + "/" + path.TrimStart('/'));
        ServerOptions proxy = _IependentFactory.Resolve();
        int status;
        string reply;
        bool sent;
        if (content == null)
        {
            sent = authenticated
                ? HttpAuthenticatedGet((int)proxy.GetProxyType(), proxy.GetProxyHost(), proxy.GetProxyPort(), proxy.GetProxyUser(), proxy.GetProxyPassword(), url.Host, url.Port, url.PathAndQuery, _RouterHttpAddress, _jwtToken.Token, out status, out reply)
                : HttpGet((int)proxy.GetProxyType(), proxy.GetProxyHost(), proxy.GetProxyPort(), proxy.GetProxyUser(), proxy.GetProxyPassword(), url.Host, url.Port, url.PathAndQuery, _RouterHttpAddress, out status, out reply);
        }
        else
        {
            sent = authenticated
                ? HttpAuthenticatedPost((int)proxy.GetProxyType(), proxy.GetProxyHost(), proxy.GetProxyPort(), proxy.GetProxyUser(), proxy.GetProxyPassword(), url.Host, url.Port, url.PathAndQuery, content, _RouterHttpAddress, _jwtToken.Token, out status, out reply)
                : HttpPost((int)proxy.GetProxyType(), proxy.GetProxyHost(), proxy.GetProxyPort(), proxy.GetProxyUser(), proxy.GetProxyPassword(), url.Host, url.Port, url.PathAndQuery, content, _RouterHttpAddress, out status, out reply);
        }
        if (!sent || !IsSuccessCode(status))
        {
            return CreateResult<T>(false, status, reply, default(T));
        }
        return CreateResult(true, status, null, string.IsNullOrEmpty(reply) ? default(T) : JsonConvert.DeserializeObject<T>(reply));
    }
}

/// <summary>
/// The answer of one web API request: Success with Data, or the HTTP code and the error text.
/// </summary>
public sealed class Result<T>
{
    public bool Success { get; set; }

    public T Data { get; set; }

    public int HttpCode { get; set; }

    public string ErrorMessage { get; set; }
}
