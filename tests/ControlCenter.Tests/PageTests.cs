using System;
using App.Views;
using Xunit;

namespace ControlCenter.Tests
{
    public class PageTests
    {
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
        [Fact]
        public void TheOperationLogQueryCarriesTheFiltersForAnyAuthorAndTargetUpToTheEndOfTheLastDay()
        {
            var log = new DomainOperationLogViewModel
            {
                AuthorName = "ann",
                TargetType = AuditTargetType.Folder,
                TargetName = "sales",
                Operation = AuditActionType.RenameFolder,
                Result = AuditResult.Failure,
                FromDate = new DateTime(2025, 3, 1),
                ToDate = new DateTime(2025, 3, 2),
            };

            DomainOperationLogFilter query = log.BuildQuery();

            Assert.Equal("ann", query.AuthorName);
            Assert.Equal(-1, query.AuthorId);
            Assert.Equal(AuditTargetType.Folder, query.TargetType);
            Assert.Equal("sales", query.TargetName);
            Assert.Equal(-1, query.TargetId);
            Assert.Equal(AuditActionType.RenameFolder, query.Operation);
            Assert.Equal(AuditResult.Failure, query.Result);
            Assert.Equal(new DateTime(2025, 3, 1), query.StartTimestamp.Moment);
            Assert.Equal(new DateTime(2025, 3, 2, 23, 59, 59), query.EndTimestamp.Moment);
            Assert.Equal(string.Empty, new DomainOperationLogViewModel().BuildQuery().AuthorName);
        }

        [Fact]
        public void ARowsHistoriesAskForItsTargetByAnyAuthorAndForItsAuthorOnAnyTarget()
        {
            var log = new DomainOperationLogViewModel
            {
                SelectedDomainOperationLog = new DomainOperationLog
                {
                    AuthorId = 5,
                    TargetId = 9,
                    TargetType = new TargetTypeEntry(AuditTargetType.Machine, "Machine"),
                },
            };

            DomainOperationLogFilter target = log.TargetHistoryQuery();
            DomainOperationLogFilter author = log.AuthorHistoryQuery();

            Assert.Equal(-1, target.AuthorId);
            Assert.Equal(9, target.TargetId);
            Assert.Equal(AuditTargetType.Machine, target.TargetType);
            Assert.Equal(AuditActionType.All, target.Operation);
            Assert.Equal(DateTimeOffset.MinValue.DateTime, target.StartTimestamp.Moment);
            Assert.Equal(5, author.AuthorId);
            Assert.Equal(-1, author.TargetId);
            Assert.Equal(AuditTargetType.User, author.TargetType);
        }
    }
}
