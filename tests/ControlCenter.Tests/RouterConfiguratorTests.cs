extern alias router;

using System;
using System.Collections.Generic;
using Xunit;
using RouterMessage = router::RouterMessage;
using PacketHeader = router::PacketHeader;
using BinaryRecord = router::BinaryRecord;
using StreamWrapper = router::StreamWrapper;
using ConfigXmlBuilder = router::ConfigXmlBuilder;
using PoolEntry = router::RouteEntry;
using AdapterEntry = router::App.Firewall.RndisSettings;
using AuthContext = router::AuthContext;
using TokenHttpClient = router::TokenHttpClient;
using IdentifierGenerator = router::IdentifierGenerator;
using IValueResolver = router::IValueResolver;
using ServerOptions = router::ServerOptions;
using ProxyType = router::App.Network.ProxyType;
using System.Linq;
using System.Xml.Linq;

namespace ControlCenter.Tests
{
    public class RouterConfiguratorTests
    {
        [Fact]
        public void RouterMessageTreeSurvivesARoundTrip()
        {
            var message = new RouterMessage();
            message.Objects.AddRange(new object[] { true, (sbyte)-1, (short)-2, -3, (byte)4, (ushort)5, 6u, "ab", new byte[] { 7, 8 } });
            var child = new RouterMessage();
            child.Objects.Add("child");
            message.Children.Add(child);

            byte[] buffer = new byte[0];
            int written = message.Serialize(ref buffer, 0, 0);
            Assert.Equal(buffer.Length, written);

            var read = new RouterMessage();
            Assert.Equal(written, read.Deserialize(buffer, 0, buffer.Length));
            Assert.Equal(message.Objects, read.Objects);
            Assert.Equal("child", Assert.Single(read.Children).Objects[0]);
            // The string is written as tag 8, a 2-byte character count and UTF-16.
            int at = Array.IndexOf(buffer, (byte)8);
            Assert.Equal(new byte[] { 8, 2, 0, (byte)'a', 0, (byte)'b', 0 }, new ArraySegment<byte>(buffer, at, 7));
        }

        [Fact]
        public void StreamWrapperReportsAnUnknownTagAsNothingRead()
        {
            // One value (count 1, no children) whose tag 42 is not a known type.
            byte[] data = { 0, 0, 1, 0, 42, 0 };
            var wrapper = new StreamWrapper();
            Assert.Equal(0, wrapper.Write(data, 0));
        }

        [Fact]
        public void PacketHeaderAndBinaryRecordRoundTrip()
        {
            var record = new BinaryRecord
            {
                Version = 32800, Flags = 1003, SourceId = Guid.NewGuid(), TargetId = Guid.NewGuid(),
                Signature = new byte[] { 1, 2, 3, 4 }, Length = 17, Checksum = 300, Tag = 5,
                Version2 = 7, Sequence = 2, Checksum2 = 3
            };
            byte[] buffer = new byte[0];
            Assert.Equal(58, record.Serialize(ref buffer, 0));
            Assert.Equal(58, buffer.Length);
            Assert.Equal((ushort)32800, PacketHeader.ReadHeaderStart(buffer, buffer.Length));
            Assert.Equal((ushort)1003, PacketHeader.ReadAtOffset2(buffer, buffer.Length));
            Assert.Equal((ushort)17, PacketHeader.ReadAtOffset40(buffer, buffer.Length));

            var read = new BinaryRecord();
            Assert.Equal(58, read.Deserialize(buffer, 0));
            Assert.Equal(record.SourceId, read.SourceId);
            Assert.Equal(record.TargetId, read.TargetId);
            Assert.Equal(record.Signature, read.Signature);
            Assert.Equal(new uint[] { 7, 2, 3 }, new[] { read.Version2, read.Sequence, read.Checksum2 });

            // The plain header reads its 46 bytes and leaves the rest.
            Assert.Equal(46, new PacketHeader().Deserialize(buffer, 0));
            // A short buffer reads as 0.
            Assert.Equal(0, new PacketHeader().Deserialize(new byte[40], 0));
        }

