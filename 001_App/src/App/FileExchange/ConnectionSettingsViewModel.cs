/*
 * Bindable state for a connection-settings and device screen: importing a connection file, the
 * direct-connection mode and VPN transport protocol kept in SettingsStore, sign-in status, the
 * device tree and grid selection, device count tiles, and user and server account fields. Most
 * setters store a backing field and raise PropertyChanged through Notify, and some also write the
 * value to SettingsStore. Option lists, the import command and the drag handler are built lazily
 * on first read and cached. Selecting an item runs in a chain: SelectedItem sets SelectedDevice,
 * which sets the access button flags and calls UpdateButtonStatus, which sets the update button
 * label and enablement.
 */
using ControlCenter;
using ControlCenter.Properties;
using ControlCenterResources;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using Microsoft.Maps.MapControl.WPF;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;
using static ControlCenter.ConnectionDataContainer;

namespace App.FileExchange
{
    internal sealed partial class ConnectionSettingsViewModel : INotifyPropertyChanged, IServerMessageSink, IServerSessionAware
    {
        #region Properties

        #region Import Connection Files

        #region ImportCACommand

        /// <summary>
        /// The command is created on first read and cached in kxb, so bindings always get the same
        /// instance. Its can-execute predicate always returns true, so the command is never
        /// disabled.
        /// </summary>
        public RelayCommand ImportCACommand
        {
            get { return kxb ?? (kxb = new RelayCommand(_ => ImportCA(), _ => true)); }
        }

