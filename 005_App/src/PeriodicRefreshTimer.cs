/*
 * Wraps a System.Timers.Timer that starts in the constructor and repeatedly invokes the supplied
 * action with the NetworkDataSource. The interval is taken from that source. Dispose stops and
 * frees the timer.
 */
using System;
using System.Timers;

internal sealed class PeriodicRefreshTimer : IDisposable
{
    public byte[] GetData()
    {
        return device.GetRandomData();
    }

    public PeriodicRefreshTimer(NetworkDataSource device, Action<NetworkDataSource> action)
    {
        this.device = device;
        timerAction = action;

        timer.AutoReset = true;
        // Elapsed is raised on a thread-pool thread, so the action does not run on the UI thread.
        timer.Elapsed += delegate
        {
            var action2 = timerAction;
            if (action2 != null)
            {
                action2(this.device);
            }
        };

        // GetTime is read as seconds, e.g. 30 becomes an interval of 30000 ms.
        timer.Interval = TimeSpan.FromSeconds(device.GetTime()).TotalMilliseconds;
        timer.Start();
    }

    protected void ReleaseTimer(bool disposing)
    {
        // The flag makes a second Dispose a no-op.
        if (!disposedValue)
        {
            if (disposing)
            {
                timer.Stop();
                timer.Dispose();
            }
            disposedValue = true;
        }
    }

    private NetworkDataSource device;

    private Action<NetworkDataSource> timerAction;

    private bool disposedValue = false;

    private System.Timers.Timer timer = new System.Timers.Timer();

    public void Dispose()
    {
        ReleaseTimer(true);
    }
}
