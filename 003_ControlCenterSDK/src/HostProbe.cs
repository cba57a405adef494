using System;
using System.Diagnostics;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// One host of a HostMonitor: connects to it on the monitor's port (with a TLS handshake when the
/// monitor uses SSL) and measures how long that takes.
/// </summary>
internal sealed class HostProbe : IDisposable
{
	private readonly string address;
	private readonly HostMonitor monitor;
	private readonly Stopwatch watch = new Stopwatch();
	private readonly ManualResetEvent done = new ManualResetEvent(false);
	private TcpClient client;
	private bool reachable;
	private bool timedOut;
	private string error;
	private long elapsedMs;

	public HostProbe(string address, HostMonitor monitor)
	{
		this.address = address;
		this.monitor = monitor;
	}

	/// <summary>Runs the probe to its end on the calling thread.</summary>
	public void StartRequest()
	{
		watch.Restart();
		try
		{
			client = new TcpClient();
			client.Connect(address, monitor.Port);
			if (monitor.UseSsl)
			{
				using (SslStream ssl = new SslStream(client.GetStream(), false))
				{
					ssl.AuthenticateAsClient(address);
				}
			}
			reachable = true;
		}
		catch (Exception ex)
		{
			error = ex.Message;
		}
		finally
		{
			watch.Stop();
			elapsedMs = watch.ElapsedMilliseconds;
			done.Set();
		}
	}

	/// <summary>True when the probe has finished or has run longer than timeout milliseconds.</summary>
	public bool ExecuteRequest(int timeout)
	{
		if (done.WaitOne(0))
			return true;
		if (watch.ElapsedMilliseconds > timeout)
		{
			timedOut = true;
			return true;
		}
		return false;
	}

	/// <summary>Closes the connection; a probe still running is cut off.</summary>
	public void EndRequest()
	{
		if (client != null)
			client.Close();
	}

	public HostResult GetPackageResult()
	{
		bool ok = reachable && !timedOut;
		return new HostResult(address, ok, ok ? elapsedMs : -1, timedOut ? "timeout" : error);
	}

	public void Dispose()
	{
		EndRequest();
		done.Close();
	}
}

/// <summary>The outcome of one host probe: the address, whether it answered and in how many ms.</summary>
internal sealed class HostResult
{
	public string Address { get; }
	public bool Reachable { get; }
	/// <summary>Milliseconds to connect (and handshake); -1 when the host did not answer.</summary>
	public long ResponseTime { get; }
	public string Error { get; }

	public HostResult(string address, bool reachable, long responseTime, string error)
	{
		Address = address;
		Reachable = reachable;
		ResponseTime = responseTime;
		Error = error;
	}
}
