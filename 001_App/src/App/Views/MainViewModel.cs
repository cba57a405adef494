using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;
using ControlCenter;

namespace App.Views
{
    /// <summary>
    ///     Represents our shared data model.
    /// </summary>
    internal sealed partial class MainViewModel : INotifyPropertyChanged, IStatusNotifier, IDeviceStateNotifier
    {
        #region Public Properties

        #region Commands

        /// <summary>
        ///  Gets the command that imports a certificate authority certificate.
        /// </summary>
        public RelayCommand ImportCACommand
        {
            get
            {
                // The command is created once on first access; its can-execute predicate always
                // returns true.
                if (lxe == null)
                {
                    lxe = new RelayCommand(
                        p => this.ImportCACertificate(),
                        p => true);
                }
                return lxe;
            }
        }

        /// <summary>
        /// Opens a file dialog that allows the user to import a certificate authority certificate.
        /// </summary>
        private void ImportCACertificate()
        {
            // Configure open file dialog box 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = Properties.Resources.ImportCACertificateDialog_DefaultExtension; // Default file extension 
            dlg.Filter = Properties.Resources.ImportCACertificateDialog_FileTypeFilter; // Filter files by extension 
            dlg.Multiselect = false; // Allow only one file to be selected.
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); // Select the user's profile.

            // Show open file dialog box 
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // Check the extension.
                    if (Path.GetExtension(dlg.FileName) != Properties.Resources.ImportCACertificateDialog_DefaultExtension)
                    {
                        // Invalid certificate
                        StartupApp.Dialogs.ShowMessage(
                            Properties.Resources.ImportCACertificate_InvalidExtension,
                            System.Windows.MessageBoxImage.Error);
                        // Returning here skips the import entirely; nothing is written to the
                        // user's local path.
                        return;
                    }

                    // Assemble the path.
                    String certificatePath = Path.Combine(AppEnvironment.GetInstance().GetLocalPathForUser(), Controller.Constants.CA_CERT_FILENAME);

