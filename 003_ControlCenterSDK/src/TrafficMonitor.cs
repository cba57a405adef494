/*
 * Counts sent and received bytes and feeds each packet to the per-address and per-protocol
 * statistics. Every 4 seconds a timer publishes averaged rates. RecordPacket and the timer tick
 * share SyncRoot. The tick passes the window's totals to both statistics objects, sets the
 * formatted rate properties (which raises PropertyChanged), then zeroes everything for the next
 * window. The timer runs from construction until Dispose.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Timer = System.Timers.Timer;

internal sealed class TrafficMonitor : INotifyPropertyChanged, IDisposable
{
	private AddressTrafficViewModel addressStats;

	private ProtocolStatistics protocolStats;

	private string trafficSend;

	private string trafficReceive;

	/// <summary>
	/// Byte totals for the current 4-second window; the tick zeroes them.
	/// </summary>
	private int bytesSend;

	private int bytesRecived;

	private Timer aggregationBench;

	private bool disposed;

	private readonly object SyncRoot = new object();

	public event PropertyChangedEventHandler PropertyChanged;

	public AddressTrafficViewModel AddressMap
	{
		get
		{
			return addressStats;
		}
		set
		{
			addressStats = value;
		}
	}

	public ProtocolStatistics ProtocolMap
	{
		get
		{
			return protocolStats;
		}
		set
		{
			protocolStats = value;
		}
	}

	public string TrafficSend
	{
		get
		{
			return trafficSend;
		}
		set
		{
			trafficSend = value;
			RaisePropertyChanged("TrafficSend");
		}
	}

	public string TrafficReceive
	{
		get
		{
			return trafficReceive;
		}
		set
		{
			trafficReceive = value;
			RaisePropertyChanged("TrafficReceive");
		}
	}

	public TrafficMonitor()
	{
		AddressMap = new AddressTrafficViewModel(5, 4);
		ProtocolMap = new ProtocolStatistics(5, 4);
		// System.Timers.Timer raises Elapsed on a pool thread, so PropertyChanged subscribers run
		// there and not on a UI thread.
		aggregationBench = new Timer(4000.0);
		aggregationBench.AutoReset = true;
		aggregationBench.Elapsed += trafficAggregationBench_Tick;
		aggregationBench.Start();
	}

	public void RecordPacket(byte[] p, int offset, int length, PacketCountMode type)
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			AddressMap.RecordPacket(p, offset, length, type);
			ProtocolMap.AddPacket(p, offset, length, type);
			if (type == PacketCountMode.Received)
			{
				bytesRecived += length;
				// The early return still runs the finally block, so the lock is released.
				return;
			}
			bytesSend += length;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	private void trafficAggregationBench_Tick(object sender, EventArgs e)
	{
		object syncRoot = SyncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			AddressMap.RefreshAddressMap(bytesSend, bytesRecived);
			ProtocolMap.RebuildTopProtocols(bytesSend, bytesRecived);
			// Divides by 4 to match the 4-second window: 20000 bytes gives 5000 per second, using
			// integer division. The setters raise PropertyChanged while the lock is held.
			TrafficReceive = MacAddressFormatter.FormatSpeed(bytesRecived / 4);
			TrafficSend = MacAddressFormatter.FormatSpeed(bytesSend / 4);
			// Zeroing inside the same lock means a packet recorded during the tick waits and
			// counts toward the next window.
			bytesSend = 0;
			bytesRecived = 0;
			AddressMap.ClearTraffic();
			ProtocolMap.Reset();
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	private void RaisePropertyChanged(string info)
	{
		PropertyChangedEventHandler handler = PropertyChanged;
		if (handler != null)
		{
			handler(this, new PropertyChangedEventArgs(info));
		}
	}

	public void Dispose()
	{
		ReleaseTimer(disposeManaged: true);
		GC.SuppressFinalize(this);
	}

	private void ReleaseTimer(bool disposeManaged)
	{
		if (!disposed && disposeManaged && aggregationBench != null)
		{
			// Unsubscribes before stopping, so later ticks do not reach this instance.
			aggregationBench.Elapsed -= trafficAggregationBench_Tick;
			aggregationBench.Stop();
			aggregationBench.Dispose();
			aggregationBench = null;
		}
		disposed = true;
	}
}
