/*
 * Holds what a router HTTP session needs: the router address, a value resolver, a bearer token
 * string and a JwtToken. It declares native GET and POST calls from Tools0.dll, in plain and
 * authenticated forms, each reporting a success flag, an integer through o1 and a BSTR result.
 * CreateResult turns a success flag and HTTP code into a Result<T>, and ValidateTokenHost checks
 * the stored token before an operation. The constructor stores the token through StoreToken, so
 * later calls replace it, while SetJwtToken and Clear manage the JwtToken on its own.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

/// <summary>
/// A client service to send and receive commands to and from a router
/// This implements an http request/response interface
/// </summary>
internal sealed partial class AuthenticatedClient : ITokenStore, IEntityFactory
{
    private readonly string _RouterHttpAddress;
    private readonly IValueResolver _IependentFactory;
    private string _token;
    private JwtToken _jwtToken;

    [DllImport("Tools0.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern bool HttpAuthenticatedPost(Int32 utf8Flag, string url, Int32 timeout,
                                             string userName, string password, string headerName, Int32 headerContent, string headerValue, string contentType,
                                             string content, string authenticationData, out Int32 o1, [MarshalAs(UnmanagedType.BStr)] out string result);
    [DllImport("Tools0.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern bool HttpAuthenticatedGet(Int32 utf8Flag, string url, Int32 timeout,
                                            string userName, string password, string headerName, Int32 headerContent, string headerValue, string contentType,
                                            string authenticationData, out Int32 o1, [MarshalAs(UnmanagedType.BStr)] out string result);
    [DllImport("Tools0.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern bool HttpGet(Int32 utf8Flag, string url, Int32 timeout,
                                            string userName, string password, string headerName, Int32 headerContent, string headerValue, string contentType,
                                            out Int32 o1, [MarshalAs(UnmanagedType.BStr)] out string result);
    [DllImport("Tools0.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern bool HttpPost(Int32 utf8Flag, string url, Int32 timeout,
                                             string userName, string password, string headerName, Int32 headerContent, string headerValue, string contentType,
                                             string content, out Int32 o1, [MarshalAs(UnmanagedType.BStr)] out string result);

    /// <summary>
    /// Initializes a new instance of the AuthenticatedClient class
    /// </summary>
    public AuthenticatedClient(string RouterHttpAddress, string BearerToken, IValueResolver cmdModuleFactory)
    {
        // The address is checked before the factory, so when both are null the exception names the
        // address parameter; BearerToken is not checked and may be stored as null, which
        // ValidateTokenHost later rejects.
        if (RouterHttpAddress == null)
        {
            throw new ArgumentNullException(ApplicationCommands.ROUTER_ADDRESS_PARAM);
        }
        _RouterHttpAddress = RouterHttpAddress;

        if (cmdModuleFactory == null)
        {
            throw new ArgumentNullException(ApplicationCommands.FACTORY_PARAM);
        }
        _IependentFactory = cmdModuleFactory;

        StoreToken(BearerToken);
    }

    public void StoreToken(string authenticationBearerToken)
    {
        _token = authenticationBearerToken;
    }

    public void SetJwtToken(JwtToken token)
    {
        _jwtToken = token;
    }

    /// <summary>
    /// Only the JwtToken is dropped; the string token set by StoreToken stays in place.
    /// </summary>
    public void Clear()
    {
        _jwtToken = null;
    }

    /// <summary>
    /// Success needs both the flag and a 2xx code: true with 404, or false with 200, yields Success
    /// false with the error message and no Data, keeping HttpCode either way.
    /// </summary>
    private Result<T> CreateResult<T>(bool succeeded, int httpCode, string errorMessage, T data)
    {
        if (succeeded && IsSuccessCode(httpCode))
        {
            return new Result<T>()
            {
                Success = true,
                Data = data,
                HttpCode = httpCode
            };
        }
        return new Result<T>()
        {
            Success = false,
            ErrorMessage = errorMessage,
            HttpCode = httpCode
        };
    }

    /// <summary>
    /// Accepts 200 through 299 inclusive: 204 passes, 199 and 300 fail.
    /// </summary>
    private bool IsSuccessCode(int httpCode)
    {
        if (httpCode < 200)
            return false;
        return httpCode <= 299;
    }

    /// <summary>
    /// Logs and returns false at the first failed check: blank token, token not starting with the
    /// scheme prefix (compared ignoring case), token not parsing as a Uri, or its host not
    /// resolving; operation only appears in the prefix message.
    /// </summary>
    private bool ValidateTokenHost(string operation)
    {
        if (string.IsNullOrWhiteSpace(_token))
        {
            Logger.Error(ApplicationCommands.TOKEN_MISSING);
            return false;
        }
        if (!_token.StartsWith(ApplicationCommands.TOKEN_SCHEME, StringComparison.InvariantCultureIgnoreCase))
        {
            // Trailing slashes are trimmed from the token only for this message.
            Logger.Error(ApplicationCommands.TOKEN_INVALID_PREFIX + _token.TrimEnd(new char[] { '/' }) + ApplicationCommands.TOKEN_INVALID_MIDDLE + operation + ApplicationCommands.TOKEN_INVALID_SUFFIX);
            return false;
        }
        IPHostEntry host = null;
        Uri uri = null;
        try
        {
            uri = new Uri(_token);
            host = DnsResolver.ResolveHost(uri.Host);
        }
        catch (Exception ex)
        {
            // host is assigned only after ResolveHost returns, so an exception from parsing or
            // resolving arrives here with host null; the message names the parsed host when the
            // Uri was built, else the raw token.
            if (host == null)
                Logger.Error(ApplicationCommands.HOST_NOT_RESOLVED + (uri != null ? uri.Host : _token));
            else
                Logger.Error(ex.Message);
            return false;
        }
        // A resolver call that returns without throwing counts as success, whatever it returned.
        return true;
    }
}
