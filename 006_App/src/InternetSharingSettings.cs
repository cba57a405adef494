/*
 * Holds the state of an internet-sharing settings panel and exposes it to data binding through
 * INotifyPropertyChanged and ICommand properties. The state is the sharing mode, the LAN and Wi-Fi
 * switches, six MAC octet inputs and an observable whitelist of MAC strings. Each user-driven
 * change sets ApplyInternetSharing on the shared RouterSettingsViewModel to true, and Reset clears
 * it to false. Whether the panel is supported is recomputed whenever that view model reports an
 * IsUSB or SelectedRouter change.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

internal sealed class InternetSharingSettings : INotifyPropertyChanged
{
    /// <summary>
    /// Shared with the owning settings view model: this class reads IsUSB and SelectedRouter from
    /// it and writes its ApplyInternetSharing flag.
    /// </summary>
    private readonly RouterSettingsViewModel _configurationViewModel;
    private bool _isExpanded;
    private RelayCommand _sharingModeCommand;
    private RelayCommand _addMacAddressCommand;
    private RelayCommand _removeSelectedMacAddressCommand;
    private RelayCommand _removeAllMacAddressesCommand;
    private string _macOctet1;
    private string _macOctet2;
    private string _macOctet3;
    private string _macOctet4;
    private string _macOctet5;
    private string _macOctet6;
    private string _selectedItem;
    private bool _sharingModeAny;
    private bool _sharingModeWhiteList;
    private bool _lanEnabled;
    private bool _wlanEnabled;
    /// <summary>
    /// Created once and never replaced, so a binding to WhiteList keeps seeing the same collection
    /// through Clear, Add and Remove.
    /// </summary>
    private readonly ObservableCollection<string> whiteList = new ObservableCollection<string>();

    public InternetSharingSettings(RouterSettingsViewModel configurationViewModel)
    {
        _configurationViewModel = configurationViewModel;

        // IsSupported has no backing field, so this subscription is the only thing that makes
        // bindings read it again after the connection or router changes.
        _configurationViewModel.PropertyChanged += ConfigurationViewModelPropertyChanged;
        // Reset runs after the subscription and after _configurationViewModel is assigned, because
        // it writes ApplyInternetSharing on that object.
        Reset();
    }

    private void ConfigurationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only these two property names affect IsSupported; every other change on the view model
        // is ignored.
        if (e.PropertyName == "IsUSB" || e.PropertyName == "SelectedRouter")
        {
            OnPropertyChanged("IsSupported");
        }
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (value != _isExpanded)
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
    }

    public bool IsSupported
    {
        get
        {
            if (_configurationViewModel.IsUSB)
            {
                return true;
            }

            var isSupported = false;
            var selectedRouter = _configurationViewModel.SelectedRouter;
            if (selectedRouter != null)
            {
                // USB returned true above, so this covers only a selected router: it is supported
                // when FirmwareBuild is 1009 or higher, or when its protocol level is at least
                // FIRMWARE_1_9_0. With no router selected the result stays false.
                isSupported = selectedRouter.FirmwareBuild >= 1009 || !(selectedRouter.GetProtocolLevel() < FirmwareLimits.FIRMWARE_1_9_0);
            }

            if (!isSupported)
            {
                // Reading the property has a side effect: an unsupported state also collapses the
                // panel, which raises IsExpanded.
                IsExpanded = false;
            }

            return isSupported;
        }
    }

    public void Reset()
    {
        IsExpanded = false;
        whiteList.Clear();

        // The LanEnabled and WiFiEnabled setters set ApplyInternetSharing to true when their value
        // changes, so the flag is cleared last, below, to leave a reset state without pending
        // changes.
        LanEnabled = false;
        WiFiEnabled = false;
        SharingModeWhiteList = false;
        SharingModeAny = true;

        ResetMac();
        _configurationViewModel.ApplyInternetSharing = false;
    }

    public ICommand SharingModeCommand
    {
        get
        {
            // Each command is created on first access and cached, so every binding gets the same
            // instance.
            if (_sharingModeCommand == null)
            {
                _sharingModeCommand = new RelayCommand(SharingModeEvent);
            }

            return _sharingModeCommand;
        }
    }

    public ICommand AddMacAddressCommand
    {
        get
        {
            if (_addMacAddressCommand == null)
            {
                _addMacAddressCommand = new RelayCommand(AddMacAddressEvent);
            }

            return _addMacAddressCommand;
        }
    }

    public ICommand RemoveSelectedMacAddressCommand
    {
        get
        {
            if (_removeSelectedMacAddressCommand == null)
            {
                _removeSelectedMacAddressCommand = new RelayCommand(param =>
                {
                    // A null or empty selection makes the command do nothing and leaves
                    // ApplyInternetSharing unchanged.
                    if ((SelectedWhiteListItem != null) && SelectedWhiteListItem != string.Empty)
                    {
                        whiteList.Remove(SelectedWhiteListItem);
                        _configurationViewModel.ApplyInternetSharing = true;
                    }
                });
            }

            return _removeSelectedMacAddressCommand;
        }
    }

    public ICommand RemoveAllMacAddressesCommand
    {
        get
        {
            if (_removeAllMacAddressesCommand == null)
            {
                _removeAllMacAddressesCommand = new RelayCommand(RemoveAllMacAddressEvent);
            }

            return _removeAllMacAddressesCommand;
        }
    }

    private void RemoveAllMacAddressEvent(object obj)
    {
        whiteList.Clear();
        _configurationViewModel.ApplyInternetSharing = true;
    }

    private void AddMacAddressEvent(object obj)
    {
        string MAC;
        try
        {
            // Each octet is parsed as base-16 text into a 16-bit signed value; any parse exception
            // ends the method without adding anything.
            int a1 = Convert.ToInt16(MacOctet1, 16);
            int a2 = Convert.ToInt16(MacOctet2, 16);
            int a3 = Convert.ToInt16(MacOctet3, 16);
            int a4 = Convert.ToInt16(MacOctet4, 16);
            int a5 = Convert.ToInt16(MacOctet5, 16);
            int a6 = Convert.ToInt16(MacOctet6, 16);
            // Besides values above 255 such as "100" (256), this also rejects four-digit inputs
            // such as "FFFF", which a base-16 Int16 conversion reads as -1.
            if ((a1 < 0x0 || a1 > 255) || (a2 < 0x0 || a2 > 255) || (a3 < 0x0 || a3 > 255) || (a4 < 0x0 || a4 > 255) || (a5 < 0x0 || a5 > 255) || (a6 < 0x0 || a6 > 255))
            {
                return;
            }
        }
        catch (Exception)
        {
            return;
        }

        // The entry is built from the raw octet text, not from the parsed numbers, so the user's
        // spelling and letter case are kept.
        MAC = $"{MacOctet1}:{MacOctet2}:{MacOctet3}:{MacOctet4}:{MacOctet5}:{MacOctet6}";
        // Six two-character octets plus five colons give 17 characters, e.g. "0A:1B:2C:3D:4E:5F".
        // An octet typed as "A" gives 16 and is not added. A string already in the list is also
        // skipped, and in both cases the inputs are not cleared.
        if (MAC.Length == 17 && !whiteList.Contains(MAC))
        {
            WhiteList.Add(MAC);
            ResetMac();
            _configurationViewModel.ApplyInternetSharing = true;
        }
    }

    private void ResetMac()
    {
        // Clearing the inputs after a successful add lets the next address be typed from scratch;
        // each setter raises its own change notification.
        MacOctet1 = MacOctet2 = MacOctet3 = MacOctet4 = MacOctet5 = MacOctet6 = String.Empty;
    }

    private void SharingModeEvent(object param)
    {
        // The command parameter selects the mode: "0" means sharing with any device, and any other
        // string means whitelist-only sharing.
        if ((param as string).Equals("0"))
        {
            // The two mode properties are set through their setters, so each raises its change
            // notification here.
            SharingModeAny = true;
            SharingModeWhiteList = false;
        }
        else
        {
            SharingModeAny = false;
            SharingModeWhiteList = true;
        }
        _configurationViewModel.ApplyInternetSharing = true;
    }

    public string MacOctet1
    {
        get => _macOctet1;
        set
        {
            if (_macOctet1 != value)
            {
                _macOctet1 = value;
                OnPropertyChanged("MacOctet1");
            }
        }
    }
    public string MacOctet2
    {
        get => _macOctet2;
        set
        {
            if (_macOctet2 != value)
            {
                _macOctet2 = value;
                OnPropertyChanged("MacOctet2");
            }
        }
    }
    public string MacOctet3
    {
        get => _macOctet3;
        set
        {
            if (_macOctet3 != value)
            {
                _macOctet3 = value;
                OnPropertyChanged("MacOctet3");
            }
        }
    }
    public string MacOctet4
    {
        get => _macOctet4;
        set
        {
            if (_macOctet4 != value)
            {
                _macOctet4 = value;
                OnPropertyChanged("MacOctet4");
            }
        }
    }
    public string MacOctet5
    {
        get => _macOctet5;
        set
        {
            if (_macOctet5 != value)
            {
                _macOctet5 = value;
                OnPropertyChanged("MacOctet5");
            }
        }
    }
    public string MacOctet6
    {
        get => _macOctet6;
        set
        {
            if (_macOctet6 != value)
            {
                _macOctet6 = value;
                OnPropertyChanged("MacOctet6");
            }
        }
    }

    public string SelectedWhiteListItem
    {
        get => _selectedItem;
        set
        {
            if (_selectedItem != value)
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedWhiteListItem");
            }
        }
    }

    public bool SharingModeAny
    {
        get => _sharingModeAny;
        set
        {
            if (_sharingModeAny != value)
            {
                _sharingModeAny = value;
                OnPropertyChanged("SharingModeAny");
            }
        }
    }

    public bool SharingModeWhiteList
    {
        get => _sharingModeWhiteList;
        set
        {
            if (_sharingModeWhiteList != value)
            {
                _sharingModeWhiteList = value;
                OnPropertyChanged("SharingModeWhiteList");
            }
        }
    }

    public bool LanEnabled
    {
        get => _lanEnabled;
        set
        {
            if (_lanEnabled != value)
            {
                _lanEnabled = value;
                // The apply flag is set before the notification, so handlers of LanEnabled already
                // see it set.
                _configurationViewModel.ApplyInternetSharing = true;
                OnPropertyChanged("LanEnabled");
            }
        }
    }

    public bool WiFiEnabled
    {
        get => _wlanEnabled;
        set
        {
            if (_wlanEnabled != value)
            {
                _wlanEnabled = value;
                _configurationViewModel.ApplyInternetSharing = true;
                OnPropertyChanged("WiFiEnabled");
            }
        }
    }

    /// <summary>
    /// Exposes the same collection the commands modify, so list controls update through its
    /// collection-changed events.
    /// </summary>
    public ObservableCollection<string> WhiteList => whiteList;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        // The delegate is copied to a local first, so an unsubscribe between the null check and
        // the call cannot lead to a null invoke.
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(name));
    }

}
