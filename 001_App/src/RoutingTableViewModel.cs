/*
 * Backs a routing-table panel. It holds the route being composed, the list of added routes and a
 * selection, and exposes add and remove commands. Each successful add or remove, and any change of
 * IsEnabled, sets the parent view model's ApplyRoutingMode flag, while Reset clears the table and
 * lowers that flag. Changes of the parent's selected router or USB state are passed on as
 * IsSupported notifications, so bindings re-read support.
 */
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using App.Views;

sealed class RoutingTableViewModel : INotifyPropertyChanged
{
    public RoutingTableViewModel(RouterSettingsViewModel mainViewModel) {
        mwvm = mainViewModel;
        isEnabled = false;
        routes = new ObservableCollection<AdapterEntry>();
        removeRouteEntry = null;
        routeEntry = new AdapterEntry();
        addRouteEntry = null;
        // Subscribing here is what lets router or USB changes in the parent reach bindings as
        // IsSupported.
        mwvm.PropertyChanged += new PropertyChangedEventHandler(mwvm_PropertyChanged);
    }

    void mwvm_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        if (e.PropertyName == "SelectedRouter" || e.PropertyName == "IsUSB")
        { OnPropertyChanged("IsSupported"); }
    }

    public bool IsExpanded
    {
        get { return isExpanded; }
        set {
            if (value != isExpanded) {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
    }

    /// <summary>
    /// A USB connection always counts as supported; otherwise the router's firmware version (GetAddress) must reach the
    /// version limit. The getter has a side effect: an unsupported router collapses the panel.
    /// </summary>
    public bool IsSupported {
        get {
            if (mwvm.IsUSB) return true;

            bool supported = false;
            RouterInfo router = mwvm.SelectedRouter;
            if (router != null) { 
                supported = router.GetAddress() >= FirmwareLimits.RoutingMinAddress;
            }
            // Because this goes through the IsExpanded setter, merely reading IsSupported can
            // raise an IsExpanded notification.
            if (!supported) IsExpanded = false; 
            return supported;
        }
    }

    public bool IsEnabled
    {
        get { return isEnabled; }
        set {
            // Any real change, on or off, marks routing for applying.
            if (value != isEnabled) {
                isEnabled = value;
                mwvm.ApplyRoutingMode = true;
                OnPropertyChanged("IsEnabled");
            }
        }
    }

    public ObservableCollection<AdapterEntry> RoutingTableEntries
    {
        get { return routes; }
    }

    public AdapterEntry SelectedRoutingTableEntry
    {
        get { return selectedRouteEntry; }
        set {
            if (value != selectedRouteEntry) {
                selectedRouteEntry = value;
                OnPropertyChanged("SelectedRoutingTableEntry");
            }
        }
    }

    public ICommand RemoveRoutingTableEntryCommand {
        get {
            if (removeRouteEntry == null) {
                // Built once on first read and then reused. Its can-execute predicate always
                // returns true, so the null check is what stops an empty selection from setting
                // the flag.
                removeRouteEntry = new RelayCommand(
                    p =>
                    {
                        if (selectedRouteEntry == null) return;
                        mwvm.ApplyRoutingMode = true;
                        RoutingTableEntries.Remove(selectedRouteEntry);
                    },
                    p => true);
            }
            return removeRouteEntry;
        }
    }

    public AdapterEntry CurrentRoutingTableEntry
    {
        get { return routeEntry; }
        private set {
            if (value != routeEntry) {
                routeEntry = value;
                OnPropertyChanged("CurrentRoutingTableEntry");
            }
        }
    }

    public ICommand AddRoutingTableEntryCommand
    {
        get {
            if (addRouteEntry == null) {
                // Checks run in order: addresses, then the network prefix, then the route limit.
                // The first failure shows an error and leaves the list and ApplyRoutingMode
                // untouched.
                addRouteEntry = new RelayCommand(
                    entry =>
                    {
                        if (!routeEntry.HasValidAddresses()) {
                            AppDialogs.Messages.ShowError("Invalid IP addresses/gateway.");
                            return;
                        }

                        if (!routeEntry.IsNetworkAddress()) {
                            AppDialogs.Messages.ShowError("Invalid network prefix length.");
                            return;
                        }

                        // At 50 entries the add is refused, so this command never grows the list
                        // past 50.
                        if (RoutingTableEntries.Count >= 50) {
                            AppDialogs.Messages.ShowError("Only 50 routes are allowed.");
                            return;
                        }

                        mwvm.ApplyRoutingMode = true;
                        // The composed object itself goes into the list, and the editor then gets
                        // a new AdapterEntry built from it, so further edits act on a different
                        // object than the stored route.
                        RoutingTableEntries.Add(routeEntry);
                        CurrentRoutingTableEntry = new AdapterEntry(routeEntry);
                    },
                    entry => true);
            }
            return addRouteEntry;
        }
    }

    public Dictionary<AdapterEntry.LanWanInterface,String> NetworkInterfaceOptions
    {
        get { return AdapterEntry.InterfaceNames; }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string name) {
        // Copying the handler to a local means a subscriber removed between the null check and the
        // call cannot cause a null invocation.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null) {
            handler(this, new PropertyChangedEventArgs(name));
        }
    }

    public void Reset() {
        IsEnabled = false;
        IsExpanded = false;
        RoutingTableEntries.Clear();
        CurrentRoutingTableEntry = new AdapterEntry();
        // Cleared last because setting IsEnabled to false above raises the flag again when it
        // changes.
        mwvm.ApplyRoutingMode = false;
    }

    private RouterSettingsViewModel mwvm;
    private bool isExpanded;
    private bool isEnabled;
    private ObservableCollection<AdapterEntry> routes;
    private AdapterEntry selectedRouteEntry;
    private AdapterEntry routeEntry;
    private RelayCommand addRouteEntry;
    private RelayCommand removeRouteEntry;
}
