using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

// The sections of the router settings hub (RouterSettingsViewModel) that hold the values it reads and
// writes, in the style of its WAN section: each setter marks its section for applying, and Reset clears the
// values and then the mark.

/// <summary>
/// The router's host name, sent with the system options (so a change marks the options for applying).
/// </summary>
internal sealed class HostnameViewModel : INotifyPropertyChanged
{
    RouterSettingsViewModel settings;
    string hostname;
    public event PropertyChangedEventHandler PropertyChanged;

    public HostnameViewModel(RouterSettingsViewModel viewModel) { settings = viewModel; }

    public string Hostname { get { return hostname; } set { hostname = value; settings.ApplyOptions = true; RaisePropertyChanged("Hostname"); } }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if(handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Reset()
    {
        Hostname = string.Empty;

        settings.ApplyOptions = false;
    }
}

/// <summary>
/// The LAN interface: DHCP, or the static addresses; the MAC address is only shown.
/// </summary>
internal sealed class LanSettingsViewModel : INotifyPropertyChanged
{
    RouterSettingsViewModel settings;
    bool enableDhcp;
    string macAddress;
    ObservableCollection<IpSubnetEntry> addresses = new ObservableCollection<IpSubnetEntry>();
    public event PropertyChangedEventHandler PropertyChanged;

    public LanSettingsViewModel(RouterSettingsViewModel viewModel) { settings = viewModel; }

    public bool EnableDHCP { get { return enableDhcp; } set { enableDhcp = value; settings.ApplyLan = true; RaisePropertyChanged("EnableDHCP"); } }
    public string MacAddress { get { return macAddress; } set { macAddress = value; RaisePropertyChanged("MacAddress"); } }
    public ObservableCollection<IpSubnetEntry> Addresses { get { return addresses; } }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if(handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Reset()
    {
        EnableDHCP = true;
        MacAddress = string.Empty;
        Addresses.Clear();

        settings.ApplyLan = false;
    }
}

/// <summary>
/// The dates between which the router exports its connection log; only the USB stick's configuration
/// file carries them.
/// </summary>
internal sealed class ExportConnectionLogModel : INotifyPropertyChanged
{
    RouterSettingsViewModel settings;
    DateTime dateFrom;
    DateTime dateTo;
    public event PropertyChangedEventHandler PropertyChanged;

    public ExportConnectionLogModel(RouterSettingsViewModel viewModel) { settings = viewModel; }

    public DateTime DateFrom { get { return dateFrom; } set { dateFrom = value; settings.ApplyExportConnectionLog = true; RaisePropertyChanged("DateFrom"); } }
    public DateTime DateTo { get { return dateTo; } set { dateTo = value; settings.ApplyExportConnectionLog = true; RaisePropertyChanged("DateTo"); } }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if(handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Reset()
    {
        DateFrom = DateTime.Today;
        DateTo = DateTime.Today;

        settings.ApplyExportConnectionLog = false;
    }
}

/// <summary>
/// The port the router is forced to reach the cloud on (0: not forced), sent with the options.
/// </summary>
internal sealed class ForcePortModel : INotifyPropertyChanged
{
    RouterSettingsViewModel settings;
    ushort forcePort;
    public event PropertyChangedEventHandler PropertyChanged;

    public ForcePortModel(RouterSettingsViewModel viewModel) { settings = viewModel; }

    public ushort ForcePort { get { return forcePort; } set { forcePort = value; settings.ApplyOptions = true; RaisePropertyChanged("ForcePort"); } }

    /// <summary>
    /// The USB stick's file always carries the port, and so does the system options message of firmware
    /// from build 1011, where it stands before the host name (the hub reads and writes it there). Older
    /// routers count as without it.
    /// </summary>
    public bool IsSupported
    {
        get
        {
            return settings.IsUSB || (settings.SelectedRouter != null && settings.SelectedRouter.FirmwareBuild >= 1011);
        }
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if(handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Reset()
    {
        ForcePort = 0;

        settings.ApplyOptions = false;
    }
}
