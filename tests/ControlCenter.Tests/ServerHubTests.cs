using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ControlCenter.Tests
{
    /// <summary>
    /// The server hub's protocol client on the wire: a framed message read back on the other end of a
    /// loopback connection, and its own connect through an HTTP proxy listening on loopback. The settings
    /// store's file names are hidden strings, so its one instance is put in place without loading a file.
    /// </summary>
    public class ProtocolClientTests
    {
        private static void WithConnectedPair(Action<Socket, Socket> test)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    client.Connect((IPEndPoint)listener.LocalEndpoint);
                    using (Socket server = listener.AcceptSocket())
                    {
                        test(client, server);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        private static SettingsStore Settings()
        {
            FieldInfo instance = typeof(SettingsStore).GetField("_my", BindingFlags.NonPublic | BindingFlags.Static);
            if (instance.GetValue(null) == null)
            {
                object store = FormatterServices.GetUninitializedObject(typeof(SettingsStore));
                typeof(SettingsStore).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(store, new Dictionary<string, string>());
                typeof(SettingsStore).GetField("settingsSyncLockObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(store, new object());
                instance.SetValue(null, store);
            }
            return (SettingsStore)instance.GetValue(null);
        }

        /// <summary>
        /// Runs the protocol client's connect (OpenSocket) through an HTTP proxy on loopback that answers the
        /// CONNECT with the status line given, then, on the socket it returns, the sign-in as Connect sends it.
        /// The client is made without its constructor: its list of device sessions (WPF windows) does not
        /// load here. Returns the request head the proxy read, after a 2xx the first framed message that
        /// came through the tunnel, and what the connect threw.
        /// </summary>
        private static (string, MessageEnvelope, Exception) ConnectThroughHttpProxy(string userName, string status)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Task<(string, MessageEnvelope)> proxy = Task.Run(() =>
                {
                    using (Socket peer = listener.AcceptSocket())
                    {
                        StringBuilder head = new StringBuilder();
                        byte[] one = new byte[1];
                        while (!head.ToString().EndsWith("\r\n\r\n") && peer.Receive(one) == 1)
                        {
                            head.Append((char)one[0]);
                        }
                        peer.Send(Encoding.ASCII.GetBytes(status + "\r\n\r\n"));
                        return (head.ToString(), status.Contains(" 2") ? ProtocolClient.ReadEnvelope(peer) : null);
                    }
                });
                ProtocolClient client = (ProtocolClient)FormatterServices.GetUninitializedObject(typeof(ProtocolClient));
                ProxySettings settings = new ProxySettings { Type = App.Views.ProxyType.HTTP };
                settings.SetProxyAddress("127.0.0.1");
                settings.SetProxyPort(((IPEndPoint)listener.LocalEndpoint).Port);
                settings.SetProxyUserName(userName);
                settings.SetProxyPassword("secret");
                typeof(ProtocolClient).GetProperty("ProxySettings").SetValue(client, settings);
                client.ServerAddress = "cloud.example.test";
                Exception error = null;
                try
                {
                    object socket = typeof(ProtocolClient).GetMethod("OpenSocket", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(client, null);
                    typeof(ProtocolClient).GetField("socket", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, socket);
                    typeof(ProtocolClient).GetField("sendLock", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, new object());
                    client.Send(null, MessageType.SignIn, new SignInRequest { Domain = "domain", UserName = "user" }, RequestFlags.None);
                    ((Socket)socket).Close();
                }
                catch (TargetInvocationException ex)
                {
                    error = ex.InnerException;
                }
                Assert.True(proxy.Wait(10000));
                return (proxy.Result.Item1, proxy.Result.Item2, error);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TheSignInGoesThroughTheHttpProxyToThePortChosenInTheProxySettings()
        {
            Settings().SetValue("CloudConnectionPorts", "5935");
            Settings().SetValue("server_port", "8443");

            var (head, signIn, error) = ConnectThroughHttpProxy("proxyuser", "HTTP/1.1 200 Connection established");

            Assert.Null(error);
            Assert.StartsWith("CONNECT cloud.example.test:5935 HTTP/1.1\r\n", head);
            Assert.Contains("\r\nProxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("proxyuser:secret")) + "\r\n", head);
            Assert.Equal(MessageType.SignIn, signIn.Header.Kind);
            SignInRequest request = Serializer.Deserialize<SignInRequest>(signIn.Body);
            Assert.Equal("domain", request.Domain);
            Assert.Equal("user", request.UserName);
        }

        [Fact]
        public void AnHttpProxyThatAnswers407FailsTheConnectAtTheServerPortWhenThePortIsAuto()
        {
            Settings().SetValue("CloudConnectionPorts", "0");
            Settings().SetValue("server_port", "8443");

            var (head, _, error) = ConnectThroughHttpProxy(string.Empty, "HTTP/1.1 407 Proxy Authentication Required");

            Assert.StartsWith("CONNECT cloud.example.test:8443 HTTP/1.1\r\n", head);
            Assert.DoesNotContain("Proxy-Authorization", head);
            Assert.Contains("407", Assert.IsType<ProxyException>(error).Message);
        }

        [Fact]
        public void TwoMessagesInARowAreReadOneByOneAndAClosedConnectionEndsTheRead()
        {
            WithConnectedPair((client, server) =>
            {
                server.Send(ProtocolClient.Frame(MessageType.Refresh, null));
                server.Send(ProtocolClient.Frame(MessageType.AddAccount, Serializer.Serialize(new TextPacket { Text = "name" }, false)));
                server.Shutdown(SocketShutdown.Send);

                MessageEnvelope first = ProtocolClient.ReadEnvelope(client);
                MessageEnvelope second = ProtocolClient.ReadEnvelope(client);

                Assert.Equal(MessageType.Refresh, first.Header.Kind);
                Assert.Empty(first.Body);
                Assert.Equal("name", Serializer.Deserialize<TextPacket>(second.Body).Text);
                Assert.Null(ProtocolClient.ReadEnvelope(client));
            });
        }

        [Fact]
        public void AFrameThatHoldsNoEnvelopeIsRefused()
        {
            MessagePacket packet = new MessagePacket();
            byte[] payload = Serializer.Serialize(new PayloadHeader { magicNumber = 1 }, false);
            packet.Header.MessageId = (int)MessageType.SignIn;
            packet.Header.PayloadLength = payload.Length;
            packet.Payload = payload;

            WithConnectedPair((client, server) =>
            {
                server.Send(SerializationHelper.SerializeWithPayload(packet));

                Assert.Throws<InvalidOperationException>(() => ProtocolClient.ReadEnvelope(client));
            });
        }
    }
}