                    // Try to import the certificate.
                    if (ImportService.GetInstance().TryImportCertificate(dlg.FileName, certificatePath))
                    {
                        // Refresh credentials
                        AppEnvironment.GetInstance().RefreshCredentials();

                        // Signal a success
                        StartupApp.Dialogs.ShowMessage(
                            Properties.Resources.SRDACertificate_Imported,
                            System.Windows.MessageBoxImage.Information);
                    }
                    else
                    {
                        // Certificate rejected
                        StartupApp.Dialogs.ShowMessage(
                            Properties.Resources.SRDACertificate_InvalidFormat,
                            System.Windows.MessageBoxImage.Error);
                    }
                }
                catch (FileNotFoundException e)
                {
                    // A missing file shows the exception's own message to the user.
                    Logger.Warning("Couldn't import the certificate: " + e.Message);
                    StartupApp.Dialogs.ShowMessage(e.Message, System.Windows.MessageBoxImage.Error);
                }
                catch (Exception e)
                {
                    // Every other failure is reported with the generic permission message,
                    // whatever its actual cause.
                    Logger.Warning("Couldn't import the certificate: " + e.Message);
                    StartupApp.Dialogs.ShowMessage(Properties.Resources.SRDACertificate_PermissionError, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the list of options for P2P connection types.
        /// </summary>
        public Dictionary<P2PConnectionMode, String> P2PConnectionOptions
        {
            get
            {
                // Built once on first access and then reused, so every binding sees the same
                // instance.
                if (lxf == null)
                {
                    lxf = new Dictionary<P2PConnectionMode, string>();
                    lxf.Add(P2PConnectionMode.ServerOnly, Properties.Resources.Settings_P2P_CONNECTION_SETTING_SERVER_ONLY);
                    lxf.Add(P2PConnectionMode.ServerPlusPeer, Properties.Resources.Settings_P2P_CONNECTION_SETTING_SERVER_PLUS_PEER);
                }
                return lxf;
            }
        }

        /// <summary>
        /// Gets or sets the selected P2P connection option.
        /// </summary>
        public P2PConnectionMode SelectedP2PConnectionOption
        {
            get
            {
                // The stored integer is cast without range checking, so a stored value outside the
                // enum still comes back as a P2PConnectionMode; 0 is used when nothing is stored.
                return (P2PConnectionMode)SettingsStore.GetCurrent().GetValue(GlobalStateKey.P2PConnectionOption, 0);
            }
            set
            {
                // The enum is stored as its integer text and committed at once, so each change is
                // written immediately.
                SettingsStore.GetCurrent().SetValue(GlobalStateKey.P2PConnectionOption, ((int)value).ToString());
                SettingsStore.GetCurrent().Commit();
            }
        }

        /// <summary>
        /// Gets the available VPN transport protocols.
        /// </summary>
        public IList<VpnProtocolEntry> VPNTransportProtocolEntries
        {
            get
            {
                // Built once on first access; the order here, TCP then UDP, is the order the
                // options are listed in.
                if (lxg == null)
                {
                    lxg = new List<VpnProtocolEntry>();
                    lxg.Add(new VpnProtocolEntry(VPNTransportProtocolEnum.TCP, Properties.Resources.SettingsPanel_VPNProtocol_TCPOptionLabel));
                    lxg.Add(new VpnProtocolEntry(VPNTransportProtocolEnum.UDP, Properties.Resources.SettingsPanel_VPNProtocol_UDPOptionLabel));
                }
                return lxg;
            }
        }
        /// <summary>
        /// Gets or sets the selected VPN transport protocol. Internally managed by the client application, this is not communicated with the server.
        /// </summary>
        public VPNTransportProtocolEnum SelectedVPNTransportProtocol
        {
            get
            {
                return lxh;
            }
            set
            {
                // Persist the selection if necessary
                if(SettingsStore.GetCurrent().GetValue(GlobalStateKey.VPNTransportProtocol, 0) != (int)value) {
                    // UDP writes the constant named for UDP and every other value writes the one
                    // named for TCP; the guard above compares the stored value against the enum's
                    // integer value.
                    SettingsStore.GetCurrent().SetValue(GlobalStateKey.VPNTransportProtocol, (value == VPNTransportProtocolEnum.UDP) ? Controller.Constants.NETWORKCONFIGURATION_SETTING_VPN_UDP : Controller.Constants.NETWORKCONFIGURATION_SETTING_VPN_TCP);
                    SettingsStore.GetCurrent().Commit();
                }

                // The field and the change notification are handled separately from persistence,
                // so a binding re-applying the current value raises no event.
                if (lxh != value)
                {
                    lxh = value;
                    NotifyPropertyChanged("SelectedVPNTransportProtocol");
                }
            }
        }
        /// <summary>
        /// Gets the previously used VPN transport protocol value from our database.
        /// </summary>
        private VPNTransportProtocolEnum ReadPreviouslySelectedVPNTransportProtocol()
        {
            int storedValue;
            try
            {
                // Any failure while reading the store, or a stored value outside the enum, falls
                // through to TCP as the default.
                storedValue = SettingsStore.GetCurrent().GetValue(GlobalStateKey.VPNTransportProtocol, 0);
                if(Enum.IsDefined(typeof(VPNTransportProtocolEnum), storedValue))
                {
                    return (VPNTransportProtocolEnum)storedValue;
                }
            }
            catch
            { }

            // Reached when the read threw or the stored integer is not a defined member of the
            // enum.
            return VPNTransportProtocolEnum.TCP;
        }
        
        /// <summary>
        /// Registers a callback that will be triggered when the connection changes.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void AddConnectionChangedHandler(ConnectionChangedHandler callback)
        {
            lxj += callback;
        }
        /// <summary>
        /// Unregisters a connection change callback.
        /// </summary>
        /// <param name="callback">The callback to remove.</param>
        public void RemoveConnectionChangedHandler(ConnectionChangedHandler callback)
        {
            lxj -= callback;
        }

        /// <summary>
        /// Gets or sets the server protocol in use.
        /// </summary>
        public ServerProtocolKind ServerProtocol { 
            get
            {
                return lxk;
            }
            set
            {
                lxk = value;
            }
        }

        /// <summary>
        /// Gets the local client's IP addresses.
        /// </summary>
        public string LocalIP
        {
            get
            {
                string ip = string.Empty;

                // Addresses of all adapters are joined with ", "; with no adapters the result is
                // an empty string.
                foreach (NetworkHelper.NetworkAdapter entry in NetworkHelper.GetAdapters())
                {
                    string seperator = ip != string.Empty ? ", " : string.Empty;
                    ip += seperator + entry.IPAddress;
                }
                return ip;
            }
        }

        public ObservableCollection<ConnectionItem> ConnectionList
        {
            get
            {
                return this.lxl;
            }
            set
            {
                this.lxl = value;
                this.NotifyPropertyChanged("ConnectionList");
            }
        }

        /// <summary>
        /// Gets or sets the logged in user.
        /// </summary>
        public String LoggedUser
        {
            get
            {
                return this.lxm;
            }
            set
            {
                if (lxm == value)
                {
                    return;
                }
                lxm = value;
                this.NotifyPropertyChanged("LoggedUser");
            }
        }

        /// <summary>
        /// Gets or sets whether the user is signed in.
        /// </summary>
        public bool SignedIn
        {
            get
            {
                return this.lxn;
            }
            set
            {
                if (this.lxn == value)
                {
                    return;
                }

                this.lxn = value;
                this.NotifyPropertyChanged("SignedIn");
                // SignInDisplay depends on SignedIn, so its change is raised here as well.
                this.NotifyPropertyChanged("SignInDisplay");
            }
        }

        /// <summary>
        /// Gets the copy to display on the sign out/sign in button.
        /// </summary>
        public string SignInDisplay
        {
            get
            {
                if (this.SignedIn)
                {
                    if (this.ConnectionIssue)
                    {
                        return Properties.Resources.SignInDisplay_SignOut_ConnectionIssue;
                    }
                    else
                    {
                        return Properties.Resources.SignInDisplay_SignOut_Connected;
                    }
                }
                else
                {
                    return Properties.Resources.SignInDisplay_SignIn;
                }
            }
        }

        /// <summary>
        /// Returns whether the currently logged-in user is an administrator in the root folder.
        /// </summary>
        public bool IsAdministratorInRootFolder
        {
            get
            {
                DirectoryItemPermissions avm;
                // Only the first root entry is checked; an empty tree or a first entry that is not
                // a DirectoryItemPermissions means no rights.
                if (this.DirectoryViewModel.Count == 0)
                    return false;
                avm = this.DirectoryViewModel[0] as DirectoryItemPermissions;
                if (avm == null)
                    return false;
                return avm.IsAdministratorWriteUsers;
            }
        }

        /// <summary>
        /// Returns whether the currently logged-in user is an administrator in the root folder and can view operation logs.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                DirectoryItemPermissions avm;
                // Same rule as IsAdministratorInRootFolder: only the first root entry is checked,
                // and a missing or non-permission entry means false.
                if (this.DirectoryViewModel.Count == 0)
                    return false;
                avm = this.DirectoryViewModel[0] as DirectoryItemPermissions;
                if (avm == null)
                    return false;
                return avm.IsAdministratorViewStatistics;
            }
        }

