using System;
using System.Collections.Generic;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void PeerRegistryHandsBackAFinishedPeerOnce()
    {
        var registry = new PeerRegistry();
        Assert.Null(registry.ApplyMessage(new PeerMessage(7, false)));
        List<PeerEntry> finished = registry.ApplyMessage(new PeerMessage(7, true));
        Assert.Single(finished);
        Assert.Equal((ushort)7, finished[0].GetPeerId());
        // The finished peer was removed: a new message for id 7 starts a fresh, unfinished entry.
        Assert.Null(registry.ApplyMessage(new PeerMessage(7, false)));
    }

    [Fact]
    public void ClientVersionReadsThePackedFirmwareNumber()
    {
        var firmware = new ZENSATIA.Common.ZENSATIAVersion(11091300);
        var version = new ZENSATIA.Common.ClientVersion(firmware);
        Assert.Equal(new ZENSATIA.Common.ClientVersion(11091300), version);
        Assert.Equal("11.9.1300", version.ToString());
        Assert.Equal(11091300L, firmware.ToNumber());
    }

    [Fact]
    public void IpAddressParserPairsAddressesWithMasksAndRejectsUnevenLists()
    {
        List<AddressAndMask> pairs = IpAddressParser.ParseAddressAndMasks("10.0.0.1/255.0.0.0,192.168.1.0/255.255.255.0,bad", ',', '/');
        Assert.Equal(2, pairs.Count);
        Assert.Equal(System.Net.IPAddress.Parse("192.168.1.0"), pairs[1].Address);
        Assert.Equal(System.Net.IPAddress.Parse("255.255.255.0"), pairs[1].Mask);
        Assert.Empty(IpAddressParser.TryParseAddressAndMasks("10.0.0.1/notamask", ',', '/'));
        Assert.Throws<ArgumentException>(() => IpAddressParser.PairAddressesAndMasks("10.0.0.1;10.0.0.2", "255.0.0.0", ';'));
    }

    [Fact]
    public void HostMonitorReportsTheListeningHostReachableAndAClosedPortNot()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int open = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        var closedListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        closedListener.Start();
        int closed = ((System.Net.IPEndPoint)closedListener.LocalEndpoint).Port;
        closedListener.Stop();
        try
        {
            var results = new Dictionary<int, HostResult>();
            var finished = new System.Threading.ManualResetEvent(false);
            using (var openMonitor = new HostMonitor(new List<string> { "127.0.0.1" }, false, open))
            using (var closedMonitor = new HostMonitor(new List<string> { "127.0.0.1" }, false, closed))
            {
                int count = 0;
                HostMonitor.CompletedHandler handler = (sender, list) =>
                {
                    lock (results) { results[sender.Port] = list[0]; if (++count == 2) finished.Set(); }
                };
                openMonitor.AddCompleted(handler);
                closedMonitor.AddCompleted(handler);
                openMonitor.Start();
                closedMonitor.Start();
                Assert.True(finished.WaitOne(10000));
            }
            Assert.True(results[open].Reachable);
            Assert.True(results[open].ResponseTime >= 0);
            Assert.False(results[closed].Reachable);
        }
        finally
        {
            listener.Stop();
        }
    }

    // An Ethernet frame carrying IPv4 TCP from 10.0.0.2:50000 to 10.0.0.1:443, padded to length bytes.
    private static byte[] TcpFrame(int length, byte[] destMac, byte[] srcMac)
    {
        var frame = new byte[length];
        Buffer.BlockCopy(destMac, 0, frame, 0, 6);
        Buffer.BlockCopy(srcMac, 0, frame, 6, 6);
        frame[12] = 0x08; frame[13] = 0x00;
        frame[14] = 0x45; frame[14 + 9] = 6;
        new byte[] { 10, 0, 0, 2 }.CopyTo(frame, 14 + 12);
        new byte[] { 10, 0, 0, 1 }.CopyTo(frame, 14 + 16);
        frame[34] = 50000 >> 8; frame[35] = 50000 & 0xFF;
        frame[36] = 443 >> 8; frame[37] = 443 & 0xFF;
        return frame;
    }

    [Fact]
    public void TrafficMonitorCountsPacketsPerPeerAndPerService()
    {
        byte[] local = { 2, 0, 0, 0, 0, 2 }, remote = { 2, 0, 0, 0, 0, 1 };
        using (var monitor = new TrafficMonitor())
        {
            monitor.RecordPacket(TcpFrame(100, remote, local), 0, 100, PacketCountMode.Outbound);
            monitor.RecordPacket(TcpFrame(300, remote, local), 0, 300, PacketCountMode.Outbound);
            monitor.AddressMap.RefreshAddressMap(400, 0);
            monitor.ProtocolMap.RebuildTopProtocols(0, 400);
            var peer = Assert.Single(monitor.AddressMap.AddressMapList);
            Assert.Equal("10.0.0.1", peer.Item1);
            Assert.Equal("02:00:00:00:00:01", peer.Item2);
            var service = Assert.Single(monitor.ProtocolMap.ProtocolMapList);
            Assert.Equal("TCP.443", service.Item1);
        }
    }
}
