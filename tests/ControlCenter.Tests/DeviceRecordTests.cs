using App.Views;
using Xunit;

namespace ControlCenter.Tests
{
    // The device record (RemoteDevice) raises a hidden-string notification from every setter and builds
    // WPF brushes, so it does not run here; this test runs the licences it is filled from.
    public class DeviceRecordTests
    {
        [Fact]
        public void ADevicesLicenceRecordsCountAsActiveByTheirEditionAndAnExpiredOneDoesNot()
        {
            var pro = new LicenseInfo(new LicenseData { Kind = LicenseKind.Professional, Key = "S-1", Count = 2 }, 2, 0u, false);
            var expired = new LicenseInfo(LicenseEdition.Expired, "S-2", 0, 2, 0u, false);

            Assert.Equal(LicenseEdition.Pro, pro.Type);
            Assert.True(LicenseRules.IsActiveLicense(pro.Type));
            Assert.False(LicenseRules.IsActiveLicense(expired.Type));
        }
    }
}