        /// <summary>
        /// Returns whether the currently logged-in user can receive remote assistance requests.
        /// </summary>
        public bool CanUserReceiveAssistanceRequest
        {
            get
            {
                return this.lxo;
            }
            set
            {
                if (this.lxo != value)
                {
                    this.lxo = value;
                    this.NotifyPropertyChanged("CanUserReceiveAssistanceRequest");
                }
            }
        }

        /// <summary>
        /// Gets or sets the directory tree view.
        /// </summary>
        public ObservableCollection<DirectoryEntry> DirectoryViewModel
        {
            get
            {
                return this.lxp;
            }
            set
            {
                this.lxp = value;
                this.NotifyPropertyChanged("DirectoryViewModel");
            }
        }

        /// <summary>
        /// Gets or sets the device list tree view.
        /// </summary>
        public DeviceCollection<DeviceViewModel> DeviceViewModel
        {
            get
            {
                return this.lxq;
            }
            set
            {
                this.lxq = value;
                this.NotifyPropertyChanged("DeviceViewModel");
            }
        }

        /// <summary>
        /// Gets or sets the currently selected view model.
        /// </summary>
        public DirectoryEntry SelectedItem
        {
            get
            {
                return this.lxr;
            }
            set
            {
                if (this.lxr == value)
                {
                    // No change in selected item
                    return;
                }

                // Going from selected to not selected.
                if (this.lxr != null)
                {
                    // The old item is deselected before the new one is assigned, so at most one
                    // item keeps IsSelected set.
                    this.lxr.IsSelected = false;
                }

                // Deselect device.
                if (value as DeviceViewModel != null)
                {
                    this.SelectedDevice = value as DeviceViewModel;
                }
                else
                {
                    this.SelectedDevice = null;
                }

                this.lxr = value;

                // Going from not selected to selected.
                if (this.lxr != null)
                {
                    this.lxr.IsSelected = true;
                }

                // Notify the property changed event listeners.
                this.NotifyPropertyChanged("SelectedItem");
                // SelectedDevice is raised again here even though its own setter already raised
                // it.
                this.NotifyPropertyChanged("SelectedDevice");
            }
        }

