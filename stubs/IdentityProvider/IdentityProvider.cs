// Stand-in for the identity provider of the router configurator's cloud sign-in (006 ConnectOperation,
// DeviceCodeAuthStrategy and TokenHttpClient), a host outside this project. It serves, at the
// address it is started on (the program's IdentityProviderUrl setting points at it; default
// http://localhost:5089/), the two requests the sign-in sends, with the paths the router configurator names:
// - authorize: a form (POST, or the query of a browser's GET) with client_id, redirect_uri and a PKCE S256
//   code_challenge (and, posted, username and password) answers {"code": ...}. Any user with a password is
//   let in: the stand-in keeps no accounts.
// - token: grant_type=authorization_code (code, client_id, redirect_uri, code_verifier, checked against the
//   code's challenge) or grant_type=refresh_token (refresh_token, client_id) answers access_token (an
//   unsigned JWT with the user and an expiry an hour on), id_token and a new refresh_token.
// Anything else is answered 400 with {"error": ...}.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace IdentityProvider
{
    public sealed class IdentityProviderHost : IDisposable
    {
        private sealed class Grant
        {
            public string ClientId, RedirectUri, Challenge, User;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, Grant> codes = new ConcurrentDictionary<string, Grant>();
        private readonly ConcurrentDictionary<string, Grant> refreshTokens = new ConcurrentDictionary<string, Grant>();

        public IdentityProviderHost(string address)
        {
            listener.Prefixes.Add(address.TrimEnd('/') + "/");
        }

        public static void Main(string[] args)
        {
            using (IdentityProviderHost host = new IdentityProviderHost(args.Length > 0 ? args[0] : "http://localhost:5089/"))
            {
                host.Start();
                Console.WriteLine("Identity provider stand-in: press Enter to stop.");
                Console.ReadLine();
            }
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            Dictionary<string, string> form = ParseForm(context.Request.HttpMethod == "GET" ? context.Request.Url.Query.TrimStart('?') : body);
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            object reply = path.EndsWith("/authorize") ? Authorize(form, context.Request.HttpMethod == "GET")
                : path.EndsWith("/token") ? Token(form) : null;
            context.Response.StatusCode = reply == null || reply is string ? 400 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply == null || reply is string ? new { error = reply ?? "not_found" } : reply));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Authorize(Dictionary<string, string> form, bool fromBrowser)
        {
            if (Value(form, "response_type") != "code" || Value(form, "client_id") == null || Value(form, "redirect_uri") == null
                || Value(form, "code_challenge") == null || Value(form, "code_challenge_method") != "S256")
            {
                return "invalid_request";
            }
            if (!fromBrowser && (Value(form, "username") == null || Value(form, "password") == null))
            {
                return "access_denied";
            }
            string code = RandomText();
            codes[code] = new Grant { ClientId = form["client_id"], RedirectUri = form["redirect_uri"], Challenge = form["code_challenge"], User = Value(form, "username") ?? "user" };
            return new Dictionary<string, string> { { "code", code } };
        }

        private object Token(Dictionary<string, string> form)
        {
            Grant grant;
            switch (Value(form, "grant_type"))
            {
                case "authorization_code":
                    if (Value(form, "code") == null || !codes.TryRemove(form["code"], out grant) || grant.ClientId != Value(form, "client_id")
                        || grant.RedirectUri != Value(form, "redirect_uri") || Value(form, "code_verifier") == null || Challenge(form["code_verifier"]) != grant.Challenge)
                    {
                        return "invalid_grant";
                    }
                    break;
                case "refresh_token":
                    if (Value(form, "refresh_token") == null || !refreshTokens.TryRemove(form["refresh_token"], out grant) || grant.ClientId != Value(form, "client_id"))
                    {
                        return "invalid_grant";
                    }
                    break;
                default:
                    return "unsupported_grant_type";
            }
            string refreshToken = RandomText();
            refreshTokens[refreshToken] = grant;
            return new Dictionary<string, string>
            {
                { "access_token", Jwt(grant, "access") },
                { "id_token", Jwt(grant, "id") },
                { "refresh_token", refreshToken },
                { "token_type", "Bearer" },
                { "expires_in", "3600" }
            };
        }

        private static string Jwt(Grant grant, string use)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"none\",\"typ\":\"JWT\"}"));
            string payload = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { sub = grant.User, aud = grant.ClientId, use, iat = now, exp = now + 3600 })));
            return header + "." + payload + ".";
        }

        private static string Challenge(string verifier)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Base64Url(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier)));
            }
        }

        private static string RandomText()
        {
            byte[] bytes = new byte[32];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return Base64Url(bytes);
        }

        private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static string Value(Dictionary<string, string> form, string name) => form.TryGetValue(name, out string value) && value.Length > 0 ? value : null;

        private static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                form[Uri.UnescapeDataString(name.Replace('+', ' '))] = equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
            }
            return form;
        }
    }
}
