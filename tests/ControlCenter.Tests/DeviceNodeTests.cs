using System.Collections.Generic;
using System.Linq;
using App.Firewall;
using Xunit;

namespace ControlCenter.Tests
{
    // A folder's or device's permission list (PermissionsView): the node makes an AccessEntry from each
    // item of the server's list (SyncPermissionsFromServer) and sorts them with PermissionsComparer. The
    // nodes hold ListCollectionViews, so the entries and their order are run here without them.
    public class DeviceNodeTests
    {
        [Fact]
        public void APermissionListShowsItsOwnEntriesFirstGroupsBeforeUsersThenByNameAndMarksTheInheritedOnes()
        {
            var sheet = new Sheet
            {
                Items = new List<AccessEntryData>
                {
                    new AccessEntryData { HDomainObjectID = 11, Mhuserid = 5, Caption = "zoe", Inheres = true },
                    new AccessEntryData { HDomainObjectID = 12, Mhuserid = 6, Caption = "ann" },
                    new AccessEntryData { HDomainObjectID = 13, Mhgroupid = 2, Caption = "Operators" },
                    new AccessEntryData { HDomainObjectID = 14, Mhgroupid = 3, Caption = "Admins", Inheres = true },
                },
                Row = 40,
                Column = 7,
            };
            var order = new PermissionsComparer();

            List<AccessEntry> rows = sheet.Items.Select(item => new AccessEntry(item, sheet.Row, sheet.Column, true, true)).ToList();
            rows.Sort((x, y) => order.Compare(x, y));

            Assert.Equal(new[] { "Operators", "ann", "Admins (inherited)", "zoe (inherited)" }, rows.Select(row => row.DisplayName));
            Assert.Equal(new[] { 13, 12, 14, 11 }, rows.Select(row => row.ObjectId));
        }
    }
}