        [Fact]
        public void NetworkHelperChecksAndConvertsAddresses()
        {
            Assert.True(NetworkHelper.IsValidIPv4("192.0.2.1"));
            Assert.False(NetworkHelper.IsValidIPv4("192.0.2"));
            Assert.False(NetworkHelper.IsValidIPv4("192.0.2.256"));
            Assert.Equal(0xC0000201u, NetworkHelper.ToIpNumber(System.Net.IPAddress.Parse("192.0.2.1")));
            Assert.Equal(0u, NetworkHelper.IpToUInt32("192.0.2.x"));
        }

        [Fact]
        public void ConfigXmlBuilderWritesTheUsbStickSections()
        {
            var builder = new ConfigXmlBuilder("admin", "secret");
            builder.AddTripleList(true, new List<PoolEntry>
            {
                new PoolEntry("192.0.2.10", "192.0.2.20", "255.255.255.0"),
                new PoolEntry("192.0.2.30", "192.0.2.40", "255.255.255.0")
            });
            builder.AddStringList(true, false, true, new List<string> { "aa", "bb" });
            builder.AddPasswordEntry("admin", "new");
            string xml = builder.ToXmlString();

            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", xml);
            XElement root = XDocument.Parse(xml).Root;
            Assert.Equal("pfsense", root.Name.LocalName);
            Assert.Equal(new[] { "version", "calendar", "authentication", "system" }, root.Elements().Select(e => e.Name.LocalName));
            XElement version = root.Element("version");
            Assert.Equal("admin", (string)version.Attribute("description"));
            Assert.Equal(NetworkHelper.ToHexString(NetworkHelper.ComputeSha1("secret")), (string)version.Attribute("version"));
            Assert.Equal("true", (string)root.Element("calendar").Attribute("active"));
            Assert.Equal("192.0.2.10,192.0.2.20,255.255.255.0,192.0.2.30,192.0.2.40,255.255.255.0", root.Element("calendar").Element("calendarInterval").Value);
            XElement authentication = root.Element("authentication");
            Assert.Equal(new[] { "true", "false", "true" }, new[] { "active", "useAD", "useLDAP" }.Select(a => (string)authentication.Attribute(a)));
            Assert.Equal("aa,bb", authentication.Element("secret").Value);
            XElement user = root.Element("system").Element("user");
            Assert.Equal("admin", (string)user.Attribute("name"));
            Assert.Equal(NetworkHelper.ToHexString(NetworkHelper.ComputeSha1("new")), (string)user.Attribute("password"));
        }

        [Fact]
        public void ConfigXmlBuilderPutsAPasswordChangeBesideTheHostname()
        {
            var builder = new ConfigXmlBuilder("admin", "secret");
            builder.AddValue("router1");
            builder.AddPasswordEntry("user", "new");

            XElement system = Assert.Single(XDocument.Parse(builder.ToXmlString()).Root.Elements("system"));
            Assert.Equal("router1", (string)system.Attribute("name"));
            Assert.Equal("user", (string)system.Element("user").Attribute("name"));
        }

        [Fact]
        public void ConfigXmlBuilderRefusesASecondPoolOrServerSection()
        {
            var builder = new ConfigXmlBuilder("admin", "secret");
            builder.AddTripleList(false, new List<PoolEntry>());
            builder.AddStringList(false, false, false, new List<string>());
            Assert.Throws<ApplicationException>(() => builder.AddTripleList(true, new List<PoolEntry>()));
            Assert.Throws<ApplicationException>(() => builder.AddStringList(true, true, true, new List<string>()));
            // An empty pool list writes an empty interval.
            Assert.Equal("", XDocument.Parse(builder.ToXmlString()).Root.Element("calendar").Element("calendarInterval").Value);
        }