        /// <summary>
        /// Gets or sets the selected device.
        /// </summary>
        public DeviceViewModel SelectedDevice
        {
            get
            {
                return this.lxs;
            }
            set
            {
                // The access buttons are set only when the new device has DeviceInfo; with
                // null or a device without info they are off.
                this.lxs = value;
                this.DeviceAccessButtonEnabled = false;
                this.VpnAccessButtonEnabled = false;

                // Update our button enabled/disabled state.
                if (this.lxs != null)
                {
                    if (this.lxs.DeviceInfo != null)
                    {
                        // Update the button enabled/disabled state

                        this.DeviceAccessButtonEnabled = this.lxs.DeviceInfo.IsAvailableForDesktop;
                        this.VpnAccessButtonEnabled = this.lxs.DeviceInfo.IsAvailableForVPN;

                        // Expanding and selecting the device keeps the tree in step when the
                        // device is chosen directly rather than through SelectedItem.
                        this.lxs.IsExpanded = true;
                        this.lxs.IsSelected = true;
                    }
                }

                // The update button is refreshed on every assignment, including null, so it never
                // shows a state left from the previous device.
                this.RefreshUpdateButtons();

                // Notify the property changed event listeners.
                this.NotifyPropertyChanged("SelectedDevice");
            }
        }


        /// <summary>
        /// Updates the "Update" button.
        /// </summary>
        public void RefreshUpdateButtons()
        {
            // Update actions are offered only when a device with DeviceInfo is selected and
            // reports update actions as available; otherwise the button is reset.
            if ((this.lxs != null) && (this.lxs.DeviceInfo != null) && this.lxs.DeviceInfo.IsAvailableForUpdateActions)
            {
                this.ApplyUpdateState(this.lxs.DeviceInfo.UpdateStatus);
                return;
            }

            this.ResetUpdateButtons();
        }


