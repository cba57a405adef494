using System;
using Xunit;

namespace ControlCenter.Tests
{
    public class DomainLicenseTests
    {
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
