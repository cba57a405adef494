using System;
using System.Collections.Generic;
using Xunit;

namespace ControlCenter.Tests
{
    public class DeviceWindowTests
    {
        private static PHMILogInfo Log(string name, PHMILogType type, DateTime lastModified)
        {
            return new PHMILogInfo { name = name, type = type, lastModified = lastModified };
        }

        [Fact]
        public void TheLogListFromTheDeviceIsSortedIntoItsThreeListsAndAnUnfinishedLogSaysSo()
        {
            var model = new LogExportViewModel(null);
            var written = new DateTime(2024, 5, 6, 7, 8, 9);

            model.HandleLogListResponse(new PHMILogListResponse
            {
                infoReturnCode = PageListError.Ok,
                historicalLogsInfo = new[]
                {
                    Log("alarms", PHMILogType.HistoricalLog, written),
                    Log("trend", PHMILogType.DataLogger, new DateTime(1, 1, 1)),
                    Log("vars", PHMILogType.VariableTrace, written),
                },
            });

            Assert.True(model.HasLoadedLists());
            Assert.False(model.Message);
            Assert.Equal("trend", Assert.Single(model.DataloggerList).Name);
            Assert.Equal("Logging not completed", model.DataloggerList[0].LastModified);
            Assert.Equal("alarms", Assert.Single(model.HistoricalLogList).Name);
            Assert.Equal(written.ToString(), model.HistoricalLogList[0].LastModified);
            Assert.Equal("vars", Assert.Single(model.VariableTraceList).Name);
        }

        [Fact]
        public void AnErrorAnswerLeavesEmptyListsAndNamesTheMissingLicence()
        {
            var model = new LogExportViewModel(null);

            model.HandleLogListResponse(new PHMILogListResponse { infoReturnCode = PageListError.ErrorNoHMILicense, historicalLogsInfo = new PHMILogInfo[0] });

            Assert.True(model.HasLoadedLists());
            Assert.Empty(model.DataloggerList);
            Assert.True(model.IsMessageAnError);
            Assert.Equal("The device has no HMI licence.", model.MessageString);
        }

        [Fact]
        public void AnErrorAnswerAfterAListTellsThePageTheListsAreEmptied()
        {
            var model = new LogExportViewModel(null);
            model.HandleLogListResponse(new PHMILogListResponse
            {
                infoReturnCode = PageListError.Ok,
                historicalLogsInfo = new[] { Log("trend", PHMILogType.DataLogger, new DateTime(2024, 5, 6)) },
            });
            var raised = new List<string>();
            model.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            model.HandleLogListResponse(new PHMILogListResponse { infoReturnCode = PageListError.ErrorNoHMILicense, historicalLogsInfo = new PHMILogInfo[0] });

            Assert.Empty(model.DataloggerList);
            Assert.Contains("DataloggerList", raised);
            Assert.Contains("HistoricalLogList", raised);
            Assert.Contains("VariableTraceList", raised);
        }

        [Fact]
        public void AnExportTheBusyDeviceRefusesSaysSo()
        {
            var model = new LogExportViewModel(null);

            model.HandleExportResponse(new Checkpoint { Snapshot = PageListError.ErrorBusy });

            Assert.True(model.IsMessageAnError);
            Assert.Equal("The device is busy and cannot export the logs.", model.MessageString);
        }
    }
}
