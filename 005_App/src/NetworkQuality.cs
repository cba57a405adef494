/*
 * Holds packet drop, latency and jitter for WPF binding, each -1 until measured. Every setter
 * raises change notifications for the value, its display text and its brush. OverallQualityLevel
 * combines all three, but no setter raises a change for it, so a binding to it updates only when
 * the value is read again.
 */
using System.ComponentModel;
using System.Windows.Media;

internal sealed class NetworkQuality : INotifyPropertyChanged
{
    /// <summary>
    /// Static brushes shared by every instance; changing one changes it for all bindings.
    /// </summary>
    public static SolidColorBrush GoodBrush = new SolidColorBrush(Color.FromRgb(0, 153, 0));
    public static SolidColorBrush WarningBrush = new SolidColorBrush(Color.FromRgb(255, 168, 0));
    public static SolidColorBrush CriticalBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
    public static SolidColorBrush NeutralBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));

    /// <summary>
    /// -1 means "not measured" and is what the display and level properties test for.
    /// </summary>
    private int _packetDrop = -1;
    private int _latency = -1;
    private int _jitter = -1;

    /// <summary>
    /// Low to Good rise numerically, but Unknown is 100, so code that compares levels numerically
    /// must handle it separately.
    /// </summary>
    public enum QualityLevel
    {
        Unknown = 100,
        Low = 1,
        Medium = 2,
        Good = 3
    }

    /// <summary>
    /// Checks run from worst to best, packet drop before the latency+jitter sum. Example: drop 0,
    /// latency 100, jitter 50 gives a sum of 150, over 140, so Medium. Any drop of 3 or more is Low
    /// whatever the sum. The limits 140 and 280 equal the good and warning limits of latency and
    /// jitter added together (80+60, 160+120).
    /// </summary>
    public QualityLevel OverallQualityLevel
    {
        get
        {
            if (Latency == -1 || PacketDrop == -1 || Jitter == -1)
            {
                return QualityLevel.Unknown;
            }
            else
            {
                int sumLatencyJitter = Jitter + Latency;
                if (PacketDrop > 2)
                {
                    return QualityLevel.Low;
                }
                else if (sumLatencyJitter > 280)
                {
                    return QualityLevel.Low;
                }
                else if ((PacketDrop > 1) && (PacketDrop <= 2))
                {
                    return QualityLevel.Medium;
                }
                else if (sumLatencyJitter > 140)
                {
                    return QualityLevel.Medium;
                }
                else
                {
                    return QualityLevel.Good;
                }
            }
        }
    }

    public int PacketDrop
    {
        get
        {
            return _packetDrop;
        }
        set
        {
            _packetDrop = value;
            RaisePropertyChanged("PacketDrop");
            RaisePropertyChanged("PacketDropDisplay");
            RaisePropertyChanged("PacketDropColor");
        }
    }

    /// <summary>
    /// Any negative value gives the neutral brush, 0–1 good, 2 warning and 3 or more critical, the
    /// same cut points as OverallQualityLevel.
    /// </summary>
    public Brush PacketDropColor
    {
        get
        {
            if (PacketDrop < 0)
            {
                return NeutralBrush;
            }
            else if (PacketDrop <= 1)
            {
                return GoodBrush;
            }
            else if (PacketDrop <= 2)
            {
                return WarningBrush;
            }
            else
            {
                return CriticalBrush;
            }
        }
    }

    public int Latency
    {
        get
        {
            return _latency;
        }
        set
        {
            _latency = value;
            RaisePropertyChanged("Latency");
            RaisePropertyChanged("LatencyDisplay");
            RaisePropertyChanged("LatencyColor");
        }
    }

    /// <summary>
    /// Limits are 80 and 160: for example, 120 gives the warning brush.
    /// </summary>
    public Brush LatencyColor
    {
        get
        {
            if (Latency < 0)
            {
                return NeutralBrush;
            }
            else if (Latency <= 80)
            {
                return GoodBrush;
            }
            else if (Latency <= 160)
            {
                return WarningBrush;
            }
            else
            {
                return CriticalBrush;
            }
        }
    }

    public int Jitter
    {
        get
        {
            return _jitter;
        }
        set
        {
            _jitter = value;
            RaisePropertyChanged("Jitter");
            RaisePropertyChanged("JitterDisplay");
            RaisePropertyChanged("JitterColor");
        }
    }

    /// <summary>
    /// Limits are 60 and 120: for example, 130 gives the critical brush.
    /// </summary>
    public Brush JitterColor
    {
        get
        {
            if (Jitter < 0)
            {
                return NeutralBrush;
            }
            else if (Jitter <= 60)
            {
                return GoodBrush;
            }
            else if (Jitter <= 120)
            {
                return WarningBrush;
            }
            else
            {
                return CriticalBrush;
            }
        }
    }

    /// <summary>
    /// Only exactly -1 shows "--"; other negative values are shown as numbers, while the brush
    /// treats every negative value as neutral.
    /// </summary>
    public string PacketDropDisplay
    {
        get
        {
            if (_packetDrop == -1)
            {
                return "--";
            }
            else
            {
                return _packetDrop.ToString();
            }
        }
    }

    public string LatencyDisplay
    {
        get
        {
            if (_latency == -1)
            {
                return "--";
            }
            else
            {
                return _latency.ToString();
            }
        }
    }

    public string JitterDisplay
    {
        get
        {
            if (_jitter == -1)
            {
                return "--";
            }
            else
            {
                return _jitter.ToString();
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local first so that an unsubscribe between the null check and the
    /// call cannot lead to calling null.
    /// </summary>
    protected void RaisePropertyChanged(string name)
    {
        PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if (propertyChanged != null)
        {
            propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
