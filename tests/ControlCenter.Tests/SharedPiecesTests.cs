using System.Collections.Generic;
using Xunit;

namespace ControlCenter.Tests
{
    /// <summary>Tests of the commands, converters and helpers that many screens share.</summary>
    public class SharedPiecesTests
    {
        [Fact]
        public void RelayCommandRunsOnlyWhatItsPredicateAllows()
        {
            var seen = new List<object>();
            var guarded = new RelayCommand(p => seen.Add(p), p => p is int);
            var open = new RelayCommand(p => seen.Add(p));

            Assert.True(guarded.CanExecute(3));
            Assert.False(guarded.CanExecute("x"));
            Assert.True(open.CanExecute(null));
            guarded.Execute(3);
            open.Execute("y");
            Assert.Equal(new object[] { 3, "y" }, seen);
        }

        [Fact]
        public void AddressBoxesConvertIpAndMacBothWays()
        {
            Assert.Equal(0xC0A80102u, FeatureFlags.IpToUInt32("192.168.1.2"));
            Assert.Equal("10.0.255.7", FeatureFlags.UInt32ToIp(FeatureFlags.IpToUInt32("10.0.255.7")));
            Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0xFF }, FeatureFlags.MacFromHex("001a2B3c4dff"));
            Assert.Equal("001a2b3c4dff", FeatureFlags.MacToHex(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0xFF }));
            Assert.Null(FeatureFlags.MacFromHex("001a2"));
            Assert.Null(FeatureFlags.MacFromHex("zz1a2b3c4d5e"));
        }

        [Fact]
        public void KeysTypeTheirDigitsLettersAndDot()
        {
            Assert.Equal('7', KeyCharConverter.ToChar(System.Windows.Input.Key.D7));
            Assert.Equal('3', KeyCharConverter.ToChar(System.Windows.Input.Key.NumPad3));
            Assert.Equal('f', KeyCharConverter.ToChar(System.Windows.Input.Key.F));
            Assert.Equal('.', KeyCharConverter.ToChar(System.Windows.Input.Key.OemPeriod));
            Assert.Equal('.', KeyCharConverter.ToChar(System.Windows.Input.Key.Decimal));
            Assert.Equal('\0', KeyCharConverter.ToChar(System.Windows.Input.Key.Back));
        }
    }
}
