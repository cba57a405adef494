extern alias router;

using System;
using System.Collections.Generic;
using Xunit;
using RouterMessage = router::RouterMessage;
using PacketHeader = router::PacketHeader;
using BinaryRecord = router::BinaryRecord;
using StreamWrapper = router::StreamWrapper;
using NetworkHelper = router::NetworkHelper;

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
    public void RouterMessageUnicodeFormatCarriesFourByteLengths()
    {
        var message = new RouterMessage();
        message.Objects.Add("xyz");
        message.Objects.Add((ushort)9);
        byte[] buffer = new byte[0];
        int written = message.SerializeUnicode(ref buffer, 0, 0);
        Assert.Equal(2 + 2 + 1 + 4 + 6 + 1 + 2, written);

        var read = new RouterMessage();
        Assert.Equal(written, read.DeserializeUnicode(buffer, 0, buffer.Length));
        Assert.Equal(message.Objects, read.Objects);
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
    public void NetworkHelperChecksAddressesAndSubnets()
    {
        Assert.True(NetworkHelper.IsValidIPv4("192.0.2.1"));
        Assert.False(NetworkHelper.IsValidIPv4("192.0.2"));
        Assert.False(NetworkHelper.IsValidIPv4("192.0.2.256"));
        Assert.Equal(0xC0000201u, NetworkHelper.ToIpNumber(System.Net.IPAddress.Parse("192.0.2.1")));
        Assert.True(NetworkHelper.InSameSubnet("192.0.2.1", "255.255.255.0", "192.0.2.200", "255.255.255.0"));
        Assert.False(NetworkHelper.InSameSubnet("192.0.2.1", "255.255.255.0", "192.0.3.1", "255.255.255.0"));
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", NetworkHelper.ToHexString(NetworkHelper.ComputeSha1("abc")));
    }
}
