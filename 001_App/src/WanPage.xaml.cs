/*
 * Holds the WAN form values for a page and marks the shared RouterConfigurationViewModel as having
 * WAN changes to apply. Every setter stores its value and raises PropertyChanged, and all but
 * MacAddress also set ApplyWan to true. No setter compares against the old value, so assigning an
 * unchanged value still notifies and still flags. ResetToDefaults restores the defaults and then
 * clears the flag.
 */
using System.Windows.Controls;
using System.ComponentModel;

internal sealed class WanSettings : INotifyPropertyChanged
{
    private RouterConfigurationViewModel routerConfiguration;
    private bool enableDhcp;
    private string macAddress;
    private string ipAddress;
    private string subnetMask;
    private string gateway;
    private string dns1;
    private string dns2;
    private PropertyChangedEventHandler propertyChanged;

    /// <summary>
    /// The reference is shared with the caller; if it is null, the first setter that flags ApplyWan
    /// throws NullReferenceException.
    /// </summary>
    public WanSettings(RouterConfigurationViewModel MainWanSettings)
    {
        routerConfiguration = MainWanSettings;
    }
    public bool EnableDHCP
    {
        get
        {
            return enableDhcp;
        }
        set
        {
            // Flagged even when the value is unchanged, so any assignment marks WAN changes as
            // pending.
            enableDhcp = value;
            routerConfiguration.ApplyWan = true;
            RaisePropertyChanged(ResourceStrings.GetString(739898900));
        }
    }
    public string MacAddress
    {
        get
        {
            return macAddress;
        }
        set
        {
            // Sets no ApplyWan flag, so changing the MAC address alone leaves nothing marked to
            // apply.
            macAddress = value;
            RaisePropertyChanged(ResourceStrings.GetString(739771369));
        }
    }
    public string IpAddress
    {
        get
        {
            return ipAddress;
        }
        set
        {
            ipAddress = value;
            routerConfiguration.ApplyWan = true;
            RaisePropertyChanged(ResourceStrings.GetString(739789243));
        }
    }
    public string SubnetMask
    {
        get
        {
            return subnetMask;
        }
        set
        {
            subnetMask = value;
            routerConfiguration.ApplyWan = true;
            RaisePropertyChanged(ResourceStrings.GetString(739789227));
        }
    }
    public string Gateway
    {
        get
        {
            return gateway;
        }
        set
        {
            gateway = value;
            routerConfiguration.ApplyWan = true;
            RaisePropertyChanged(ResourceStrings.GetString(739896217));
        }
    }
    public string Dns1
    {
        get
        {
            return dns1;
        }
        set
        {
            dns1 = value;
            routerConfiguration.ApplyWan = true;
            RaisePropertyChanged(ResourceStrings.GetString(739840592));
        }
    }
    public string Dns2
    {
        get
        {
            return dns2;
        }
        set
        {
            dns2 = value;
            routerConfiguration.ApplyWan = true;
            RaisePropertyChanged(ResourceStrings.GetString(739840607));
        }
    }

    /// <summary>
    /// Lock-free add and remove: each retries its compare-exchange until no other thread has
    /// changed the handler field between the read and the swap.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler handler = propertyChanged;
            PropertyChangedEventHandler assumed;
            do
            {
                assumed = handler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler) (System.Delegate)global::System.Delegate.Combine((System.Delegate)assumed, (System.Delegate)
                value);
                handler = System.Threading.Interlocked.CompareExchange(ref
                propertyChanged, value2, assumed);
            }
            while ((object)handler != assumed);
        }
        remove
        {
            PropertyChangedEventHandler handler = propertyChanged;
            PropertyChangedEventHandler assumed;
            do
            {
                assumed = handler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Remove((System.Delegate)assumed, (System.Delegate)
                value);
                handler = System.Threading.Interlocked.CompareExchange(ref
                propertyChanged, value2, assumed);
            }
            while ((object)handler != assumed);
        }
    }

    protected void RaisePropertyChanged(string name)
    {
        // The local copy keeps a concurrent unsubscribe from clearing the handler between the null
        // check and the call.
        PropertyChangedEventHandler handler = propertyChanged;
        handler?.Invoke((object)
        this, new PropertyChangedEventArgs(name));
    }

    public void ResetToDefaults()
    {
        EnableDHCP = true;
        MacAddress = string.Empty;
        IpAddress = string.Empty;
        SubnetMask = string.Empty;
        Gateway = string.Empty;
        Dns1 = string.Empty;
        Dns2 = string.Empty;
        // Must come last, since each setter above sets ApplyWan to true; after a reset DHCP is on,
        // every text field is empty and nothing is pending.
        routerConfiguration.ApplyWan = false;
    }
}
