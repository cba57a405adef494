using Xunit;

namespace ControlCenter.Tests
{
    // The checks the password change dialog's boxes apply (App.Firewall.PasswordChangeView.Validate: current,
    // new and repeated password), through 003's Utilities.ValidatePairDetailed.
    public class PasswordChangeTests
    {
        [Fact]
        public void EmptyBoxesAreNotValidAndShowNoError()
        {
            Assert.False(Utilities.ValidatePairDetailed(true, "", "", "", out string pw, out string current, out string repeat));
            Assert.Equal("", pw + current + repeat);
        }

        [Fact]
        public void ABlankCurrentPasswordIsRefusedWhenRequired()
        {
            Assert.False(Utilities.ValidatePairDetailed(true, " ", "longenough", "longenough", out string pw, out string current, out _));
            Assert.Equal(LocalizationLookup.USERFORM_ERROR_INVALID_USER_NAME_INPUT, current);
            Assert.Equal("", pw);
        }

        [Fact]
        public void ANewPasswordShorterThanEightOrOfSpacesIsRefused()
        {
            Assert.False(Utilities.ValidatePairDetailed(false, "", "short", "short", out string pw, out _, out _));
            Assert.Equal(LocalizationLookup.USERFORM_ERROR_PASSWORD_LENGTH_TOO_SHORT, pw);
            Assert.False(Utilities.ValidatePairDetailed(false, "", "          ", "          ", out pw, out _, out _));
            Assert.Equal(LocalizationLookup.USERFORM_ERROR_PASSWORD_LENGTH_TOO_SHORT, pw);
        }

        [Fact]
        public void OkIsOnlyOnceTheNewPasswordIsRepeatedTheSame()
        {
            Assert.False(Utilities.ValidatePairDetailed(false, "", "longenough", "longenougH", out string pw, out _, out string repeat));
            Assert.Equal(LocalizationLookup.USERFORM_ERROR_NO_MATCH, repeat);
            Assert.Equal("", pw);
            Assert.True(Utilities.ValidatePairDetailed(false, "", "longenough", "longenough", out _, out _, out repeat));
            Assert.Equal("", repeat);
        }
    }
}
