/*
 * Backs an editor for the list of VPN static IP pools shown with a RouterSettingsViewModel. The
 * user fills IPFrom, IPTo and SubnetMask; the add command validates them and appends a pool entry,
 * and the remove command drops the selected one. Every edit of the inputs or the list sets
 * ApplyVPN to true on the parent. It subscribes to the parent's PropertyChanged so that
 * IsSupported is raised again when the router or USB mode changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using App.Network;

internal sealed class StaticIpPoolViewModel : INotifyPropertyChanged
{
    #region Private Fields

    private RouterSettingsViewModel _vm;

    private bool m_isExpanded;

    #region VPN Configs

    private bool m_enableVpnStaticIpPool;

    private string m_ipFrom;

    private string m_ipTo;

    private string m_subnetMask;


    private readonly ObservableCollection<IpPoolEntry> m_iPPools = new ObservableCollection<IpPoolEntry>();

    private IpPoolEntry m_selectedIPPool;

    #endregion

    #region EventHandlers

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Commands

    private ICommand m_addStaticIpPoolCmd;

    private ICommand m_removeStaticIpPoolCmd;

    #endregion

    #endregion

    public StaticIpPoolViewModel(RouterSettingsViewModel vm)
    {
        _vm = vm;
        _vm.PropertyChanged += OnVmPropertyChanged;
    }

    private void OnVmPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only these two parent properties feed IsSupported, so other changes are ignored.
        if (e.PropertyName == "SelectedRouter" || e.PropertyName == "IsUSB")
            RaisePropertyChanged("IsSupported");
    }

    #region Properties

    public bool IsExpanded
    {
        get { return m_isExpanded; }
        set
        {
            // Raises a change only when the value actually flips, unlike the VPN input setters
            // below.
            if (value != m_isExpanded)
            {
                m_isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
    }

    public bool IsSupported
    {
        get
        {
            // USB mode counts as supported whatever router is selected, even none.
            if (_vm.IsUSB)
                return true;

            bool returnValue = false;
            var selectedRouter = _vm.SelectedRouter;

            if (selectedRouter != null)
            {
                // Supported from build 1009, or when the protocol level is at least
                // FirmwareLimits.VPNFeatureFirmwareRelease; with no router selected the result
                // stays false.
                returnValue = selectedRouter.FirmwareBuild >= 1009 || !(selectedRouter.GetProtocolLevel() < FirmwareLimits.VPNFeatureFirmwareRelease);
            }

            if (returnValue == false)
            {
                // Reading the property collapses the section whenever it is unsupported, so
                // bindings that evaluate IsSupported also reset IsExpanded.
                IsExpanded = false;
            }

            return returnValue;
        }

    }

    public bool VPNStaticIpPoolEnabled
    {
        get { return m_enableVpnStaticIpPool; }
        set
        {
            m_enableVpnStaticIpPool = value;
            // Every set marks the parent's VPN settings for applying, even when the value is
            // unchanged or comes from ResetState or a successful add.
            _vm.ApplyVPN = true;
            RaisePropertyChanged("VPNStaticIpPoolEnabled");
        }
    }

    public string IPFrom
    {
        get { return m_ipFrom; }
        set
        {
            m_ipFrom = value;
            _vm.ApplyVPN = true;
            RaisePropertyChanged("IPFrom");
        }
    }

    public string IPTo
    {
        get { return m_ipTo; }
        set
        {
            m_ipTo = value;
            _vm.ApplyVPN = true;
            RaisePropertyChanged("IPTo");
        }
    }

    public string SubnetMask
    {
        get { return m_subnetMask; }
        set
        {
            m_subnetMask = value;
            _vm.ApplyVPN = true;
            RaisePropertyChanged("SubnetMask");
        }
    }

    public ObservableCollection<IpPoolEntry> IPPools => m_iPPools;

    public IpPoolEntry SelectedIPPool
    {
        get { return m_selectedIPPool; }
        set
        {
            m_selectedIPPool = value;
            RaisePropertyChanged("SelectedIPPool");
        }
    }

    #endregion

    #region Commands

    public ICommand VPNStaticIpPoolAddCommand
    {
        get
        {
            if (m_addStaticIpPoolCmd == null)
            {
                // Created once on first read. CanExecute is always true, so invalid input is
                // caught by ValidateUserInput instead.
                m_addStaticIpPoolCmd = new RelayCommand((o) => VPNStaticIpPoolAdd(), (o) => true);
            }
            return m_addStaticIpPoolCmd;
        }
    }

    public ICommand VPNStaticIpPoolRemoveCommand
    {
        get
        {
            if (m_removeStaticIpPoolCmd == null)
            {
                m_removeStaticIpPoolCmd = new RelayCommand((o) =>
                {
                    // With nothing selected, the command does nothing and leaves ApplyVPN as it
                    // is.
                    if (SelectedIPPool != null)
                    {
                        m_iPPools.Remove(SelectedIPPool);
                        _vm.ApplyVPN = true;
                    }
                }, (o) => true);
            }
            return m_removeStaticIpPoolCmd;
        }
    }

    #endregion

    #region Static IP POOL Validation 

    /// <summary>
    /// Checks run in order and stop at the first failure, showing one error dialog and returning
    /// false.
    /// </summary>
    private bool ValidateUserInput()
    {
        uint ipFromAddr;
        uint ipToAddr;

        //Check if the user has provided the required information
        if (!NetworkHelper.IsValidIPv4(m_ipFrom))
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_IPFromInvalid, MessageBoxImage.Error);
            return false;
        }
        if (!NetworkHelper.IsValidIPv4(m_ipTo))
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_IPToInvalid, MessageBoxImage.Error);
            return false;
        }
        if (!NetworkHelper.IsValidIPv4(m_subnetMask))
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_SubnetMaskInvalid, MessageBoxImage.Error);
            return false;
        }
        // Parsing repeats after the IsValidIPv4 checks; any exception from parsing or conversion
        // shows the same message as the format check.
        try
        {
            ipFromAddr = NetworkHelper.ToIpNumber(System.Net.IPAddress.Parse(m_ipFrom));
        }
        catch
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_IPFromInvalid, MessageBoxImage.Error);
            return false;
        }
        try
        {
            ipToAddr = NetworkHelper.ToIpNumber(System.Net.IPAddress.Parse(m_ipTo));
        }
        catch
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_IPToInvalid, MessageBoxImage.Error);
            return false;
        }
        try
        {
            //Check if the subnetmask is valid
            System.Net.IPAddress.Parse(m_subnetMask);
        }
        catch
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_SubnetMaskInvalid, MessageBoxImage.Error);
            return false;
        }
        // Both addresses are tested against the one mask entered, so the range cannot span
        // subnets.
        if (!NetworkHelper.InSameSubnet(m_ipFrom, m_subnetMask, m_ipTo, m_subnetMask))
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_IPNotWithinSubnet, MessageBoxImage.Error);
            return false;
        }
        // The range must be strictly ascending by the numbers ToIpNumber gives, so the same
        // address in both fields is rejected.
        if (!(ipFromAddr < ipToAddr))
        {
            AppDialogs.Current.ShowMessage(SynchClass.VPN_IPFromLessThanIPTo, MessageBoxImage.Error);
            return false;
        }
        return true;
    }

    #endregion

    #region prop changed

    protected void RaisePropertyChanged(string propertyName)
    {
        // With no subscribers, nothing is raised.
        if (this.PropertyChanged != null)
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Helpers

    public void ResetState()
    {
        IsExpanded = false;
        m_iPPools.Clear();
        IPFrom = string.Empty;
        IPTo = string.Empty;
        SubnetMask = string.Empty;
        VPNStaticIpPoolEnabled = false;
        SelectedIPPool = null;
        // Set last because the property setters above each switch ApplyVPN back to true; moving it
        // earlier would leave a reset form marked as changed.
        _vm.ApplyVPN = false;
    }

    private void VPNStaticIpPoolAdd()
    {
        if (ValidateUserInput())
        {
            IpPoolEntry vpnPool = new IpPoolEntry(m_ipFrom, m_ipTo, m_subnetMask);

            // Relies on IpPoolEntry's equality; a duplicate is ignored without a message and the
            // inputs stay filled.
            if (!m_iPPools.Contains(vpnPool))
            {
                m_iPPools.Add(vpnPool);
                // Inputs are cleared only after a new entry is added, so after a failed validation
                // the user can correct them.
                IPFrom = string.Empty;
                IPTo = string.Empty;
                SubnetMask = string.Empty;
                _vm.ApplyVPN = true;
            }
        }
    }

    #endregion
}
