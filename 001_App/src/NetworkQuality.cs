/*
 * Tracks packet drop, latency and jitter for data binding, with -1 meaning not yet measured. Each
 * setter stores its value, then raises change notifications. The color getters map each metric
 * through its own thresholds to one of four shared brushes, and the display getters show the
 * number or a placeholder. OverallQualityLevel combines all three into one level, checking packet
 * drop before the latency-plus-jitter sum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

internal sealed class NetworkQuality : INotifyPropertyChanged
{
    public enum QualityLevel
    {
        /// <summary>
        /// Unknown is 100, not 0, so it sits numerically above Good; comparing levels by value does
        /// not rank it lowest.
        /// </summary>
        Unknown = 0x64,
        Low = 1,
        Medium = 2,
        Good = 3
    }

    /// <summary>
    /// -1 is the unmeasured sentinel here and in the other two metric fields.
    /// </summary>
    private int packetDrop = -1;

    private int latency = -1;

    private int jitter = -1;

    private PropertyChangedEventHandler propertyChanged;

    /// <summary>
    /// Static and shared by every instance, so a change made to one of these brush objects shows up
    /// everywhere it is used.
    /// </summary>
    public static SolidColorBrush GoodBrush = new SolidColorBrush(Color.FromRgb(0, 153, 0));

    public static SolidColorBrush WarningBrush = new SolidColorBrush(Color.FromRgb(byte.MaxValue, 168, 0));

    public static SolidColorBrush BadBrush = new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0, 0));

    public static SolidColorBrush UnknownBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));

    public QualityLevel OverallQualityLevel
    {
        get
        {
            // Any unmeasured metric gives Unknown even if the measured ones are bad, e.g. latency
            // 500 with jitter -1.
            if (this.Latency == -1 || this.PacketDrop == -1 || this.Jitter == -1)
            {
                return QualityLevel.Unknown;
            }
            // Latency and jitter are judged as a sum. Example: latency 100 and jitter 50 give 150,
            // which is above 140 but not above 280, so with packet drop 0 or 1 the result is
            // Medium.
            int num = this.Jitter + this.Latency;
            // Drop is tested before the sum, so drop 3 is Low however small latency and jitter
            // are.
            if (this.PacketDrop > 2)
            {
                return QualityLevel.Low;
            }
            if (num > 280)
            {
                return QualityLevel.Low;
            }
            // Reached only with drop at most 2, so among integers this matches just drop 2.
            if (this.PacketDrop > 1 && this.PacketDrop <= 2)
            {
                return QualityLevel.Medium;
            }
            if (num > 140)
            {
                return QualityLevel.Medium;
            }
            return QualityLevel.Good;
        }
    }

    public int PacketDrop
    {
        get
        {
            return this.packetDrop;
        }
        set
        {
            // The value is stored before notifying, so handlers that read the object already see
            // the new value.
            this.packetDrop = value;
            this.RaisePropertyChanged(ResourceStrings.blv(739824248));
            this.RaisePropertyChanged(ResourceStrings.blv(739824233));
            this.RaisePropertyChanged(ResourceStrings.blv(739824131));
        }
    }

    public Brush PacketDropColor
    {
        get
        {
            // Any negative value counts as unknown here, while OverallQualityLevel and the display
            // getters test for exactly -1.
            if (this.PacketDrop < 0)
            {
                return UnknownBrush;
            }
            // Drop 0–1 is good, 2 is warning and 3 or more is bad, the same bands
            // OverallQualityLevel uses for drop.
            if (this.PacketDrop <= 1)
            {
                return GoodBrush;
            }
            if (this.PacketDrop <= 2)
            {
                return WarningBrush;
            }
            return BadBrush;
        }
    }

    public int Latency
    {
        get
        {
            return this.latency;
        }
        set
        {
            this.latency = value;
            this.RaisePropertyChanged(ResourceStrings.blv(739824187));
            this.RaisePropertyChanged(ResourceStrings.blv(739824165));
            this.RaisePropertyChanged(ResourceStrings.blv(739825112));
        }
    }

    public Brush LatencyColor
    {
        get
        {
            if (this.Latency < 0)
            {
                return UnknownBrush;
            }
            // Latency up to 80 is good, 81–160 warning, above 160 bad; these bands apply to the
            // color only, since the overall level uses the sum.
            if (this.Latency <= 80)
            {
                return GoodBrush;
            }
            if (this.Latency <= 160)
            {
                return WarningBrush;
            }
            return BadBrush;
        }
    }

    public int Jitter
    {
        get
        {
            return this.jitter;
        }
        set
        {
            this.jitter = value;
            this.RaisePropertyChanged(ResourceStrings.blv(739825101));
            this.RaisePropertyChanged(ResourceStrings.blv(739825150));
            this.RaisePropertyChanged(ResourceStrings.blv(739825132));
        }
    }

    public Brush JitterColor
    {
        get
        {
            if (this.Jitter < 0)
            {
                return UnknownBrush;
            }
            // Jitter up to 60 is good and up to 120 is warning. Adding the latency limits 80 and
            // 160 gives the 140 and 280 sum limits in OverallQualityLevel.
            if (this.Jitter <= 60)
            {
                return GoodBrush;
            }
            if (this.Jitter <= 120)
            {
                return WarningBrush;
            }
            return BadBrush;
        }
    }

    public string PacketDropDisplay
    {
        get
        {
            // Reads the field directly; only exactly -1 gives the placeholder resource string, and
            // other negatives print as numbers.
            if (this.packetDrop != -1)
            {
                return this.packetDrop.ToString();
            }
            return ResourceStrings.blv(739825024);
        }
    }

    public string LatencyDisplay
    {
        get
        {
            if (this.latency != -1)
            {
                return this.latency.ToString();
            }
            return ResourceStrings.blv(739825024);
        }
    }

    public string JitterDisplay
    {
        get
        {
            if (this.jitter != -1)
            {
                return this.jitter.ToString();
            }
            return ResourceStrings.blv(739825024);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        // Lock-free subscribe: builds a combined delegate and publishes it with CompareExchange,
        // retrying if another thread changed the field in between, so concurrent adds are not
        // lost.
        add
        {
            PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Combine(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
        // Same retry loop for removal; removing a handler that was never added leaves the list
        // unchanged.
        remove
        {
            PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Remove(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        // Copying to a local first means a handler removed on another thread after the null check
        // cannot cause a call on null.
        PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
        if (propertyChangedEventHandler != null)
        {
            propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
