using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ControlCenter.Tests
{
    /// <summary>
    /// The hub's answers that change the directory tree, read as its dispatcher reads them. The hub and the
    /// tree's nodes hold ListCollectionViews (PresentationFramework, which Mono lacks), so their handlers do
    /// not run here; what each handler takes from its answer does.
    /// </summary>
    public class TreeReplyTests
    {
        private static T ReadBack<T>(T reply) => Serializer.Deserialize<T>(Serializer.Serialize(reply, false));

        [Fact]
        public void TheFolderRequestAnswerGivesTheFolderTheListOfPoliciesItCanImport()
        {
            var back = ReadBack(new FolderRequestResponse
            {
                Result = 1,
                FolderId = 7,
                Policies = new List<FirewallNodeInfo> { new FirewallNodeInfo { Id = 3, FolderId = 1, Name = "Office" }, new FirewallNodeInfo { Id = 4, FolderId = 7, Name = "Lab" } },
            });

            Assert.Equal(7, back.FolderId);
            Assert.Equal(new[] { 3, 4 }, back.Policies.Select(policy => policy.Id));
            Assert.Equal("Lab", back.Policies[1].Name);
        }

        [Fact]
        public void AMoveAnswerNamesTheDeviceAndTheFoldersItLeavesAndEnters()
        {
            var back = ReadBack(new MoveComputerResponse { Result = 1, DeviceId = 40, SourceFolderId = 7, TargetFolderId = 9 });

            Assert.Equal(1, back.Result);
            Assert.Equal(40, back.DeviceId);
            Assert.Equal(7, back.SourceFolderId);
            Assert.Equal(9, back.TargetFolderId);
        }

        [Fact]
        public void TheRoutingRuleListAnswerNamesTheDeviceAndEachRuleWithItsSubnetMaskAndGateway()
        {
            var back = ReadBack(new RoutingSource
            {
                fer = 40,
                fes = new List<RouteDefinition> { new RouteDefinition { hqz = 5, hra = "192.168.10.0", hrb = "255.255.255.0", hrc = "10.0.0.1" }, new RouteDefinition { hqz = 6, hra = "172.16.0.0" } },
            });

            Assert.Equal(40, back.fer);
            Assert.Equal(new[] { 5, 6 }, back.fes.Select(route => route.hqz));
            Assert.Equal("255.255.255.0", back.fes[0].hrb);
            Assert.Equal("10.0.0.1", back.fes[0].hrc);
            Assert.Equal("172.16.0.0", back.fes[1].hra);
        }

        [Fact]
        public void AnAddRuleAnswerCarriesTheSavedRuleWithItsPolicyAndIdOrTheLimitThatRefusedIt()
        {
            var saved = ReadBack(new AddFirewallRuleResponse
            {
                Result = 1,
                Rule = new EthernetFramePayload { ila = 12, ilc = new byte[] { 0, 1, 2, 3, 4, 5 }, ilo = 443 },
                RuleId = 88,
            });
            var refused = ReadBack(new AddFirewallRuleResponse { Result = 0, LimitReached = 1, Used = 20, Allowed = 20 });

            Assert.Equal(88, saved.RuleId);
            Assert.Equal(12, saved.Rule.RuleSetId);
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5 }, saved.Rule.MacAddress);
            Assert.Equal((ushort)443, saved.Rule.Port1);
            Assert.Equal(0, refused.Result);
            Assert.Equal(1, refused.LimitReached);
            Assert.Equal(20, refused.Allowed);
        }

        [Fact]
        public void TheUserTreeAnswerHoldsTheDomainFolderWithoutAParentAndWhatItHolds()
        {
            var back = ReadBack(new UserTreeResponse
            {
                Result = 1,
                UserId = 5,
                Tree = new DeviceChangeArgs
                {
                    Entries = new List<DeviceEntry> { new DeviceEntry { fwe = 2, fwf = "Plant", fwg = 1 }, new DeviceEntry { fwe = 1, fwf = "acme", fwg = 0 } },
                    Devices = new List<DeviceRecord>(),
                    Groups = new List<GroupAssignment> { new GroupAssignment { dqz = 9, FolderId = 2, drb = "Operators" } },
                    Users = new List<UserInfo>(),
                    FirewallNodes = new List<FirewallNodeInfo>(),
                },
            });

            Assert.Equal(5, back.UserId);
            Assert.Equal(1, back.Tree.Entries.Single(entry => entry.fwg == 0).fwe);
            Assert.Equal("Operators", back.Tree.Groups.Single().drb);
        }
    }
}
