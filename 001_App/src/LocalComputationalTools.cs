/*
 * Calls a callback with a stored RefreshSource on every tick of a repeating timer whose period
 * comes from that source in seconds; Dispose stops and releases the timer once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class RefreshTimer : IDisposable
{
	private RefreshSource _source;

	private Action<RefreshSource> _action;

	private System.Timers.Timer _timer = new System.Timers.Timer();

	private bool disposed;

	public RefreshTimer(RefreshSource source, Action<RefreshSource> action)
	{
		_source = source;
		_action = action;
		_timer.AutoReset = true;
		_timer.Elapsed += delegate
		{
			if (_action != null)
			{
				_action(_source);
			}
		};
		// Seconds become milliseconds here, so a value of 30 gives an interval of 30000 ms.
		_timer.Interval = TimeSpan.FromSeconds(source.gqh()).TotalMilliseconds;
		_timer.Start();
	}

	public byte[] GetBytes()
	{
		return _source.gqf();
	}

	protected void ReleaseResources(bool disposing)
	{
		if (!disposed)
		{
			if (disposing)
			{
				_timer.Stop();
				_timer.Dispose();
			}
			disposed = true;
		}
	}

	public void Dispose()
	{
		ReleaseResources(disposing: true);
	}
}
