/*
 * Collects network traffic in four-second windows. RecordTraffic adds each packet to a per-address
 * model, a per-protocol model and a byte counter under one lock. A dispatcher timer, started in
 * the constructor, hands each window's totals to both models, publishes per-second rates through
 * TrafficSend and TrafficReceive, then zeroes the counters and clears the models. Dispose detaches
 * and stops the timer.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

internal sealed class TrafficMonitor : INotifyPropertyChanged, System.IDisposable
{
    /// <summary>
    /// Guards both counters and both models, so a packet recorded from another thread falls wholly
    /// in one window, not between the snapshot and the reset.
    /// </summary>
    private readonly object syncRoot = new object();

    private AddressTrafficViewModel addressMap;
    private ProtocolStatistics protocolMap;
    private string trafficSend;
    private string trafficReceive;
    /// <summary>
    /// Bytes counted since the last tick; as int, more than int.MaxValue bytes in one window wraps
    /// in the default unchecked context.
    /// </summary>
    private int sentBytes;
    private int receivedBytes;
    private bool disposed;

    private PropertyChangedEventHandler propertyChanged;

    private System.Windows.Threading.DispatcherTimer timer;
    public TrafficMonitor()
    {
        this.AddressMap = new AddressTrafficViewModel(5, 4);
        this.ProtocolMap = new ProtocolStatistics(5, 4);

        this.timer = new System.Windows.Threading.DispatcherTimer();
        // The four-second interval matches the divisor 4 in OnTimerTick; changing one without the
        // other skews the published rates.
        this.timer.Interval = new TimeSpan(0, 0, 4);
        this.timer.Tick += this.OnTimerTick;
        // Ticks start at construction and repeat until Dispose, on the dispatcher of the
        // constructing thread.
        this.timer.Start();
    }

    /// <summary>
    /// Unlike the rate properties, the model setters raise no change notification.
    /// </summary>
    public AddressTrafficViewModel AddressMap
    {
        get
        {
            return this.addressMap;
        }
        set
        {
            this.addressMap = value;
        }
    }

    public ProtocolStatistics ProtocolMap
    {
        get
        {
            return this.protocolMap;
        }
        set
        {
            this.protocolMap = value;
        }
    }

    public string TrafficSend
    {
        get
        {
            return this.trafficSend;
        }
        set
        {
            this.trafficSend = value;
            this.RaisePropertyChanged(ResourceStrings.GetString(739839955));
        }
    }

    public string TrafficReceive
    {
        get
        {
            return this.trafficReceive;
        }
        set
        {
            this.trafficReceive = value;
            this.RaisePropertyChanged(ResourceStrings.GetString(739839937));
        }
    }

    /// <summary>
    /// Received adds length to receivedBytes; any other mode adds it to sentBytes.
    /// </summary>
    public void RecordTraffic(byte[] data, int LocalPort, int length, PacketCountMode packet)
    {
        lock (this.syncRoot)
        {
            this.AddressMap.RecordPacket(data, LocalPort, length, packet);
            this.ProtocolMap.AddPacket(data, LocalPort, length, packet);

            if (packet == PacketCountMode.Received)
                this.receivedBytes += length;
            else
                this.sentBytes += length;
        }
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        lock (this.syncRoot)
        {
            // The models receive the window totals before the counters are zeroed below.
            this.AddressMap.RefreshAddressMap(this.sentBytes, this.receivedBytes);
            this.ProtocolMap.RebuildTopProtocols(this.sentBytes, this.receivedBytes);

            // Integer division gives bytes per second, truncated: 10,003 bytes received in a
            // window becomes 2,500.
            this.TrafficReceive = App.Views.MacAddressFormatter.FormatSpeed(this.receivedBytes / 4);
            this.TrafficSend = App.Views.MacAddressFormatter.FormatSpeed(this.sentBytes / 4);

            // Zeroing the counters and clearing both models starts the next window empty.
            this.sentBytes = 0;
            this.receivedBytes = 0;

            this.AddressMap.ClearTraffic();
            this.ProtocolMap.Reset();
        }
    }

    protected void RaisePropertyChanged(string name)
    {
        // Copying the delegate first keeps a concurrent unsubscribe from nulling it between the
        // check and the call.
        PropertyChangedEventHandler handler = this.propertyChanged;
        if (handler != null)
            handler.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public void Dispose()
    {
        this.DisposeCore(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// A second call does nothing; with disposing false the timer is left running but the object is
    /// still marked disposed.
    /// </summary>
    protected void DisposeCore(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing && (object)this.timer != null)
            {
                this.timer.Tick -= this.OnTimerTick;
                this.timer.Stop();
                this.timer = null;
            }
        }
        this.disposed = true;
    }
    public event PropertyChangedEventHandler PropertyChanged
    {
        // Lock-free add: builds the combined delegate and swaps it in only if the field is
        // unchanged, retrying when another thread got there first; remove works the same way.
        add
        {
            PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Combine(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
            }
            while (propertyChangedEventHandler != propertyChangedEventHandler2);
        }
        remove
        {
            PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Remove(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
            }
            while (propertyChangedEventHandler != propertyChangedEventHandler2);
        }
    }
}
