using System;
using System.Collections.Generic;
using Xunit;

namespace ControlCenter.Tests
{
    public class CompressedSerializerTests
    {
        [Fact]
        public void CompressedContractIsSmallerAndComesBack()
        {
            // A long, repetitive certificate, so zlib (through libControlCenter0.so) has something to shrink.
            byte[] certificate = new byte[8192];
            for (int i = 0; i < certificate.Length; i++)
            {
                certificate[i] = (byte)(i % 16);
            }
            var bundle = new CertificateBundle { Certificate = certificate, Chain = new List<string> { "root", "intermediate", "leaf" } };

            byte[] plain = Serializer.Serialize(bundle, false);
            byte[] packed = Serializer.Serialize(bundle, true);

            // Flag byte 1, then the unpacked length, then the zlib stream.
            Assert.Equal(1, packed[0]);
            Assert.Equal(plain.Length - 1, BitConverter.ToInt32(packed, 1));
            Assert.Equal(0x78, packed[5]);
            Assert.True(packed.Length < plain.Length / 10);

            var back = Serializer.Deserialize<CertificateBundle>(packed);
            Assert.Equal(certificate, back.Certificate);
            Assert.Equal(bundle.Chain, back.Chain);
        }
    }

    public class VersionTableTests
    {
        [Fact]
        public void FirmwareVersionsEncodeAndFormatWithAThreeDigitRevision()
        {
            uint version = FirmwareVersionTable.EncodeVersion(3, 9, 12);

            Assert.Equal(3090012u, version);
            Assert.Equal("3.9.012", FirmwareVersionTable.FormatEncodedVersion(version));
            Assert.Equal(3u, FirmwareVersionTable.GetMajor(version));
            Assert.Equal(9u, FirmwareVersionTable.GetMinor(version));
            Assert.Equal(12u, FirmwareVersionTable.GetPatch(version));
            // The revision does not count when major and minor are compared.
            Assert.Equal(0, FirmwareVersionTable.CompareMajorMinor(FirmwareVersionTable.Version3_9_1, version));
            Assert.True(FirmwareVersionTable.CompareMajorMinor(FirmwareVersionTable.Version3_9_12, FirmwareVersionTable.Version4_0_14) < 0);
        }

        [Fact]
        public void VersionCodesFormatBackToTheirParts()
        {
            Assert.Equal("10.0.077", VersionCodes.FormatVersionCode(VersionCodes.BuildVersionCode(10, 0, 77)));
            Assert.Equal("3.1.006", VersionCodes.FormatVersionCode(VersionCodes.VersionCode05));
            Assert.Equal(VersionCodes.VersionCode08, FirmwareVersionTable.Version3_9_12);
        }

        [Fact]
        public void NineTwoIsNewerThanEverythingBelowItAndHighBuildsCompareAlone()
        {
            uint v5_1 = VersionCodes.BuildVersionCode(5, 1, 0);
            uint v9_2 = VersionCodes.BuildVersionCode(9, 2, 0);
            uint v9_1 = VersionCodes.BuildVersionCode(9, 1, 0);

            Assert.True(VersionCodes.IsOlderThan(0, v9_1, 0, v9_2));
            Assert.False(VersionCodes.IsOlderThan(0, v9_2, 0, v9_1));
            Assert.False(VersionCodes.IsOlderThan(0, v5_1, 0, v5_1));
            Assert.True(VersionCodes.IsOlderThan(0, v5_1, 0, VersionCodes.BuildVersionCode(5, 9, 0)));
            // From build 1012 on the versions are ignored.
            Assert.True(VersionCodes.IsOlderThan(1012, v9_2, 1013, v5_1));
            Assert.Equal(VersionCodes.IsOlderThan(0, v9_1, 0, v9_2), FirmwareVersionTable.IsCompatibleVersion(0, v9_1, 0, v9_2));
        }
    }

    public class PortForwardRuleTests
    {
        [Fact]
        public void ANewRuleHasNoValidPortsOrInternalAddressYet()
        {
            // Its setters announce changes under hidden property names, so only the empty rule runs here.
            var rule = new PortForwardRule();

            Assert.False(rule.ArePortsValid());
            Assert.False(rule.IsInternalIpValid());
        }
    }
}
