using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

// View Model for Internet Sharing expandable. Created once per router configuration view model
sealed class InternetSharingViewModel : INotifyPropertyChanged
{
    RouterConfigurationViewModel routerConfiguration;

    /// <summary>
    /// Subscribes to the router configuration for the lifetime of this object; nothing here
    /// unsubscribes, so the configuration keeps this view model alive.
    /// </summary>
    public InternetSharingViewModel(RouterConfigurationViewModel configuration)
    {
        routerConfiguration = configuration;
        routerConfiguration.PropertyChanged += OnRouterConfigurationPropertyChanged;

        // Reset runs after the subscription and sets ApplyInternetSharing back to false, so a
        // fresh view model starts with no pending change.
        Reset();
    }

    // Application Data and Settings Updates

    private void OnRouterConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only the two sharing network properties can change support, so only they re-raise
        // IsSupported.
        if (e.PropertyName == "TabUSB_SharingNetwork_LAN" || e.PropertyName == "TabUSB_SharingNetwork_WiFi")
            RaisePropertyChanged("IsSupported");
    }

    bool isExpanded = false;
    public bool IsExpanded { get => isExpanded; set { if (value != isExpanded) { isExpanded = value; RaisePropertyChanged("IsExpanded"); } } }
    public bool IsSupported
    {
        get
        {
            // USB configurations are always supported, whatever the selected router reports.
            if (routerConfiguration.IsUSB) return true;

            bool isSupported = false;
            DeviceRecord router = routerConfiguration.SelectedRouter;
            // With no selected router this stays false. Otherwise the device type test is checked
            // first, so GetLinkSpeed is only called for device types below 1009.
            if (router != null)
                isSupported = router.deviceType >= 1009 || !(router.GetLinkSpeed() < Limits.MinimumLinkSpeed);

            // Close this expandable if not supported
            if (isSupported == false) IsExpanded = false;

            // The getter has a side effect: reading it while unsupported also collapses the
            // expandable.
            return isSupported;
        }
    }

    /// <summary>
    /// Clears the list and entry fields and falls back to allowing any device. The final flag reset
    /// leaves nothing to apply, even though the LanEnabled and WiFiEnabled setters above may have
    /// set it.
    /// </summary>
    public void Reset()
    {
        // Reset View Model
        IsExpanded = false;
        WhiteList.Clear();
        LanEnabled = false;
        WiFiEnabled = false;
        SharingModeWhiteList = false;
        SharingModeAny = true;
        ResetMacAddressParts();

        routerConfiguration.ApplyInternetSharing = false;
    }

    ICommand sharingModeCommand = null;
    public ICommand SharingModeCommand { get { if (sharingModeCommand == null) sharingModeCommand = new RelayCommand(ChangeSharingMode); return sharingModeCommand; } }

    ICommand addMacAddressCommand = null;
    public ICommand AddMacAddressCommand { get { if (addMacAddressCommand == null) addMacAddressCommand = new RelayCommand(AddMacAddress); return addMacAddressCommand; } }

    ICommand removeSelectedMacAddressCommand = null;
    public ICommand RemoveSelectedMacAddressCommand { get { if (removeSelectedMacAddressCommand == null) removeSelectedMacAddressCommand = new RelayCommand(RemoveSelectedMacAddress); return removeSelectedMacAddressCommand; } }

    ICommand removeAllMacAddressesCommand = null;
    public ICommand RemoveAllMacAddressesCommand { get { if (removeAllMacAddressesCommand == null) removeAllMacAddressesCommand = new RelayCommand(RemoveAllMacAddresses); return removeAllMacAddressesCommand; } }

    bool sharingModeAny = false;
    bool sharingModeWhiteList = false;

    bool lanEnabled = false;
    bool wiFiEnabled = false;

    private void RemoveSelectedMacAddress(object target)
    {
        // An empty or null selection is ignored and does not mark the settings as changed.
        if (SelectedWhiteListItem != null && SelectedWhiteListItem != string.Empty)
        {
            WhiteList.Remove(SelectedWhiteListItem);
            routerConfiguration.ApplyInternetSharing = true;
        }
    }

    private void RemoveAllMacAddresses(object target)
    {
        WhiteList.Clear();
        routerConfiguration.ApplyInternetSharing = true;
    }

    /// <summary>
    /// Each part is parsed as hexadecimal. Text that does not parse, or a value outside 0 to 255,
    /// makes the method return without adding anything; for example "1FF" is 511 and is rejected.
    /// </summary>
    private void AddMacAddress(object target)
    {
        try
        {
            int mac1 = Convert.ToInt16(MacAddressPart1, 16);
            int mac2 = Convert.ToInt16(MacAddressPart2, 16);
            int mac3 = Convert.ToInt16(MacAddressPart3, 16);
            int mac4 = Convert.ToInt16(MacAddressPart4, 16);
            int mac5 = Convert.ToInt16(MacAddressPart5, 16);
            int mac6 = Convert.ToInt16(MacAddressPart6, 16);

            if (mac1 < 0 || mac1 > 255) return;
            if (mac2 < 0 || mac2 > 255) return;
            if (mac3 < 0 || mac3 > 255) return;
            if (mac4 < 0 || mac4 > 255) return;
            if (mac5 < 0 || mac5 > 255) return;
            if (mac6 < 0 || mac6 > 255) return;
        }
        catch (Exception)
        {
            return;
        }

        // The formatted text comes from the entered strings, not the parsed numbers. With parts
        // "1" and "A", it keeps them as typed, so the result is shorter than 17 characters and is
        // dropped by the length check below.
        string MAC = string.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", MacAddressPart1, MacAddressPart2, MacAddressPart3, MacAddressPart4, MacAddressPart5, MacAddressPart6);
        // A 17 character result (six two-digit parts and five dashes) that is not already in the
        // list is added. Duplicates change nothing.
        if (MAC.Length == 17 && !WhiteList.Contains(MAC))
        {
            WhiteList.Add(MAC);
            ResetMacAddressParts();
            routerConfiguration.ApplyInternetSharing = true;
        }
    }

    private void ResetMacAddressParts()
    {
        MacAddressPart1 = "00";
        MacAddressPart2 = "00";
        MacAddressPart3 = "00";
        MacAddressPart4 = "00";
        MacAddressPart5 = "00";
        MacAddressPart6 = "00";
    }

    /// <summary>
    /// Any parameter other than "AllowAny" selects the white list. A null parameter throws. The
    /// two mode properties are set through their setters, so each change is announced.
    /// </summary>
    private void ChangeSharingMode(object target)
    {
        if ((target as string).Equals("AllowAny"))
        {
            SharingModeAny = true;
            SharingModeWhiteList = false;
        }
        else
        {
            SharingModeAny = false;
            SharingModeWhiteList = true;
        }

        routerConfiguration.ApplyInternetSharing = true;
    }

    string macAddressPart1 = "00";
    /// <summary>
    /// Raises "MACField_1" rather than this property's name; bindings must use that name to see
    /// updates. The same applies to parts 2 to 6.
    /// </summary>
    public string MacAddressPart1 { get => macAddressPart1; set { if (macAddressPart1 != value) { macAddressPart1 = value; RaisePropertyChanged("MACField_1"); } } }

    string macAddressPart2 = "00";
    public string MacAddressPart2 { get => macAddressPart2; set { if (macAddressPart2 != value) { macAddressPart2 = value; RaisePropertyChanged("MACField_2"); } } }

    string macAddressPart3 = "00";
    public string MacAddressPart3 { get => macAddressPart3; set { if (macAddressPart3 != value) { macAddressPart3 = value; RaisePropertyChanged("MACField_3"); } } }

    string macAddressPart4 = "00";
    public string MacAddressPart4 { get => macAddressPart4; set { if (macAddressPart4 != value) { macAddressPart4 = value; RaisePropertyChanged("MACField_4"); } } }

    string macAddressPart5 = "00";
    public string MacAddressPart5 { get => macAddressPart5; set { if (macAddressPart5 != value) { macAddressPart5 = value; RaisePropertyChanged("MACField_5"); } } }

    string macAddressPart6 = "00";
    public string MacAddressPart6 { get => macAddressPart6; set { if (macAddressPart6 != value) { macAddressPart6 = value; RaisePropertyChanged("MACField_6"); } } }

    string selectedWhiteListItem = null;
    public string SelectedWhiteListItem { get => selectedWhiteListItem; set { if (selectedWhiteListItem != value) { selectedWhiteListItem = value; RaisePropertyChanged("SelectedWhiteListItem"); } } }

    public bool SharingModeAny { get => sharingModeAny; set { if (sharingModeAny != value) { sharingModeAny = value; RaisePropertyChanged("SharingModeAny"); } } }
    public bool SharingModeWhiteList { get => sharingModeWhiteList; set { if (sharingModeWhiteList != value) { sharingModeWhiteList = value; RaisePropertyChanged("SharingModeWhiteList"); } } }

    public bool LanEnabled { get => lanEnabled; set { if (lanEnabled != value) { lanEnabled = value; routerConfiguration.ApplyInternetSharing = true; RaisePropertyChanged("LanEnabled"); } } }
    public bool WiFiEnabled { get => wiFiEnabled; set { if (wiFiEnabled != value) { wiFiEnabled = value; routerConfiguration.ApplyInternetSharing = true; RaisePropertyChanged("WiFiEnabled"); } } }

    ObservableCollection<string> whiteList = new ObservableCollection<string>();
    public ObservableCollection<string> WhiteList { get => whiteList; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }
}
