using System;
using System.Collections.Generic;
using System.Linq;
using App.Views;
using Xunit;

namespace ControlCenter.Tests
{
    // The device record (RemoteDevice) raises a hidden-string notification from every setter and builds
    // WPF brushes, so it does not run here; these tests run the records and licences it is filled from.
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

        [Fact]
        public void AFolderLoadsDeviceEntryBringsBackTheDetailsTheDeviceRecordTakes()
        {
            var entry = new DeviceRecord
            {
                DeviceId = 40, Name = "Press", Guid = new byte[] { 1, 2 }, OSPlatformID = 4, ProtocolVersion = 1027,
                Licenses = new List<LicenseData> { new LicenseData { Kind = LicenseKind.Standard, Key = "S-9", Count = 1 } },
                DomainRegistrationTime = new TimeWithOffset(new DateTime(2024, 5, 1), TimeSpan.FromHours(2)),
                LastLoginTime = new TimeWithOffset(), LastLogOffTime = new TimeWithOffset(), AssistanceRequestDate = new TimeWithOffset(),
            };

            var back = Serializer.Deserialize<DeviceRecord>(Serializer.Serialize(entry, false));

            Assert.Equal(40, back.Id);
            Assert.Equal(1027, back.ProtocolVersion);
            Assert.Equal("S-9", back.Licenses.Single().Key);
            Assert.Equal(new DateTime(2024, 5, 1), back.DomainRegistrationTime.Time);
            Assert.Equal(DateDefaults.NoDate, back.AssistanceRequestDate.Time);
        }
    }
}