        /// <summary>
        /// Updates the update button display text based on the device's update status.
        /// </summary>
        /// <param name="status">The status to parse.</param>
        public void ApplyUpdateState(UpdateInfo.UpdateState status)
        {
            // Default to an enabled button
            bool buttonEnabled = true;

            switch (status)
            {
                case UpdateInfo.UpdateState.UpToDate:
                    this.UpdateButtonDisplay = Properties.Resources.DeviceUpdateStatus_UpToDate;
                    break;

                case UpdateInfo.UpdateState.BehindBySomeVersions:
                case UpdateInfo.UpdateState.Existing:
                    this.UpdateButtonDisplay = Properties.Resources.DeviceUpdateStatus_UpgradeAvailable;
                    break;

                // A stale server shows the up-to-date text but disables the button.
                case UpdateInfo.UpdateState.StaleServer:
                    this.UpdateButtonDisplay = Properties.Resources.DeviceUpdateStatus_UpToDate;
                    buttonEnabled = false;
                    break;

                case UpdateInfo.UpdateState.Unknown:
                    this.UpdateButtonDisplay = Properties.Resources.DeviceUpdateStatus_UpToDate;
                    break;

                // Any other state leaves the display text unchanged while the button is still
                // enabled.
                default:
                    break;
            }

            // Set the enabled/disabled state at the end of the execution.
            this.UpdateButtonEnabled = buttonEnabled;
        }

        /// <summary>
        /// Disables the update button.
        /// </summary>
        public void ResetUpdateButtons()
        {
            this.UpdateButtonEnabled = false;
            this.UpdateButtonDisplay = Properties.Resources.DeviceUpdateStatus_UpToDate;
        }

        /// <summary>
        /// Gets the device collection view and sorting settings.
        /// </summary>
        public ListCollectionView DeviceCollectionView
        {
            get
            {
                return this.lxt;
            }
            set
            {
                this.lxt = value;
                this.NotifyPropertyChanged("DeviceCollectionView");
            }
        }

        /// <summary>
        /// Gets or sets whether the device access button is enabled.
        /// </summary>
        public bool DeviceAccessButtonEnabled
        {
            get
            {
                return this.lxu;
            }
            set
            {
                this.lxu = value;
                this.NotifyPropertyChanged("DeviceAccessButtonEnabled");
            }
        }

        /// <summary>
        /// Gets or sets whether the VPN access button is enabled.
        /// </summary>
        public bool VpnAccessButtonEnabled
        {
            get
            {
                return this.lxv;
            }
            set
            {
                this.lxv = value;
                this.NotifyPropertyChanged("VpnAccessButtonEnabled");
            }
        }

