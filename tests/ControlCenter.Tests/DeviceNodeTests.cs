using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ControlCenter.Tests
{
    public class DeviceNodeTests
    {
        [Fact]
        public void APermissionListComesBackWithItsEntriesAndTheIdsANewEntryKeeps()
        {
            var sheet = new Sheet
            {
                Items = new List<AccessEntryData>
                {
                    new AccessEntryData { HDomainObjectID = 12, Mhuserid = 5, Caption = "ann", AllowPermissionMask = 8200 },
                    new AccessEntryData { HDomainObjectID = 13, Mhgroupid = 2, Caption = "Operators", Inheres = true },
                },
                Row = 40,
                Column = 7,
            };

            var back = Serializer.Deserialize<Sheet>(Serializer.Serialize(sheet, false));

            Assert.Equal(new[] { 12, 13 }, back.Items.Select(item => item.HDomainObjectID));
            Assert.Equal(8200, back.Items[0].AllowPermissionMask);
            Assert.Equal("Operators", back.Items[1].Caption);
            Assert.True(back.Items[1].Inheres);
            Assert.Equal(40, back.Row);
            Assert.Equal(7, back.Column);
        }

        [Fact]
        public void AFramesEtherTypeAndProtocolReadAsTheRuleEditorsChoices()
        {
            byte[] lldp = new byte[60];
            lldp[12] = 0x88;
            lldp[13] = 0xCC;
            byte[] sctp = new byte[60];
            sctp[12] = 0x08;
            sctp[13] = 0x00;
            sctp[14] = 0x45;
            sctp[23] = 132;

            Assert.Equal(MacAddressFormatter.EthernetType.LLDP, MacAddressFormatter.GetEthernetType(lldp, 0, lldp.Length));
            Assert.Equal(MacAddressFormatter.IPProtocolType.SCTP, MacAddressFormatter.GetIPProtocol(sctp, 0, sctp.Length));
        }
    }
}
