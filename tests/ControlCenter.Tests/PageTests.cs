using System;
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
    }
}
