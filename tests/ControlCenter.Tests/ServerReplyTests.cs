using System;
using System.Collections.Generic;
using Xunit;

namespace ControlCenter.Tests
{
    public class ServerReplyTests
    {
        [Fact]
        public void TheEventsLoggedForAConnectionAreListedOnTheDetailsPage()
        {
            var reply = new StatusUpdate
            {
                Events = new List<ConnectionEventRecord>
                {
                    new ConnectionEventRecord
                    {
                        ConnectionID = 4,
                        DomainID = 2,
                        Timestamp = new TimeWithOffset(new DateTime(2025, 3, 1, 8, 30, 0), TimeSpan.FromHours(2)),
                        Description = "opened",
                    },
                },
            };
            var page = new App.Views.ConnectionLogViewModel();

            page.HandleLogsResponse(Serializer.Deserialize<StatusUpdate>(Serializer.Serialize(reply, false)).GetEvents());

            ConnectionEvent listed = Assert.Single(page.ConnectionEvents);
            Assert.Equal(4, listed.ConnectionID);
            Assert.Equal(2, listed.DomainID);
            Assert.Equal(new DateTimeOffset(2025, 3, 1, 8, 30, 0, TimeSpan.FromHours(2)), listed.Timestamp);
            Assert.Equal(TimeSpan.FromHours(2), listed.Timestamp.Offset);
            Assert.Equal("opened", listed.Description);
        }
        [Fact]
        public void AnOperationLogAnswerIsListedWithItsNamesIdsTextsAndDescription()
        {
            var reply = new DomainOperationLogsResponse
            {
                Result = ResponseStatus.Success,
                Logs = new List<DomainOperationLogEntry>
                {
                    new DomainOperationLogEntry
                    {
                        TargetRef = App.Views.AuditActionType.RenameFolder,
                        OwnerRef = App.Views.AuditTargetType.Folder,
                        SourceRef = App.Views.AuditResult.Success,
                        Tags = new List<string> { "ann", "sales", "north" },
                        Start = 5,
                        End = 9,
                        Route = new TimeWithOffset(new DateTime(2025, 3, 1, 8, 30, 0), TimeSpan.FromHours(2)),
                        Count = 31,
                    },
                },
                DescriptionMessages = new List<DescriptionMessage>
                {
                    new DescriptionMessage { ModuleCode = 31, Text = "{0} renamed {1} to {2}" },
                },
            };
            var log = new DomainOperationLogViewModel();

            log.ListLogs(Serializer.Decode<DomainOperationLogsResponse>(Serializer.Serialize(reply, false)));

            DomainOperationLog row = Assert.Single(log.DomainOperationLogsList);
            Assert.Equal("ann", row.AuthorName);
            Assert.Equal(5, row.AuthorId);
            Assert.Equal("sales", row.TargetName);
            Assert.Equal(9, row.TargetId);
            Assert.Equal(App.Views.AuditTargetType.Folder, row.TargetType.Type);
            Assert.Equal(App.Views.AuditActionType.RenameFolder, row.Operation.Type);
            Assert.Equal(App.Views.AuditResult.Success, row.Result.Type);
            Assert.Equal(new DateTimeOffset(2025, 3, 1, 8, 30, 0, TimeSpan.FromHours(2)), row.Time);
            Assert.Equal("ann renamed sales to north", row.Description);
        }
    }
}