        /// <summary>
        /// Gets or sets whether the update button is enabled.
        /// </summary>
        public bool UpdateButtonEnabled
        {
            get
            {
                return this.lxw;
            }
            set
            {
                this.lxw = value;
                this.NotifyPropertyChanged("UpdateButtonEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the display for the update button.
        /// </summary>
        public string UpdateButtonDisplay
        {
            get
            {
                return this.lxx;
            }
            set
            {
                this.lxx = value;
                this.NotifyPropertyChanged("UpdateButtonDisplay");
            }
        }

        /// <summary>
        /// Gets or sets the number of online devices.
        /// </summary>
        public int OnlineDeviceCount
        {
            get
            {
                return this.lxy;
            }
            set
            {
                if (this.lxy != value)
                {
                    this.lxy = value;
                    this.NotifyPropertyChanged("OnlineDeviceCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of offline devices.
        /// </summary>
        public int OfflineDeviceCount
        {
            get
            {
                return this.lxz;
            }
            set
            {
                if (this.lxz != value)
                {
                    this.lxz = value;
                    this.NotifyPropertyChanged("OfflineDeviceCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of total devices.
        /// </summary>
        public int TotalDeviceCount
        {
            get
            {
                return this.lya;
            }
            set
            {
                if (this.lya != value)
                {
                    this.lya = value;
                    this.NotifyPropertyChanged("TotalDeviceCount"); 
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of licensed devices.
        /// </summary>
        public int LicensedDeviceCount
        {
            get
            {
                return this.lyb;
            }
            set
            {
                if (this.lyb != value)
                {
                    this.lyb = value;
                    this.NotifyPropertyChanged("LicensedDeviceCount");
                }
            }
        }

        /// <summary>
        /// Computes device counts.
        /// </summary>
        public void RecountDevices()
        {
            int licenseCount = 0;
            int onlineCount = 0;
            int offlineCount = 0;

            // Each device must have DeviceInfo; a null DeviceInfo throws here.
            foreach (DeviceViewModel device in DeviceViewModel)
            {
                // A licensed device is counted whether it is online or not, so the licensed count
                // is independent of the other two.
                licenseCount += device.DeviceInfo.HasSoftwareLicense ? 1 : 0;
                onlineCount += device.DeviceInfo.IsOnline ? 1 : 0;
                offlineCount += device.DeviceInfo.IsOnline ? 0 : 1;
            }

            LicensedDeviceCount = licenseCount;
            OnlineDeviceCount = onlineCount;
            OfflineDeviceCount = offlineCount;
            // Each device is either online or offline, so the total equals the number of devices;
            // for example 3 online and 2 offline give 5.
            TotalDeviceCount = OnlineDeviceCount + OfflineDeviceCount;
        }

        /// <summary>
        /// Gets the directory drag handler.
        /// </summary>
        public TreeDragHandler DirectoryDragHandler
        {
            get
            {
                if (this.lyc == null)
                {
                    this.lyc = new TreeDragHandler();
                }

                return this.lyc;
            }
        }

        /// <summary>
        /// Gets or gets the user's username.
        /// </summary>
        public String UserName
        {
            get
            {
                return lyd;
            }
            set
            {
                if (lyd == value)
                {
                    return;
                }
                lyd = value;
                // The store is updated but not committed here.
                SettingsStore.GetCurrent().SetValue(GlobalStateKey.LastUsername, value);
                this.NotifyPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        public String Domain
        {
            get
            {
                return lye;
            }
            set
            {
                this.lye = value;
                // Setting Domain also overwrites DomainEdit, so any pending edit is replaced by
                // the new value.
                this.DomainEdit = value;
                SettingsStore.GetCurrent().SetValue(GlobalStateKey.LastDomain, value);
                this.NotifyPropertyChanged("Domain");
            }
        }

        /// <summary>
        /// Gets or sets the domain edit.
        /// </summary>
        public String DomainEdit
        {
            get
            {
                return lyf;
            }
            set
            {
                this.lyf = value;
                this.NotifyPropertyChanged("DomainEdit");
            }
        }

        /// <summary>
        /// Gets or sets the user's password.
        /// </summary>
        public String UserPassword
        {
            get
            {
                return lyg;
            }
            set
            {
                this.lyg = value;
                this.NotifyPropertyChanged("UserPassword");
            }
        }

        /// <summary>
        /// Gets or sets the account ID.
        /// </summary>
        public int AccountID
        {
            get
            {
                return lyh;
            }
            set
            {           
                lyh = value;
            }
        }

        /// <summary>
        /// Gets or sets the server's address.
        /// </summary>
        public String ServerAddress
        {
            get
            {
                return lyi;
            }
            set
            {
                lyi = value;
                // Stored without a commit, and on every assignment even when the value is
                // unchanged.
                SettingsStore.GetCurrent().SetValue(GlobalStateKey.LastServerAddress, value);
                this.NotifyPropertyChanged("ServerAddress");
            }
        }

        /// <summary>
        /// Gets or sets the second address of the server.
        /// </summary>
        public String ServerAddress2
        {
            get
            {
                return lyj;
            }
            set
            {
                lyj = value;
                SettingsStore.GetCurrent().SetValue(GlobalStateKey.LastServerAddress2, value);
                this.NotifyPropertyChanged("ServerAddress2");
            }
        }

        /// <summary>
        /// Gets or sets the last server error message.
        /// </summary>
        public string LastServerError
        {
            get
            {
                return this.lyk;
            }
            set
            {
                this.lyk = value;
                this.NotifyPropertyChanged("LastServerError");
            }
        }

        public string ServerConnectionStatusDisplay2
        {
            get
            {
                // Returns the last server error or, when it is null or empty, an empty string; no
                // change notification is raised for this property when LastServerError changes.
                if (!string.IsNullOrEmpty(this.lyk))
                {
                    return this.lyk;
                }

                return string.Empty;
            }
        }
        #endregion

    }
}
