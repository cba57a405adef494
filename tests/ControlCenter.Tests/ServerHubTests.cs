using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace ControlCenter.Tests
{
    /// <summary>
    /// The server hub's protocol client on the wire: a framed message read back on the other end of a
    /// loopback connection. Connecting itself reads the server port from the settings store, whose file
    /// names are hidden strings, so it does not run here.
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

        [Fact]
        public void AFramedSignInReplyIsReadBackWithItsKindAndRecord()
        {
            SignInResponse reply = new SignInResponse { Domain = "domain", UserName = "user", AccountId = 42 };

            WithConnectedPair((client, server) =>
            {
                server.Send(ProtocolClient.Frame(MessageType.SignIn, Serializer.Serialize(reply, false)));
                MessageEnvelope envelope = ProtocolClient.ReadEnvelope(client);

                Assert.Equal(MessageType.SignIn, envelope.Header.Kind);
                Assert.Equal(0, envelope.Header.DeviceId);
                SignInResponse back = Serializer.Deserialize<SignInResponse>(envelope.Body);
                Assert.Equal("domain", back.Domain);
                Assert.Equal("user", back.UserName);
                Assert.Equal(42, back.AccountId);
            });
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
