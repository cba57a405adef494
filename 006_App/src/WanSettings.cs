/*
 * Holds WAN address settings for a RouterSettingsViewModel and notifies bound views of each
 * change. Every setter except MacAddress marks the owner's ApplyWan as pending. ResetSettings
 * restores the defaults and then clears that flag.
 */
using System.ComponentModel;

internal sealed class WanSettings : INotifyPropertyChanged
{
    RouterSettingsViewModel settings;
    bool enableDhcp;
    string macAddress;
    string ipAddress;
    string subnetMask;
    string gateway;
    string dns1;
    string dns2;
    public event PropertyChangedEventHandler PropertyChanged;

    public WanSettings(RouterSettingsViewModel viewModel) { settings = viewModel; }

    /// <summary>
    /// Setters do not compare with the old value, so assigning the same value still marks ApplyWan
    /// and raises PropertyChanged.
    /// </summary>
    public bool EnableDHCP { get { return enableDhcp; } set { enableDhcp = value; settings.ApplyWan = true; RaisePropertyChanged("EnableDHCP"); } }
    /// <summary>
    /// The MAC address is shown but does not count as a pending WAN change.
    /// </summary>
    public string MacAddress { get { return macAddress; } set { macAddress = value; RaisePropertyChanged("MacAddress"); } }
    public string IpAddress { get { return ipAddress; } set { ipAddress = value; settings.ApplyWan = true; RaisePropertyChanged("IpAddress"); } }
    public string SubnetMask { get { return subnetMask; } set { subnetMask = value; settings.ApplyWan = true; RaisePropertyChanged("SubnetMask"); } }
    public string Gateway { get { return gateway; } set { gateway = value; settings.ApplyWan = true; RaisePropertyChanged("Gateway"); } }
    public string Dns1 { get { return dns1; } set { dns1 = value; settings.ApplyWan = true; RaisePropertyChanged("Dns1"); } }
    public string Dns2 { get { return dns2; } set { dns2 = value; settings.ApplyWan = true; RaisePropertyChanged("Dns2"); } }

    protected void RaisePropertyChanged(string propertyName)
    {
        // Copying to a local means an unsubscribe between the check and the call cannot leave a
        // null handler.
        PropertyChangedEventHandler handler = PropertyChanged;
        if(handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public void ResetSettings()
    {
        EnableDHCP = true;
        MacAddress = string.Empty;
        IpAddress = string.Empty;
        SubnetMask = string.Empty;
        Gateway = string.Empty;
        Dns1 = string.Empty;
        Dns2 = string.Empty;

        // Must come after the assignments above, because each of them sets ApplyWan to true.
        settings.ApplyWan = false;
    }
}
