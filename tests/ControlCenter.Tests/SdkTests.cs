using Xunit;

namespace ControlCenter.Tests
{
    public class SdkTests
    {
        [Fact]
        public void EmailChecksAcceptPlainAddressesAndRejectRewrittenOnes()
        {
            Assert.True(Utilities.IsValidEmail("user@example.com"));
            Assert.False(Utilities.IsValidEmail("Name <user@example.com>"));
            Assert.True(Utilities.AreValidEmails("a@example.com;b@example.com;"));
            Assert.False(Utilities.AreValidEmails("a@example.com;not an address"));
        }

        [Fact]
        public void PasswordCheckReportsTheFirstFailingRule()
        {
            Assert.True(Utilities.ValidatePair("longenough", "longenough"));
            Utilities.ValidatePairDetailed(false, "", "short", "short", out string pw, out _, out _);
            Assert.Equal(LocalizationLookup.USERFORM_ERROR_PASSWORD_LENGTH_TOO_SHORT, pw);
            Utilities.ValidatePairDetailed(false, "", "longenough", "different", out pw, out _, out string repeat);
            Assert.Equal("", pw);
            Assert.Equal(LocalizationLookup.USERFORM_ERROR_NO_MATCH, repeat);
        }

        [Fact]
        public void AddressListsAreCutAtTheirMarkers()
        {
            Assert.Equal("a;b;", Utilities.TrimSegments("a?x;b;"));
            Assert.Equal("h1", Utilities.FirstAddress("h1|p;h2"));
        }

        [Fact]
        public void OnlyAnUnactivatedTrialCountsDownAndAnEmptyKeyIsNoKey()
        {
            var data = new LicenseData { Kind = LicenseKind.Trial, Key = "", Count = 5 };
            Assert.Equal(string.Empty, new LicenseInfo(data, 0, 0u, isActivated: true).GetRemainingText());
            Assert.Equal(string.Empty, new LicenseInfo(LicenseKind.Standard, "K", 5, 0, 0u, false).GetRemainingText());
            Assert.False(new LicenseInfo(data, 0, 0u, true).HasKey());
        }
    }
}