        /// <summary>
        /// Shows an open-file dialog limited to .ova files and checks the extension again. It then
        /// passes the chosen file and a destination path under the app folder to the importer. On
        /// success the connections are reloaded. Every exception is logged and shown in a message
        /// box instead of being passed to the caller.
        /// </summary>
        private void ImportCA()
        {

            string newPath;

            Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".ova",
                Filter = "Connection Files (.ova)|*.ova",
                Multiselect = false,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
            };
            if (openDialog.ShowDialog() == true)
            {
                try
                {
                    // The extension is checked again because a user can type any name into the
                    // dialog. The string comparison is case-sensitive, so "data.OVA" gives ".OVA"
                    // and is rejected.
                    if (Path.GetExtension(openDialog.FileName) != ".ova")
                    {
                        MessageBoxes.ShowMessageBox("Only files with an .ova extension are eligible.", MessageBoxImage.Error);

                        return;
                    }
                  
                    // The imported file always goes to the same fixed name under the app path,
                    // whichever source file was chosen.
                    newPath = Path.Combine(AppDataLocator.GetinstanceOfUI().GetAppPath(), CONNECTION_FILE_NAME);

                    // A false result shows the import-empty message and does not reload the
                    // connections.
                    bool connected = CertificateImporter.GetinstanceOfVPNConnectManager().Import(openDialog.FileName, newPath);
                    if (connected)
                    {
                        // The reload runs only after a successful import, so the UI sees the new
                        // file.
                        AppDataLocator.GetinstanceOfUI().ReloadConnections();
                        MessageBoxes.ShowMessageBox(Resources.ConnectionFilesImportSuccess, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBoxes.ShowMessageBox(Resources.ConnectionFilesImportEmpty, MessageBoxImage.Error);
                    }


                }
                catch (FileNotFoundException fnfe)
                {
                    // FileNotFoundException is caught before the general handler so its own
                    // message can be shown. Every other exception shows a fixed generic text and
                    // only its message is logged.
                    Logger.Error("ControlCenterViewModel.Import: " + fnfe.Message);
                    MessageBoxes.ShowMessageBox(fnfe.Message, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    Logger.Error("ControlCenterViewModel.Import: " + ex.Message);
                    MessageBoxes.ShowMessageBox("An error occured while trying to import connection files.", MessageBoxImage.Error);
                }
                
        }
        }
        #endregion
        #endregion

        #region P2P Connection

        /// <summary>
        /// The dictionary is built once and cached in kxc. Client maps to the outgoing label and
        /// Listen to the incoming label.
        /// </summary>
        public Dictionary<ConnectMode, string> P2PConnectionOptions
        {
            get
            {
                if (kxc == null)
                {
                    kxc = new Dictionary<ConnectMode, string>();
                    kxc.Add(ConnectMode.Client, Resources.Outgoing);
                    kxc.Add(ConnectMode.Listen, Resources.Incoming);
                }

                return kxc;
            }
        }

        /// <summary>
        /// This property has no backing field. Each get reads "DirectConnectionListenMode" from
        /// SettingsStore and defaults to Client. Each set stores the enum as an integer string and
        /// flushes at once.
        /// </summary>
        public ConnectMode SelectedP2PConnectionOption
        {
            get { return (ConnectMode)SettingsStore.GetInstance().GetIntValue("DirectConnectionListenMode", (int)ConnectMode.Client); }
            set
            {
                SettingsStore.GetInstance().SetValue("DirectConnectionListenMode", ((int)value).ToString());
                SettingsStore.GetInstance().Flush();
            }
        }

        #endregion P2P Connection

        #region IVPN_TCP_UDP

        /// <summary>
        /// Built once and cached in kxd, always with TCP first and UDP second.
        /// </summary>
        public IList<VpnProtocolEntry> VPNTransportProtocolEntries
        {
            get
            {
                if (kxd == null)
                {
                    kxd = new List<VpnProtocolEntry>();
                    kxd.Add(new VpnProtocolEntry(ControlCenter.VPNTransportProtocolEnum.TCP, Resources.VPNTransportProtocolTCP));
                    kxd.Add(new VpnProtocolEntry(ControlCenter.VPNTransportProtocolEnum.UDP, Resources.VPNTransportProtocolUDP));
                }

                return kxd;
            }
        }

        /// <summary>
        /// The setter has two separate checks. The store is written only when the stored value
        /// differs, and the field and notification change only when the field differs. The getter
        /// returns the field, not the store. Example: store and field both hold TCP and UDP is set;
        /// the store gets the UDP constant and is flushed, the field becomes UDP and the
        /// notification fires. Setting UDP a second time does neither.
        /// </summary>
        public VPNTransportProtocolEnum SelectedVPNTransportProtocol
        {
            set
            {
                // only apply the value if it is different from the registry

                if (SettingsStore.GetInstance().GetIntValue(VPN_TRANSPORT_PROTOCOL, (int)VPNTransportProtocolEnum.TCP) != (int)value)
                {
                    // Any value other than UDP is written as the TCP constant.
                    SettingsStore.GetInstance().SetValue(VPN_TRANSPORT_PROTOCOL, (value == VPNTransportProtocolEnum.UDP ? VPN_TRANSPORT_PROTOCOL__UDP : VPN_TRANSPORT_PROTOCOL__TCP));
                    SettingsStore.GetInstance().Flush();
                }

                // only update the binding if it is different from the value

                if (vpnTransportProtocol != value)
                {
                    vpnTransportProtocol = value;
                    Notify("SelectedVPNTransportProtocol");
                }
            }
            get { return this.vpnTransportProtocol; }
        }

        /// <summary>
        /// Reads the stored integer, with TCP as the default, and accepts it only when it is a
        /// defined member of VPNTransportProtocolEnum. An undefined number, or an exception thrown
        /// by the store, falls back to TCP.
        /// </summary>
        private VPNTransportProtocolEnum GetVPNTransportProtocol()
        {
            int intValue;

            try
            {
                intValue = SettingsStore.GetInstance().GetIntValue(VPN_TRANSPORT_PROTOCOL, (int)VPNTransportProtocolEnum.TCP);
                if (Enum.IsDefined(typeof(VPNTransportProtocolEnum), intValue))
                    return (VPNTransportProtocolEnum)intValue;
            }
            catch { }

            return VPNTransportProtocolEnum.TCP;
        }

        #endregion IVPN_TCP_UDP

        #region IServerProtocol

        /// <summary>
        /// Add and remove change kxg without a lock. Each pass reads the current delegate, builds a
        /// combined or reduced delegate, and swaps it in only if kxg still holds the value it read.
        /// If another thread changed kxg in the meantime, the loop retries with the newer value, so
        /// no subscription is lost.
        /// </summary>
        public event StatusChangedHandler ServerProtocolEvent
        {
            add
            {
                StatusChangedHandler value2;
                StatusChangedHandler eventHandler = this.kxg;
                do
                {
                    value2 = eventHandler;
                    StatusChangedHandler value3 = (StatusChangedHandler)Delegate.Combine(value2, value);
                    // CompareExchange returns the value kxg held before the call. When that equals
                    // value2, the swap took place and the loop ends.
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.kxg, value3, value2);
                }
                while (eventHandler != value2);
            }
            remove
            {
                StatusChangedHandler value2;
                StatusChangedHandler eventHandler = this.kxg;
                do
                {
                    value2 = eventHandler;
                    StatusChangedHandler value3 = (StatusChangedHandler)Delegate.Remove(value2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.kxg, value3, value2);
                }
                while (eventHandler != value2);
            }
        }

