using System.Collections.Generic;
using System.Linq;
using App.Firewall;
using Xunit;

namespace ControlCenter.Tests
{
    public class DirectoryTreeTests
    {
        [Fact]
        public void APolicyAssociationListShowsTheItemsOwnEntriesFirstThenTheInheritedOnesEachByName()
        {
            var rows = new List<FirewallRule>
            {
                new FirewallRule(1) { UserGroupDisplay = "zoe", Inherited = true },
                new FirewallRule(2) { UserGroupDisplay = "Bob", Inherited = false },
                new FirewallRule(3) { UserGroupDisplay = "amy", Inherited = true },
                new FirewallRule(4) { UserGroupDisplay = "ann", Inherited = false },
            };
            var order = new FirewallPolicyAssociation_ByInheritedAndUsername_Comparer();

            rows.Sort((x, y) => order.Compare(x, y));

            Assert.Equal(new[] { 4, 2, 3, 1 }, rows.Select(row => row.ID));
        }

        [Fact]
        public void ADirectoryLoadComesBackAsTheHubsFolderUpdateReadsIt()
        {
            var load = new DeviceChangeArgs
            {
                Result = 1,
                FolderId = 7,
                ChangeMask = 5,
                Entries = new List<DeviceEntry> { new DeviceEntry { fwe = 7, fwf = "Plant", fwg = 1, fwh = 8200, fwi = true } },
                Devices = new List<DeviceRecord> { new DeviceRecord { DeviceId = 40, FolderId = 7, Name = "Press", Guid = new byte[] { 1, 2, 3 },
                    Licenses = new List<LicenseData>(), DomainRegistrationTime = new TimeWithOffset(), LastLoginTime = new TimeWithOffset(),
                    LastLogOffTime = new TimeWithOffset(), AssistanceRequestDate = new TimeWithOffset() } },
                Groups = new List<GroupAssignment> { new GroupAssignment { dqz = 9, FolderId = 7, drb = "Operators" } },
                Users = new List<UserInfo>(),
                FirewallNodes = new List<FirewallNodeInfo> { new FirewallNodeInfo { Id = 3, FolderId = 7, Name = "Office" } },
            };

            var back = Serializer.Deserialize<DeviceChangeArgs>(Serializer.Serialize(load, false));

            Assert.Equal(1, back.Result);
            Assert.Equal(7, back.ikn);
            Assert.Equal(5, back.ChangeMask);
            Assert.Equal("Plant", back.Entries.Single().fwf);
            Assert.Equal(8200, back.Entries.Single().fwh);
            Assert.True(back.Entries.Single().fwi);
            Assert.Equal(40, back.Devices.Single().DeviceId);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.Devices.Single().Guid);
            Assert.Equal("Operators", back.Groups.Single().drb);
            Assert.Empty(back.Users);
            Assert.Equal("Office", back.FirewallNodes.Single().Name);
        }
    }
}
