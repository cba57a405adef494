using System.Collections.Generic;
using Xunit;

namespace ControlCenter.Tests
{
    public class RemoteUsbTests
    {
        // A listed device (UsbPortItem) can't be built here, since its labels are hidden strings, so the
        // port list is read as the page reads it, up to the mapper.
        [Fact]
        public void ThePortListFromTheDeviceIsReadWithEachPortsKeysDeviceClassAndState()
        {
            var printer = new Section { Header = new SectionHeader { hjv = "1-2", hjw = "hub 3" }, Title = "Printer", Count = 7 };
            var stick = new Section { Header = new SectionHeader { hjv = "1-4", hjw = "hub 3" }, Title = "Stick", Count = 8 };
            var reply = new PortListReply
            {
                Ports = new List<Package>
                {
                    new Package { Header = printer, Body = PortConnectionStatus.Connected },
                    new Package { Header = stick, Body = PortConnectionStatus.Unavailable },
                },
            };

            var back = Serializer.Deserialize<PortListReply>(Serializer.Serialize(reply, false));

            Assert.Equal(2, back.Ports.Count);
            Assert.Equal("1-2", back.Ports[0].Header.Header.Port);
            Assert.Equal("hub 3", back.Ports[0].Header.Header.ControllerOrHub);
            Assert.Equal("Printer", back.Ports[0].Header.Title);
            Assert.Equal(7, back.Ports[0].Header.Count);
            Assert.Equal(PortConnectionStatus.Unavailable, back.Ports[1].Body);
        }
    }
}