        /// <summary>
        /// A plain property. Setting it raises no PropertyChanged.
        /// </summary>
        public ProtocolClient ServerProtocol
        {
            get
            {
                return this.serverProtocol;
            }
            set
            {
                this.serverProtocol = value;
            }
        }

        #endregion IServerProtocol

        /// <summary>
        /// Computed on every read by listing the network adapters and joining their addresses with
        /// commas and no spaces. Example: adapters with addresses A and B give "A,B". With no
        /// adapters the result is an empty string.
        /// </summary>
        public string LocalIP
        {
            get
            {
                string localIP = string.Empty;
                foreach (NetworkHelper.NetworkAdapterInfo adapter in NetworkHelper.GetNetworkAdapters())
                {
                    localIP = localIP + (localIP != string.Empty ? "," : string.Empty) + adapter.Address;
                }

                return localIP;
            }
        }

        /// <summary>
        /// Assigning a new collection raises the notification. Adding or removing items is reported
        /// by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ConnectionItem> ConnectionList
        {
            get
            {
                return this.connectionList;
            }
            set
            {
                connectionList = value;
                Notify("ConnectionList");
            }
        }        

        public string LoggedUser
        {
            get
            {
                return this.kxj;
            }
            set
            {
                if (this.kxj == value) return;
                this.kxj = value;
                Notify("LoggedUser");
            }
        }

        /// <summary>
        /// SignInDisplay is notified too, because its text depends on SignedIn.
        /// </summary>
        public bool SignedIn
        {
            get
            {
                return this.kxk;
            }
            set
            {
                if (this.kxk == value) return;
                this.kxk = value;
                Notify("SignedIn");
                Notify("SignInDisplay");

            }
        }

        /// <summary>
        /// The not-signed-in text takes priority. ConnectionIssue only changes the text once the
        /// user is signed in.
        /// </summary>
        public string SignInDisplay
        {
            get
            {
                if (!SignedIn)
                    return "You are not signed in";
                else if (ConnectionIssue)
                    return "No server connection.";
                else
                    return "You are signed in";
            }
        }

        /// <summary>
        /// Only the first root item of the directory tree is checked. An empty tree, or a first
        /// item that is not an OrganizationTreeItem, gives false. The result is its
        /// IsAdministratorWriteUsers flag.
        /// </summary>
        public bool IsAdministratorInRootFolder
        {
            get
            {
                if (DirectoryViewModel.Count == 0) { return false; }
                var organizationTreeItem = DirectoryViewModel[0] as OrganizationTreeItem;
                if (organizationTreeItem == null) { return false; }
                return organizationTreeItem.IsAdministratorWriteUsers;
            }
        }

