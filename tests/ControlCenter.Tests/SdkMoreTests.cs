using Xunit;

namespace ControlCenter.Tests
{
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
