using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using Xunit;

namespace ControlCenter.Tests
{
    // The VPN client's routes go to the local helper service through PipeClient (AdapterCommandClient's
    // pipe), and the service's answer goes to AdapterCommandClient.OnProcessCommand, which wakes the request
    // waiting for it. The service is a host of its own, so a stand-in pipe server reads the command and
    // answers it (Mono carries named pipes as Unix sockets). The client is made as Instance() makes it (Init:
    // its events, its pipe, and OnProcessCommand as the pipe's handler); the pipe is pointed at a name of the
    // test's own instead of the service's one fixed name, and since AdapterCommandClient's own requests log
    // through hidden strings first, the pipe is driven here as AddRoutingRules drives it.
    public class AdapterPipeTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void TheVpnRoutesReachTheHelperServiceAndItsAnswerWakesTheRequest()
        {
            var commandClient = new AdapterCommandClient();
            typeof(AdapterCommandClient).GetMethod("Init", Private).Invoke(commandClient, null);
            WaitHandle[] outcome =
            {
                (AutoResetEvent)typeof(AdapterCommandClient).GetField("m_vAddRoutingFinish", Private).GetValue(commandClient),
                (AutoResetEvent)typeof(AdapterCommandClient).GetField("m_vAddRoutingError", Private).GetValue(commandClient),
            };
            string name = "cc-test-" + Guid.NewGuid().ToString("N");
            using (var service = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (var client = (PipeClient)typeof(AdapterCommandClient).GetField("m_Hras", Private).GetValue(commandClient))
            {
                typeof(PipeClient).GetField("PipeName", Private).SetValue(client, name);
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

                // AddRoutingRules returns true on the first of its two events, false on the second.
                Assert.Equal(0, WaitHandle.WaitAny(outcome, 10000));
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