        /// <summary>
        /// Same check as IsAdministratorInRootFolder, but it returns the first root item's
        /// IsAdministratorViewStatistics flag.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                if (DirectoryViewModel.Count == 0) { return false; }
                var organizationTreeItem = DirectoryViewModel[0] as OrganizationTreeItem;
                if (organizationTreeItem == null) { return false; }
                return organizationTreeItem.IsAdministratorViewStatistics;
            }
        }

        public bool CanUserReceiveAssistanceRequest
        {
            get
            {
                return this.kxl;
            }
            set
            {
                if (this.kxl != value)
                {
                    this.kxl = value;
                    Notify("CanUserReceiveAssistanceRequest");
                }
            }
        }

        #region DeviceView

        #region DirectoryView.ViewModel

        /// <summary>
        /// Replacing the tree notifies only "DirectoryViewModel", not the two administrator
        /// properties that read its first item.
        /// </summary>
        public ObservableCollection<TreeItem> DirectoryViewModel
        {
            get
            {
                return this.devices;
            }
            set
            {
                this.devices = value;
                Notify("DirectoryViewModel");

            }
        }

        #endregion

        #region DeviceGridView.ViewModel

        public ViewModelCollection<DeviceListItem> DeviceViewModel
        {
            get
            {
                return this.kxn;
            }
            set
            {
                this.kxn = value;
                Notify("DeviceViewModel");

            }
        }
        #endregion        

        #region ClickButton

        /// <summary>
        /// Assigning the same reference again does nothing. Otherwise the previous item is
        /// deselected, SelectedDevice is set to the new item if it is a DeviceListItem or to null
        /// if not, and then the new item is stored and marked selected.
        /// </summary>
        public TreeItem SelectedItem
        {
            get
            {
                return this.kxo;
            }
            set
            {
                if (this.kxo == value)
                {
                    return; // selection not changed
                }

                if (this.kxo != null)
                {
                    this.kxo.IsSelected = false;
                }

                // SelectedDevice is assigned before kxo changes. Code that responds to the
                // SelectedDevice notification therefore still sees the old SelectedItem.
                if (value is DeviceListItem)
                {
                    SelectedDevice = value as DeviceListItem;
                }

                else
                {
                    SelectedDevice = null;
                }

                this.kxo = value;

                if (this.kxo != null)
                {
                    this.kxo.IsSelected = true;

                }

                // SelectedColumnHeaderVisible is notified on every real selection change so its
                // binding is evaluated again.
                this.Notify("SelectedColumnHeaderVisible");
                this.Notify("SelectedItem");
            }
        }

        /// <summary>
        /// Both access flags are reset to false first and enabled again only from the new device's
        /// DeviceInfo. There is no equality check, so every assignment raises all the notifications
        /// again.
        /// </summary>
        public DeviceListItem SelectedDevice
        {
            get
            {
                return this.kxp;
            }
            set
            {
                this.kxp = value;
                DeviceAccessButtonEnabled = false;
                VpnAccessButtonEnabled = false;

                if (kxp != null)
                {
                    if (kxp.DeviceInfo != null)
                    {
                        // switching between devices resets the button enablement to the states of the assigned device
                        DeviceAccessButtonEnabled = kxp.DeviceInfo.IsAvailableForDesktop;
                        VpnAccessButtonEnabled = kxp.DeviceInfo.IsAvailableForVPN;
                        // Expands and selects the device item so the tree shows it.
                        kxp.IsExpanded = true;
                        kxp.IsSelected = true;
                    }
                }
                // Runs even when the device or its DeviceInfo is null. In that case the access
                // button flags are off and the update button is disabled.
                UpdateButtonStatus();
                Notify("SelectedDevice");
            }
        }

        /// <summary>
        /// A label based on the update state is used only when a device is selected, it has
        /// DeviceInfo, and that DeviceInfo allows update actions. Any other case disables the
        /// button and shows the check-for-updates text.
        /// </summary>
        public void UpdateButtonStatus()
        {
            if (kxp != null && kxp.DeviceInfo != null && kxp.DeviceInfo.IsAvailableForUpdateActions)
            {
                UpdateButtonStatus(kxp.DeviceInfo.UpdateStatus);
            }
            else
            {
                DisableUpdateButton();
            }
        }

        /// <summary>
        /// COMPLETE and UNKNOWN show the check text and stay enabled. IN_PROGRESS falls through to
        /// TIMED_OUT, so both show the cancel text and stay enabled. UNAVAILABLE_OFFLINE shows the
        /// check text and is disabled. A state not listed keeps the current label and enables the
        /// button.
        /// </summary>
        public void UpdateButtonStatus(StatusCodes.UpdateState upToDateStatus)
        {
            var enabled = true;

            switch (upToDateStatus)
            {
                case StatusCodes.UpdateState.COMPLETE:
                    UpdateButtonDisplay = Resources.CheckForUpdates;
                    break;

                case StatusCodes.UpdateState.IN_PROGRESS:

                case StatusCodes.UpdateState.TIMED_OUT:

                    UpdateButtonDisplay = Resources.CancelUpdate;
                    break;

                case StatusCodes.UpdateState.UNAVAILABLE_OFFLINE:

                    UpdateButtonDisplay = Resources.CheckForUpdates;
                    enabled = false;
                    break;

                case StatusCodes.UpdateState.UNKNOWN:

                    UpdateButtonDisplay = Resources.CheckForUpdates;

                    break;
            }

            UpdateButtonEnabled = enabled;
        }

        /// <summary>
        /// Callers can use this to turn the button off directly, without a selected device.
        /// </summary>
        public void DisableUpdateButton()
        {
            UpdateButtonEnabled = false;
            UpdateButtonDisplay = Resources.CheckForUpdates;
        }

        #endregion

        public ListCollectionView DeviceCollectionView
        {
            get
            {
                return this.kxq;
            }
            set
            {
                this.kxq = value;
                Notify("DeviceCollectionView");
            }
        }

        // enable the user to get access to the device


        public bool DeviceAccessButtonEnabled
        {
            get
            {
                return this.kxr;
            }
            set
            {
                this.kxr = value;
                Notify("DeviceAccessButtonEnabled");
            }
        }

        public bool VpnAccessButtonEnabled
        {
            get
            {
                return this.kxs;
            }
            set
            {
                this.kxs = value;
                Notify("VpnAccessButtonEnabled");
            }
        }

        public bool UpdateButtonEnabled
        {
            get
            {
                return this.kxt;
            }
            set
            {
                this.kxt = value;
                Notify("UpdateButtonEnabled");
            }
        }

        public string UpdateButtonDisplay
        {
            get
            {
                return this.kxu;
            }
            set
            {
                this.kxu = value;
                Notify("UpdateButtonDisplay");
            }
        }

        #region Tiles

        /// <summary>
        /// The tile counters raise a notification only when the value changes.
        /// </summary>
        public int OnlineDeviceCount
        {
            get
            {
                return this.kxv;
            }
            set
            {
                if (this.kxv != value)
                {
                    this.kxv = value;
                    Notify("OnlineDeviceCount");
                }
            }
        }

        public int OfflineDeviceCount
        {
            get
            {
                return this.kxw;
            }

            set
            {
                if (this.kxw != value)
                {
                    this.kxw = value;
                    Notify("OfflineDeviceCount");
                }
            }
        }

        public int TotalDeviceCount
        {
            get
            {
                return this.kxx;
            }
            set
            {
                if (this.kxx != value)
                {
                    this.kxx = value;
                    Notify("TotalDeviceCount");
                }
            }
        }

        public int LicensedDeviceCount
        {
            get
            {
                return this.kxy;
            }
            set
            {
                if (this.kxy != value)
                {
                    this.kxy = value;
                    Notify("LicensedDeviceCount");
                }
            }
        }



        /// <summary>
        /// Recounts every device in DeviceViewModel on each call. Every item must have a non-null
        /// DeviceInfo, because it is read without a check. Licensing is counted separately, and
        /// each device counts as online or offline but not both. Example: three devices, two online
        /// of which one is licensed, and one offline licensed device give licensed 2, online 2,
        /// offline 1, total 3.
        /// </summary>
        public void UpdateDeviceTiles()
        {
            var licensed = 0;
            var online = 0;
            var offline = 0;

            foreach (DeviceListItem item in DeviceViewModel)
            {
                if (item.DeviceInfo.HasSoftwareLicense)
                {
                    ++(licensed);
                }

                if (item.DeviceInfo.IsOnline)
                {
                    ++(online);
                }
                else
                {
                    ++(offline);
                }
            }

            LicensedDeviceCount = licensed;
            OnlineDeviceCount = online;
            OfflineDeviceCount = offline;
            // The sum is read back from the properties, which already hold the values set just
            // above, so the total equals the number of devices.
            TotalDeviceCount = OnlineDeviceCount + OfflineDeviceCount;
        }
        #endregion Tiles

        #region DragHandler

        /// <summary>
        /// Created on first read and cached in kxz.
        /// </summary>
        public DirectoryDragDropHandler DirectoryDragHandler
        {
            get
            {
                if (this.kxz == null)
                {
                    this.kxz = new DirectoryDragDropHandler();
                }
                return this.kxz;
            }
        }
        #endregion DragHandler

        #endregion DeviceView

        #region Database related
        /// <summary>
        /// Written to SettingsStore and notified only when the name changes. No Flush is called
        /// here.
        /// </summary>
        public string UserName
        {
            get
            {
                return this.kya;
            }
            set
            {
                if (this.kya == value) return;
                this.kya = value;

                SettingsStore.GetInstance().SetValue("UserName", value);
                Notify("UserName");

            }
        }

        /// <summary>
        /// There is no equality check. Each assignment also overwrites DomainEdit with the same
        /// value, so any unsaved edit in DomainEdit is replaced before the value is stored and
        /// notified.
        /// </summary>
        public string Domain
        {
            get
            {
                return this.kyb;
            }
            set
            {
                this.kyb = value;
                DomainEdit = value;

                SettingsStore.GetInstance().SetValue("Domain", value);
                Notify("Domain");

            }
        }

        /// <summary>
        /// A separate copy of the domain for editing. Changing it does not change Domain or the
        /// stored setting.
        /// </summary>
        public string DomainEdit
        {
            get
            {
                return this.kyc;
            }
            set
            {
                this.kyc = value;
                Notify("DomainEdit");
            }
        }

        /// <summary>
        /// Kept only in the field and never written to SettingsStore here.
        /// </summary>
        public string UserPassword
        {
            get
            {
                return this.kyd;
            }
            set
            {
                this.kyd = value;
                Notify("UserPassword");
            }
        }

        /// <summary>
        /// Has no notification, so bindings do not see changes.
        /// </summary>
        public int AccountID
        {
            get
            {
                return this.kye;
            }
            set
            {
                this.kye = value;
            }
        }

        /// <summary>
        /// Stored in SettingsStore on every set, even when the value is unchanged, with no Flush.
        /// ServerAddress2 below works the same way.
        /// </summary>
        public string ServerAddress
        {
            get { return this.kyf; }
            set
            {
                this.kyf = value;
                SettingsStore.GetInstance().SetValue("ServerAddress", value);
                Notify("ServerAddress");
            }
        }

        public string ServerAddress2
        {
            get { return this.kyg; }
            set
            {
                this.kyg = value;
                SettingsStore.GetInstance().SetValue("ServerAddress2", value);
                Notify("ServerAddress2");
            }
        }

        /// <summary>
        /// Only "LastServerError" is notified, not ServerConnectionStatusDisplay2, which reads the
        /// same field.
        /// </summary>
        public string LastServerError
        {
            get { return this.kyh; }
            set
            {
                this.kyh = value;

                Notify("LastServerError");
            }
        }

        /// <summary>
        /// Returns the last server error, or an empty string in place of null.
        /// </summary>
        public string ServerConnectionStatusDisplay2
        {
            get { return !string.IsNullOrEmpty(this.kyh) ? this.kyh : string.Empty; }

        }

        /// <summary>
        /// A plain holder. Setting it raises no notification.
        /// </summary>
        public DeviceStatusItem PendingAnonymousDeviceInfo
        {
            get { return kyi; }
            set
            {
                this.kyi = value;
            }
        }

        #endregion 
        #endregion
    }
}
