using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace ControlCenter.Tests
{
    public class SerializerTests
    {
        [Fact]
        public void AStringLongerThanTheDataIsRefused()
        {
            byte[] data = Serializer.Serialize(new ErrorInfo { Message = "truncated" }, false);
            Array.Resize(ref data, data.Length - 4);

            Assert.Throws<ArgumentOutOfRangeException>(() => Serializer.Deserialize<ErrorInfo>(data));
        }

        [Fact]
        public void ARecordWithANullListIsWrittenWithAnEmptyList()
        {
            PacketQueue back = Serializer.Deserialize<PacketQueue>(Serializer.Serialize(new PacketQueue { Retries = 3, Sequence = 7 }, false));

            Assert.Empty(back.Packets);
            Assert.Equal(3, back.Retries);
            Assert.Equal(7u, back.Sequence);
        }

        [Fact]
        public void AnAddressRecordWithNoPrimaryIsWrittenInTheSerializedLayout()
        {
            byte[] secondary = Enumerable.Range(1, 16).Select(b => (byte)b).ToArray();
            var record = new RecordSerializer.PayloadRecord { index = 2, primaryAddress = null, secondaryAddress = secondary };
            byte[] buffer = new byte[40];

            record.WriteTo(buffer, 0);

            Assert.Equal(RecordSerializer.Serialize(record), buffer);
            Assert.Equal(secondary, RecordSerializer.Deserialize(buffer).secondaryAddress);
        }
    }

    public class LogWriterTests
    {
        [Fact]
        public void LogFilesOverTheLimitAreTrimmedEvenWhenNoneIsOlderThanNow()
        {
            string directory = Path.Combine(Path.GetTempPath(), "cc-log-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // Two files of 6 MB, together over the 10 MB limit, written an hour from now.
                foreach (string name in new[] { "cc.debug", "cc.hmi" })
                {
                    string file = Path.Combine(directory, name);
                    using (FileStream stream = File.Create(file))
                    {
                        stream.SetLength(6000000);
                    }
                    File.SetLastWriteTime(file, DateTime.Now.AddHours(1));
                }
                // The options the Logger gives its log file for the name "cc" and a prefix.
                var writer = new RotatingLogWriter(new RotatingLogWriter.LogOptions
                {
                    directory = directory,
                    baseFileName = "cc.",
                    fileNameFormat = "cc.log",
                    maxFileCount = 3,
                    maxFileSize = 50000,
                    fileNamePrefix = "p",
                });

                Assert.True(Task.Run(() => writer.Write("line")).Wait(10000));
                Assert.True(Directory.GetFiles(directory).Sum(f => new FileInfo(f).Length) <= 10000000);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }

    public class SocketTests
    {
        private static (TcpListener, int) Listen()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return (listener, ((IPEndPoint)listener.LocalEndpoint).Port);
        }

        private static Task<byte[]> ProxyAsync(TcpListener listener, byte replyCode)
        {
            return Task.Run(() =>
            {
                using (Socket peer = listener.AcceptSocket())
                {
                    byte[] buffer = new byte[257];
                    peer.Receive(buffer, 4, SocketFlags.None);
                    peer.Send(new byte[] { 5, 0 });
                    int n = peer.Receive(buffer);
                    peer.Send(new byte[] { 5, replyCode, 0, 1, 0, 0, 0, 0, 0, 0 });
                    byte[] request = new byte[n];
                    Array.Copy(buffer, request, n);
                    return request;
                }
            });
        }

        [Fact]
        public void Socks5ConnectSendsTheDestinationInNetworkOrder()
        {
            var (listener, port) = Listen();
            Task<byte[]> proxy = ProxyAsync(listener, 0);
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                Assert.Same(socket, Socks5Client.ConnectThroughSocks5(socket, "127.0.0.1", port, "127.0.0.1", 8080));
            }
            Assert.Equal(new byte[] { 5, 1, 0, 1, 127, 0, 0, 1, 0x1F, 0x90 }, proxy.Result);
            listener.Stop();
        }

        [Fact]
        public void Socks5RefusalIsAProxyException()
        {
            var (listener, port) = Listen();
            Task<byte[]> proxy = ProxyAsync(listener, 5);
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                var error = Assert.Throws<ProxyException>(() => Socks5Client.ConnectThroughSocks5(socket, "127.0.0.1", port, "example.test", 80));
                Assert.Equal("Connection refused by destination host", error.Message);
            }
            proxy.Wait();
            listener.Stop();
        }

        [Fact]
        public void ALineThatArrivesAfterAReadTimedOutIsReadNext()
        {
            var (listener, port) = Listen();
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Connect(IPAddress.Loopback, port);
                using (Socket peer = listener.AcceptSocket())
                {
                    var reader = new LineSocketReader(socket);
                    Task late = Task.Delay(4000).ContinueWith(t => peer.Send(System.Text.Encoding.ASCII.GetBytes("250 OK\r\n")));
                    var watch = System.Diagnostics.Stopwatch.StartNew();

                    Assert.Null(reader.ReadLine());
                    Assert.True(watch.ElapsedMilliseconds < 3500);
                    Assert.Equal("250 OK", reader.ReadLine());
                    late.Wait();
                }
            }
            listener.Stop();
        }
    }
}
