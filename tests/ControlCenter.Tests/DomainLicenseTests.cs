using System;
using Xunit;

namespace ControlCenter.Tests
{
    public class DomainLicenseTests
    {
        [Fact]
        public void ARecordWithoutADateNeverExpiresAndAPastDateHasExpired()
        {
            var open = new DomainLicense(new LicenseData { Kind = LicenseKind.UbiquityUnlimited, Key = "K", Expiration = DateTime.MinValue });
            Assert.False(open.HasExpiration());
            Assert.False(open.IsExpired());
            var past = new DomainLicense(LicenseKind.UbiquityUnlimited, "K", DateTime.Now.AddDays(-2));
            Assert.True(past.HasExpiration());
            Assert.True(past.IsExpired());
            Assert.Equal(App.Views.LicenseEdition.UBIQUITYXDemo, past.Type);
        }

        [Fact]
        public void OnlyTheDomainLicenceProductsAreAllowedKinds()
        {
            Assert.True(new DomainLicense(LicenseKind.UbiquityUnlimited, "K", DateTime.MinValue).IsAllowedKind());
            Assert.False(new DomainLicense(LicenseKind.Standard, "K", DateTime.MinValue).IsAllowedKind());
        }

        [Fact]
        public void AHiddenWarningIsNoLongerVisibleAndListenersHearOfItOnce()
        {
            var id = ItemVisibilityId.DomainLicenseUbiquityGracePeriodWarning;
            int heard = 0;
            ControlCenterService.GetInstance().AddItemVisibilityChangedHandler((sender, e) => heard++);
            Assert.True(ControlCenterService.GetInstance().IsItemVisible(id));
            ControlCenterService.GetInstance().HideItem(id);
            ControlCenterService.GetInstance().HideItem(id);
            Assert.False(ControlCenterService.GetInstance().IsItemVisible(id));
            Assert.Equal(1, heard);
        }
    }
}
