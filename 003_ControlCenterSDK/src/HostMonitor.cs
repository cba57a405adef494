/*
 * Probes a list of base addresses at the same time and hands one result per address to the
 * subscribed handlers. The constructor builds one HostProbe per address. Start queues a worker
 * that launches each probe's request on its own pool item. It then polls every probe every 10 ms
 * until all report done or disposal sets onFinished. Dispose sets that flag, waits for the worker
 * to clear onRequestRunning, and only then disposes the probes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

internal sealed class HostMonitor : IDisposable
{
	internal delegate void CompletedHandler(HostMonitor sender, List<HostResult> results);

	private readonly List<HostProbe> endPoints;

	private CompletedHandler completedHandler;

	/// <summary>
	/// Set only by disposal; it stops the polling loop and suppresses the completion callback.
	/// </summary>
	private bool onFinished;

	private bool onRequestRunning;

	private bool disposed;

	public int Interval = 10;

	public bool UseSsl = true;

	public int Port = 443;

	public HostMonitor(List<string> baseAdresses, bool useSsl, int usePort)
	{
		Port = usePort;
		endPoints = new List<HostProbe>();
		UseSsl = useSsl;
		foreach (string baseAdress in baseAdresses)
		{
			endPoints.Add(new HostProbe(baseAdress, this));
		}
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddCompleted(CompletedHandler handler)
	{
		// Synchronized on the instance, so a concurrent add and remove cannot overwrite each
		// other.
		completedHandler = (CompletedHandler)Delegate.Combine(completedHandler, handler);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveCompleted(CompletedHandler handler)
	{
		completedHandler = (CompletedHandler)Delegate.Remove(completedHandler, handler);
	}

	public void Start()
	{
		ThreadPool.QueueUserWorkItem(ThreadWorkerForRequests);
	}

	public void Dispose()
	{
		ReleaseResources(disposeManaged: true);
		GC.SuppressFinalize(this);
	}

	private void ReleaseResources(bool disposeManaged)
	{
		if (!disposed && disposeManaged)
		{
			onFinished = true;
			// The worker clears the flag in its finally block, so this wait ends even if the
			// worker throws.
			while (onRequestRunning)
			{
				Thread.Sleep(5);
			}
			foreach (HostProbe endPoint in endPoints)
			{
				endPoint.Dispose();
			}
		}
		disposed = true;
	}

	private void ThreadWorkerForRequests(object state)
	{
		try
		{
			onRequestRunning = true;
			foreach (HostProbe item in endPoints.ToList())
			{
				ThreadPool.QueueUserWorkItem(delegate
				{
					item.StartRequest();
				});
			}
			while (!onFinished)
			{
				int timeout = AppInfo.GetRequestTimeout();
				bool flag = true;
				foreach (HostProbe endPoint in endPoints)
				{
					// Every probe is polled on each pass, even after one returns false.
					if (!endPoint.ExecuteRequest(timeout))
					{
						flag = false;
					}
				}
				if (flag)
				{
					break;
				}
				Thread.Sleep(10);
			}
			if (completedHandler != null && !onFinished)
			{
				List<HostResult> list = new List<HostResult>();
				foreach (HostProbe endPoint2 in endPoints)
				{
					endPoint2.EndRequest();
					list.Add(endPoint2.GetPackageResult());
				}
				// Cleared before the handler runs, so a handler that calls Dispose on this thread
				// does not wait forever on its own flag.
				onRequestRunning = false;
				completedHandler(this, list);
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			onRequestRunning = false;
		}
	}
}