        [Fact]
        public void ChunkedReplyIsJoinedFromItsPartsInAnyOrder()
        {
            // UdpMessenger keeps each chunked reply in its KeyStore under the sender and message id.
            var store = new router::KeyStore();
            var sender = Guid.NewGuid();
            var message = store.GetOrCreate(sender, 7);
            message.SetChunkCount(3);
            byte[] data = { 1, 2, 3, 4, 5, 6, 7 };
            message.SetChunk(data, 4, 3, 2);
            Assert.Same(message, store.GetOrCreate(sender, 7));
            Assert.NotSame(message, store.GetOrCreate(sender, 8));
            message.SetChunk(data, 0, 2, 0);
            Assert.False(message.AllChunksPresent());
            message.SetChunk(data, 2, 2, 1);
            Assert.True(message.AllChunksPresent());
            Assert.Equal(data, message.Message);
            // A part past the count is a malformed chunk.
            Assert.Throws<router::ProtocolException>(() => message.SetChunk(data, 0, 1, 3));
        }

        [Fact]
        public void RoutesOfTheRoutersInterfacesAreReadAndWrittenBack()
        {
            // The hub reads a reported route's interface by its upper-case name and sends it back by the kind's name.
            foreach (string reported in new[] { "lan", "WAN" })
            {
                AdapterEntry.LanWanInterface kind = AdapterEntry.InterfacesByName[reported.ToUpper()];
                Assert.Equal(reported.ToUpper(), AdapterEntry.InterfaceNames[kind]);
            }
            Assert.False(AdapterEntry.InterfacesByName.ContainsKey("DMZ"));
            var route = new AdapterEntry { NetworkInterface = AdapterEntry.LanWanInterface.WAN, IpAddress = "192.0.2.0", SubnetMask = "255.255.255.0" };
            Assert.True(route.IsValid() && route.IsNetworkAddress());
            Assert.False(new AdapterEntry(route) { IpAddress = "192.0.2.1" }.IsNetworkAddress());
            Assert.False(new AdapterEntry(route) { SubnetMask = "255.255.255" }.IsValid());
            // The route page's interface box is bound to NetworkInterface.
            string changed = null;
            route.PropertyChanged += (sender, e) => changed = e.PropertyName;
            route.NetworkInterface = AdapterEntry.LanWanInterface.LAN;
            Assert.Equal("NetworkInterface", changed);
        }

        private sealed class DirectConnection : IValueResolver
        {
            public ServerOptions Resolve()
            {
                var options = new ServerOptions();
                options.SetProxyType(ProxyType.None);
                return options;
            }
        }

        [Fact]
        public void SignInGetsTheAuthorizationCodeFromTheIdentityProvider()
        {
            // The interactive sign-in's request as the page makes it (ConnectOperation sends it through
            // TokenHttpClient with the session's certificate folder, whose name below the program's folder is a
            // hidden string); the code's exchange for the tokens and the session's sign-in read hidden strings,
            // so they do not run here.
            var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            port.Start();
            string address = "http://localhost:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using (var provider = new IdentityProvider.IdentityProviderHost(address))
            {
                provider.Start();
                string challenge = IdentifierGenerator.HashIdentifier(IdentifierGenerator.NewToken());
                var context = new AuthContext(address, "client", "user", "domain", "secret", NetworkHelper.GetAppDirectory());
                string code = new TokenHttpClient(context, context.CertificateDir, new DirectConnection()).RequestAuthorizationCode(challenge);
                Assert.False(string.IsNullOrEmpty(code));

                // An empty password gets no code (the refusal's log line reads a hidden string, which stops there).
                context = new AuthContext(address, "client", "user", "domain", "", NetworkHelper.GetAppDirectory());
                string refused = null;
                Record.Exception(() => refused = new TokenHttpClient(context, context.CertificateDir, new DirectConnection()).RequestAuthorizationCode(challenge));
                Assert.Null(refused);
            }
        }
    }
}
