using System;
using System.Threading;
using Xunit;

namespace ControlCenter.Tests
{
    // ApplicationLifecycle's state is the process's; the tests of this class run one after another.
    public class HostTests
    {
        [Fact]
        public void ASecondStartFindsTheFirstAndSignalsIt()
        {
            Guid key = Guid.NewGuid();
            var activated = new ManualResetEventSlim();
            SynchronizationContext saved = SynchronizationContext.Current;
            // without a context the handler runs on the pool thread that sees the signal
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                Assert.False(ApplicationLifecycle.IsAnotherInstanceRunning(key));
                ApplicationLifecycle.RegisterActivationHandler((sender, args) => activated.Set());
                Assert.True(ApplicationLifecycle.IsAnotherInstanceRunning(key));
                Assert.True(activated.Wait(10000));
                Assert.False(ApplicationLifecycle.IsAnotherInstanceRunning(Guid.NewGuid()));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
                ApplicationLifecycle.Release();
            }
        }

        [Fact]
        public void AfterReleaseANewStartFindsNone()
        {
            Guid key = Guid.NewGuid();
            try
            {
                Assert.False(ApplicationLifecycle.IsAnotherInstanceRunning(key));
                ApplicationLifecycle.Release();
                Assert.False(ApplicationLifecycle.IsAnotherInstanceRunning(key));
                Assert.True(ApplicationLifecycle.IsAnotherInstanceRunning(key));
            }
            finally
            {
                ApplicationLifecycle.Release();
            }
        }
    }
}
