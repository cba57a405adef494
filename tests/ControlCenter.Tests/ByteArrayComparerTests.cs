using Xunit;

namespace ControlCenter.Tests
{
    public class ByteArrayComparerTests
    {
        [Fact]
        public void EqualContentsCompareEqualWithTheSameHash()
        {
            var comparer = new ByteArrayComparer();
            byte[] a = { 1, 2, 3 }, b = { 1, 2, 3 }, c = { 1, 2, 4 };
            Assert.True(comparer.Equals(a, b));
            Assert.Equal(comparer.GetHashCode(a), comparer.GetHashCode(b));
            Assert.False(comparer.Equals(a, c));
        }
    }
}
