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
        // A device's client version is one number, major * 1000000 + minor * 10000 + patch; the device
        // record (RemoteDevice) shows it with FormatVersionCode and compares it with BuildVersionCode's limits.
        [Fact]
        public void ADevicesClientVersionShowsAsMajorMinorAndAThreeDigitPatchAndPacksTheSameWay()
        {
            Assert.Equal("11.10.005", VersionCodes.FormatVersionCode(11100005u));
            Assert.Equal(11100005u, VersionCodes.BuildVersionCode(11, 10, 5));
        }
    }
}
