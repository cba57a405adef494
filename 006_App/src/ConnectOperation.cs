using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;

/// <summary>
/// The interactive sign-in: the user's credentials from the sign-in page go with the code challenge to
/// the identity provider's authorization endpoint, through the proxy of the settings, and its reply
/// carries the authorization code that TokenAcquirer exchanges for the tokens.
/// </summary>
internal sealed partial class ConnectOperation : IAuthenticator
{
    [DllImport("Tools0.dll", EntryPoint = "HttpUrlEncodedPost", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern bool HttpUrlEncodedPost(int proxyType, string proxyHost, int proxyPort, string proxyUser, string proxyPassword,
        string host, int port, string path, string form, string certificates, out int status, [MarshalAs(UnmanagedType.BStr)] out string response);

    private readonly IValueResolver serverOptionsResolver;

    public ConnectOperation(IValueResolver configurableServer)
    {
        serverOptionsResolver = configurableServer;
    }

    public Task<TaggedText> AuthenticateAsync(AuthContext context, Window owner, string scope, CancellationToken cancellationToken)
    {
        return Task.Run(() =>
        {
            string form = "response_type=code&client_id=" + Uri.EscapeDataString(context.GetClientId())
                + "&redirect_uri=" + Uri.EscapeDataString(context.GetRedirectUri())
                + "&code_challenge=" + scope + "&code_challenge_method=S256"
                + "&username=" + Uri.EscapeDataString(context.UserName ?? string.Empty)
                + "&domain=" + Uri.EscapeDataString(context.Domain ?? string.Empty)
                + "&password=" + Uri.EscapeDataString(context.Password ?? string.Empty);
            Uri uri = new Uri(context.GetAuthorizeUrl());
            ServerOptions options = serverOptionsResolver.Resolve();
            bool sent = HttpUrlEncodedPost((int)options.GetProxyType(), options.GetProxyHost(), options.GetProxyPort(), options.GetProxyUser(), options.GetProxyPassword(),
                uri.Host, uri.Port, uri.PathAndQuery, form, context.CertificateDir, out int status, out string response);
            if (cancellationToken.IsCancellationRequested)
            {
                return new TaggedText(null, true);
            }
            string code = null;
            if (sent && status >= 200 && status <= 299)
            {
                JsonConvert.DeserializeObject<Dictionary<string, string>>(response)?.TryGetValue("code", out code);
            }
            else
            {
                Logger.LogError("Sign-in refused (" + status + "): " + response);
            }
            return new TaggedText(code, false);
        });
    }
}
