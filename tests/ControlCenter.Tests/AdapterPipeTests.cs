using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Xunit;

namespace ControlCenter.Tests
{
    // The VPN client's routes go to the local helper service through PipeClient (AdapterCommandClient's
    // pipe). The service is a host of its own, so a stand-in pipe server reads the command and answers it
    // (Mono carries named pipes as Unix sockets). AdapterCommandClient's own requests log through hidden
    // strings first, so the pipe is driven here as it drives it.
    public class AdapterPipeTests
    {
        [Fact]
        public void TheVpnRoutesReachTheHelperServiceAndItsAnswerComesBack()
        {
            string name = "cc-test-" + Guid.NewGuid().ToString("N");
            using (var service = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (var client = new PipeClient(name))
            {
                var replies = new BlockingCollection<MessagePacket>();
                client.AddHandler(replies.Add);
                // a thread of its own, since the pool may be busy with the other tests
                var accept = new Thread(service.WaitForConnection);
                accept.Start();
                client.Connect();
                Assert.True(accept.Join(10000));

                var rules = new List<RoutingRule> { new RoutingRule { Title = "10.1.0.0", Author = "255.255.0.0", Summary = "192.168.5.1" } };
                client.SendMessageWithPayload(MessageType.AddRoutingRules, new BlockList { Blocks = rules });

                MessageHeader header = Serializer.Deserialize<MessageHeader>(Read(service, SerializationHelper.PrefixLength));
                BlockList sent = Serializer.Deserialize<BlockList>(Read(service, header.PayloadLength));
                Assert.Equal(MessageType.AddRoutingRules, (MessageType)header.MessageId);
                Assert.Equal("10.1.0.0", sent.Blocks[0].Title);
                Assert.Equal("255.255.0.0", sent.Blocks[0].Author);
                Assert.Equal("192.168.5.1", sent.Blocks[0].Summary);

                byte[] result = Serializer.Serialize(AdapterCommandClient.CommandResult.Success, false);
                byte[] frame = SerializationHelper.SerializeWithPayload(new MessagePacket
                {
                    Header = new MessageHeader { MessageId = header.MessageId, PayloadLength = result.Length },
                    Payload = result,
                });
                service.Write(frame, 0, frame.Length);
                service.Flush();

                Assert.True(replies.TryTake(out MessagePacket reply, 10000));
                Assert.Equal(MessageType.AddRoutingRules, (MessageType)reply.Header.MessageId);
                Assert.Equal(AdapterCommandClient.CommandResult.Success, Serializer.Deserialize<AdapterCommandClient.CommandResult>(reply.Payload));
            }
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                Assert.NotEqual(0, n);
                read += n;
            }
            return buffer;
        }
    }
}
