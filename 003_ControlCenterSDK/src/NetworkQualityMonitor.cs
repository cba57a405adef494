using System.ComponentModel;
using System.Windows.Media;

/// <summary>
/// Holds the last measured packet drop, latency and jitter; -1 in any field means not yet measured,
/// shown as "--" with the neutral brush.
/// </summary>
internal sealed class NetworkQualityMonitor : INotifyPropertyChanged
{
    private int packetDrop = -1;
    private int latency = -1;
    private int jitter = -1;

    /// <summary>
    /// Shared mutable brushes that are not frozen, so they stay tied to the thread that first
    /// touches this type.
    /// </summary>
    public static SolidColorBrush GoodBrush = new SolidColorBrush(Color.FromRgb(0, 0x99, 0));
    public static SolidColorBrush WarningBrush = new SolidColorBrush(Color.FromRgb(255, 168, 0));
    public static SolidColorBrush CriticalBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
    public static SolidColorBrush NeutralBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));

    public enum QualityLevel
    {
        /// <summary>
        /// Unknown is 100, not 0, so it sorts above Good in any numeric comparison of levels.
        /// </summary>
        Unknown = 100,
        Low = 1,
        Medium = 2,
        Good = 3
    }

    public QualityLevel OverallQualityLevel
    {
        get
        {
            // Any unmeasured metric makes the whole rating Unknown, even if the other two are bad.
            if (latency == -1 || packetDrop == -1 || jitter == -1) { return QualityLevel.Unknown; }
            // Latency and jitter are judged together, e.g. latency 200 plus jitter 90 gives 290,
            // which is Low.
            int sum = jitter + latency;
            // Packet drop is checked before the sum, so a drop of 3 is Low whatever the timings
            // are.
            if (packetDrop > 2) { return QualityLevel.Low; }
            if (sum > 280) { return QualityLevel.Low; }

            if (packetDrop > 1 && packetDrop <= 2) { return QualityLevel.Medium; }
            // A sum of 141 to 280 is Medium; 140 or less, with drop of 1 or less, is Good.
            if (sum > 140) { return QualityLevel.Medium; }
            return QualityLevel.Good;
        }
    }

    public int PacketDrop
    {
        get { return packetDrop; }
        // The setter raises the colour and display names too, because those are computed from this
        // value and bindings would not refresh otherwise.
        set
        {
            packetDrop = value;
            RaisePropertyChanged("PacketDrop");
            RaisePropertyChanged("PacketDropColor");
            RaisePropertyChanged("PacketDropDisplay");
        }
    }

    public Brush PacketDropColor
    {
        get
        {
            // Any negative value is neutral here, while the display text treats only -1 as
            // unmeasured.
            if (PacketDrop < 0) { return NeutralBrush; }
            if (PacketDrop <= 1) { return GoodBrush; }
            else if (PacketDrop <= 2) { return WarningBrush; }
            return CriticalBrush;
        }
    }

    public int Latency
    {
        get { return latency; }
        set
        {
            latency = value;
            RaisePropertyChanged("Latency");
            RaisePropertyChanged("LatencyColor");
            RaisePropertyChanged("LatencyDisplay");
        }
    }

    public Brush LatencyColor
    {
        get
        {
            if (Latency < 0) { return NeutralBrush; }
            // Latency thresholds are 80 and 160, each bound inclusive, so 160 is still a warning.
            if (Latency <= 80) { return GoodBrush; }
            else if (Latency <= 160) { return WarningBrush; }
            return CriticalBrush;
        }
    }

    public int Jitter
    {
        get { return jitter; }
        set
        {
            jitter = value;
            RaisePropertyChanged("Jitter");
            RaisePropertyChanged("JitterColor");
            RaisePropertyChanged("JitterDisplay");
        }
    }

    public Brush JitterColor
    {
        get
        {
            if (Jitter < 0) { return NeutralBrush; }
            // Jitter thresholds are 60 and 120, half those of latency.
            if (Jitter <= 60) { return GoodBrush; }
            else if (Jitter <= 120) { return WarningBrush; }
            return CriticalBrush;
        }
    }

    public string PacketDropDisplay { get { return (PacketDrop == -1) ? "--" : PacketDrop.ToString(); } }
    public string LatencyDisplay { get { return (Latency == -1) ? "--" : Latency.ToString(); } }
    public string JitterDisplay { get { return (Jitter == -1) ? "--" : Jitter.ToString(); } }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string info)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(info));
        }
    }
}
