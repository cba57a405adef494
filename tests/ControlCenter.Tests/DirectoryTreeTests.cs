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
    }
}
