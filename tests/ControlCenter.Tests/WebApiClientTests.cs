using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using ControlCenter.APIClient;
using Newtonsoft.Json.Linq;
using Xunit;
using ZENSATIA.Common;

namespace ControlCenter.Tests
{
    /// <summary>
    /// The web API client (HttpApiClient) against a web API served on this machine, through ControlCenter0's
    /// HttpGet/HttpPost stand-in: its address comes from its CommandHost through the reply (UrlReceiver), as the hub
    /// gives it. The client's users call Get and Post, which first run CheckConnection, whose address check
    /// compares with a hidden string; so the users here are handed the client's request (Send) without it.
    /// </summary>
    public class WebApiClientTests
    {
        private sealed class AccessServer : CommandHost
        {
            public HttpApiClient Client;
            public string Url;
            public int Asked;

            public void RequestWebApiUrl()
            {
                Asked++;
                ThreadPool.QueueUserWorkItem(_ => ((UrlReceiver)Client).OnUrlReceived(Url));
            }
        }

        private sealed class Unchecked : ComponentHost
        {
            public HttpApiClient Client;

            public ValidationResult<T> Get<T>(string path) => Send<T>(path, null);

            public ValidationResult<T> Post<T>(string path, object body) => Send<T>(path, body);

            private ValidationResult<T> Send<T>(string path, object body) =>
                (ValidationResult<T>)typeof(HttpApiClient).GetMethod("Send", BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(typeof(T)).Invoke(Client, new[] { path, body });
        }

        private sealed class Request
        {
            public string Method, Path, ContentType, Body;
        }

        /// <summary>Serves the answers in turn (status, body) below /api/; gives the requests once all are served.</summary>
        private static List<Request> WithWebApi(Action<Unchecked, AccessServer, List<Request>> test, params (int, string)[] answers)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
            listener.Start();
            List<Request> requests = new List<Request>();
            Thread server = new Thread(() =>
            {
                foreach ((int status, string body) in answers)
                {
                    HttpListenerContext context = listener.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    {
                        requests.Add(new Request { Method = context.Request.HttpMethod, Path = context.Request.Url.AbsolutePath, ContentType = context.Request.ContentType, Body = reader.ReadToEnd() });
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            server.IsBackground = true;
            server.Start();
            try
            {
                AccessServer access = new AccessServer { Url = "http://127.0.0.1:" + port + "/api/" };
                access.Client = new HttpApiClient(access, "test");
                test(new Unchecked { Client = access.Client }, access, requests);
                Assert.True(server.Join(10000));
                return requests;
            }
            finally
            {
                listener.Close();
            }
        }

        private static void RunNewsWorker(NewsNotifier notifier, string path)
        {
            Type type = typeof(NewsNotifier).GetNestedType("WorkerState", BindingFlags.NonPublic);
            object state = Activator.CreateInstance(type);
            type.GetField("Owner").SetValue(state, notifier);
            type.GetField("Text").SetValue(state, path);
            type.GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(state, null);
        }

        [Fact]
        public void TheNewsListGoesToTheNewsHandlersAndARefusalsTextToTheMessageHandlers()
        {
            string news = "[{\"ID\":1,\"Title\":\"Old\",\"Date\":\"2020-01-02T00:00:00\",\"LocationURI\":\"http://example.invalid/1\"},"
                + "{\"ID\":2,\"Title\":\"New\",\"Date\":\"2021-03-04T00:00:00\"}]";
            WithWebApi((api, access, requests) =>
            {
                NewsNotifier notifier = new NewsNotifier(api);
                List<ProductNews> received = null;
                List<string> messages = new List<string>();
                notifier.AddNewsHandler(list => received = list);
                notifier.AddMessageHandler(messages.Add);

                RunNewsWorker(notifier, "news");
                Assert.Equal(new[] { "Old", "New" }, received.Select(item => item.Title));
                Assert.Equal(new DateTime(2021, 3, 4), received[1].Date);
                Assert.Equal("http://example.invalid/1", received[0].LocationURI);
                Assert.Empty(messages);

                received = null;
                RunNewsWorker(notifier, "news");
                Assert.Null(received);
                Assert.Equal(new[] { "no news for you" }, messages);

                // The address is asked for once; both requests went below it.
                Assert.Equal(1, access.Asked);
                Assert.All(requests, request => Assert.Equal("GET /api/news", request.Method + " " + request.Path));
            }, (200, news), (403, "no news for you"));
        }

        [Fact]
        public void ARecoveryRequestIsPostedAsJsonWithTheChosenActionAndOnlyItsFields()
        {
            List<Request> requests = WithWebApi((api, access, served) =>
            {
                RecoveryService service = new RecoveryService(api);
                service.SendTwoFactorResetRequest("domain", "user", "secret");
                service.SendRecoverRequest("user@example.com");
            }, (200, "\"mail sent\""), (200, "\"mail sent\""));

            Assert.All(requests, request => Assert.Equal("POST /api/AccountRecovery application/json", request.Method + " " + request.Path + " " + request.ContentType));
            Dictionary<string, JObject> bodies = requests.Select(request => JObject.Parse(request.Body)).ToDictionary(body => (string)body["Action"]);
            Assert.Equal(new[] { "Action", "DomainName", "UserName", "Password" }, bodies["ResetTwoFactor"].Properties().Select(field => field.Name));
            Assert.Equal("secret", (string)bodies["ResetTwoFactor"]["Password"]);
            Assert.Equal("user@example.com", (string)bodies["RecoverDomainUsername"]["EMail"]);
            Assert.Equal(2, bodies["RecoverDomainUsername"].Count);
        }

        [Fact]
        public void TheChannelsUpdateIsReadWithItsFourNumberVersionAndFoundNewerOrNot()
        {
            Version version = typeof(UpdateChecker).Assembly.GetName().Version;
            ZENSATIAVersion running = new ZENSATIAVersion(version.Major, version.Minor, version.Build, version.Revision);
            WithWebApi((api, access, requests) =>
            {
                ComponentUpdate newer = api.Get<ComponentUpdate>("ComponentUpdate/" + App.Views.ReleaseChannel.Beta).GetValue();
                Assert.Equal("http://example.invalid/setup.exe", newer.URL);
                Assert.Equal(3, newer.Version.Revision);
                Assert.True(newer.Version > running);
                Assert.False(api.Get<ComponentUpdate>("ComponentUpdate/Stable").GetValue().Version > running);
                Assert.Equal(new[] { "/api/ComponentUpdate/Beta", "/api/ComponentUpdate/Stable" }, requests.Select(request => request.Path));
            }, (200, "{\"URL\":\"http://example.invalid/setup.exe\",\"Branch\":\"Beta\",\"Version\":{\"Major\":99,\"Minor\":1,\"Build\":2,\"Revision\":3}}"),
               (200, "{\"URL\":\"http://example.invalid/setup.exe\",\"Version\":{\"Major\":0,\"Minor\":0,\"Build\":0,\"Revision\":1}}"));
        }
    }
}
