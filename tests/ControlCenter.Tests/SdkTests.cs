using Xunit;

namespace ControlCenter.Tests
{
    public class SdkTests
    {
        [Fact]
        public void ANotificationFieldIsValidOnlyWhenEachOfItsAddressesIs()
        {
            Assert.True(Utilities.IsValidNotificationEmail("a@example.com;b@example.com;"));
            Assert.False(Utilities.IsValidNotificationEmail("a@example.com;Name <b@example.com>"));
        }

        [Fact]
        public void AddressListsAreCutAtTheirMarkers()
        {
            Assert.Equal("a;b;", Utilities.TrimSegments("a?x;b;"));
            Assert.Equal("h1", Utilities.FirstAddress("h1|p;h2"));
        }
    }
}
