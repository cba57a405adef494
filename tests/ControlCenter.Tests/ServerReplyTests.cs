using System;
using Xunit;

namespace ControlCenter.Tests
{
    public class ServerReplyTests
    {
        [Fact]
        public void AnAccountUpdateReplyComesBackAsTheDispatcherReadsIt()
        {
            var reply = new AccountUpdateResponse
            {
                AccountId = 17,
                Result = AccountUpdateResult.Success,
                EmailChanged = true,
                Email = "ann@example.org",
                ExpirationChanged = true,
                ExpirationTime = new DateTime(2025, 6, 30, 12, 0, 0),
                Phone = "555",
                CanReceiveAssistance = true,
            };

            var back = Serializer.Deserialize<AccountUpdateResponse>(Serializer.Serialize(reply, false));

            Assert.Equal(17, back.AccountId);
            Assert.Equal(AccountUpdateResult.Success, back.Result);
            Assert.True(back.EmailChanged);
            Assert.Equal("ann@example.org", back.Email);
            Assert.Equal(reply.ExpirationTime, back.ExpirationTime);
            Assert.Equal("555", back.Phone);
            Assert.False(back.PhoneChanged);
            Assert.True(back.CanReceiveAssistance);
        }
    }
}
