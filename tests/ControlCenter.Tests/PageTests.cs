using System;
using App.Views;
using Xunit;

namespace ControlCenter.Tests
{
    public class PageTests
    {
        [Fact]
        public void AConnectionRowGivesTheSessionLengthInWholeHoursThenMinutesAndSeconds()
        {
            var start = new DateTimeOffset(2024, 3, 4, 10, 0, 0, TimeSpan.FromHours(1));
            var row = new ConnectionInfo
            {
                ConnectionTime = start,
                DisconnectionTime = start.AddDays(1).AddHours(2).AddMinutes(5).AddSeconds(9),
            };

            Assert.Equal(26, row.ConnectionSpanTotalHours);
            Assert.Equal(5, row.ConnectionSpan.Minutes);
            Assert.Equal(9, row.ConnectionSpan.Seconds);
        }

        [Fact]
        public void ARecoveryRequestIsReadyOnlyWithTheFieldsItsActionNeeds()
        {
            var request = new RecoveryViewModel(new RecoveryService(null));

            request.RequestedAction = AccountRecoveryType.RecoverDomainUsername;
            request.EMail = "Ann <ann@example.com>";
            Assert.False(request.UserInfoValidated);
            request.EMail = "ann@example.com";
            Assert.True(request.UserInfoValidated);

            request.RequestedAction = AccountRecoveryType.ResetTwoFactor;
            request.DomainName = "acme";
            request.Username = "ann";
            Assert.False(request.UserInfoValidated);
            request.Password = "secret";
            Assert.True(request.UserInfoValidated);
        }

        [Fact]
        public void TheOperationLogFiltersOfferAllFirstAndResetToIt()
        {
            var log = new DomainOperationLogViewModel();

            Assert.Equal(AuditTargetType.All, log.TargetTypeEntries[0].Type);
            Assert.Equal(AuditActionType.All, log.OperationEntries[0].Type);
            Assert.Equal(AuditResult.All, log.ResultEntries[0].Type);
            Assert.DoesNotContain(log.TargetTypeEntries, entry => entry.Type == AuditTargetType.NoValue);
            Assert.DoesNotContain(log.OperationEntries, entry => entry.Type == AuditActionType.NoValue);
            Assert.DoesNotContain(log.ResultEntries, entry => entry.Type == AuditResult.NoValue);

            log.Operation = AuditActionType.Login;
            log.TargetName = "ann";
            log.FromDate = DateTime.Today.AddDays(-7);
            log.ResetFilters();
            Assert.Equal(AuditActionType.All, log.Operation);
            Assert.Equal(string.Empty, log.TargetName);
            Assert.Equal(DateTime.Today, log.FromDate);
        }
    }
}
