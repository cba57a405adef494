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
    }
}
