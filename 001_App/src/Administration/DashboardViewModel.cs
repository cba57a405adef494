/*
 * Dashboard view model state: importing a client configuration file into the package directory,
 * and bindable properties for connection options, sign-in state, directory and device trees,
 * selection, button states and device counts, each raising PropertyChanged by name. Several
 * setters also persist their value through SettingsService, and some getters read it straight
 * back, so state lives both in backing fields and in the settings store. Selection flows from
 * SelectedItem into SelectedDevice, which derives the access button states and then calls
 * RefreshUpdateStatus to set the update button label and enablement. The status-changed handler
 * list and PropertyChanged subscriptions are updated with Interlocked compare-and-swap retry
 * loops, so concurrent subscribers cannot overwrite each other.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Security.Cryptography;
using Microsoft.Win32;
using QRCoder;
using Newtonsoft.Json;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using System.Threading;
using ControlCenter;

namespace Administration
{
    internal sealed partial class DashboardViewModel : INotifyPropertyChanged, ISelectionAware, IRefreshable
    {
        /// <summary>
        /// Lets the user pick a single file, starting in the profile folder. The file is refused
        /// unless its extension matches a fixed string, then copied by ConfigurationImporter to a
        /// fixed file name under the PackageStore directory. Only a successful copy triggers
        /// PackageStore.CheckClientConfiguration. Every outcome after a confirmed pick ends in a
        /// message box, while cancelling the dialog does nothing.
        /// </summary>
        void ImportClientConfiguration()
        {
            // Holds the copy destination; it is only assigned once the extension check has passed.
            string pathFinal = default;
            var ofd = new OpenFileDialog
            {
                DefaultExt = Strings.Get(-241494858),
                Filter = Strings.Get(-241441803),
                Multiselect = false,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
            };
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    var ext = Path.GetExtension(ofd.FileName);
                    // Path.GetExtension includes the leading dot, and != is an ordinal,
                    // case-sensitive comparison, so an extension that differs only in letter case
                    // is also refused.
                    if (ext != Strings.Get(-241442025))
                    {
                        MainApplication.ActiveWindow.ShowMessage(Strings.Get(-241442004), MessageBoxImage.Error);
                        return;
                    }
                    var nonAdmin = Path.Combine(PackageStore.Instance.GetDirectory(), Strings.Get(-241494664));
                    pathFinal = nonAdmin;
                    // A failed copy is reported through the returned bool rather than an
                    // exception, and gets its own error message below.
                    bool copySuccess = ConfigurationImporter.Instance.CopyConfiguration(ofd.FileName, pathFinal);
                    if (copySuccess)
                    {
                        PackageStore.Instance.CheckClientConfiguration();
                        MainApplication.ActiveWindow.ShowMessage(Strings.Get(-241441925), MessageBoxImage.Information);
                    }
                    else
                    {
                        MainApplication.ActiveWindow.ShowMessage(Strings.Get(-241442072), MessageBoxImage.Error);
                    }
                }
                catch (FileNotFoundException ex)
                {
                    DiagnosticsLog.Error(Strings.Get(-241442223) + ex.Message);
                    MainApplication.ActiveWindow.ShowMessage(ex.Message, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    DiagnosticsLog.Error(Strings.Get(-241442223) + ex.Message);
                    MainApplication.ActiveWindow.ShowMessage(Strings.Get(-241441406), MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Built on first read and cached in lgs, so every later read returns the same two-entry
        /// dictionary instance.
        /// </summary>
        public Dictionary<DashboardViewModel.ProtocolOption, string> P2PConnectionOptions
        {
            get
            {
                if (lgs == null)
                {
                    lgs = new Dictionary<DashboardViewModel.ProtocolOption, string>();
                    lgs.Add(DashboardViewModel.ProtocolOption.Private_LAN, Strings.Get(-241441871));
                    lgs.Add(DashboardViewModel.ProtocolOption.Public_Internet, Strings.Get(-241441348));
                }
                return lgs;
            }
        }

        /// <summary>
        /// Not cached. Each read goes to the settings store, defaulting to Private_LAN when nothing
        /// is stored. Each write stores the enum's integer as text and closes the store, and no
        /// change notification is raised.
        /// </summary>
        public DashboardViewModel.ProtocolOption SelectedP2PConnectionOption
        {
            get { return (DashboardViewModel.ProtocolOption)SettingsService.Instance.GetInt(Strings.Get(-241441331), (int)DashboardViewModel.ProtocolOption.Private_LAN); }
            set { SettingsService.Instance.Write(Strings.Get(-241441331), ((int)value).ToString()); SettingsService.Instance.Close(); }
        }

        /// <summary>
        /// Lazily created once in lgt with one entry each for TCP and UDP; later reads return the
        /// same list.
        /// </summary>
        public IList<VpnProtocolEntry> VPNTransportProtocolEntries
        {
            get
            {
                if (lgt == null)
                {
                    lgt = new List<VpnProtocolEntry>();
                    lgt.Add(new VpnProtocolEntry(VPNTransportProtocolEnum.TCP, Strings.Get(-241441316)));
                    lgt.Add(new VpnProtocolEntry(VPNTransportProtocolEnum.UDP, Strings.Get(-241461060)));
                }
                return lgt;
            }
        }

        /// <summary>
        /// The getter returns only the field lgu and never rereads settings. The setter writes to
        /// settings only when the stored integer differs from the new value, choosing one of two
        /// strings depending on whether the value is UDP. It notifies only when the field itself
        /// changes, so a value equal to lgu can still rewrite settings without any notification.
        /// </summary>
        public VPNTransportProtocolEnum SelectedVPNTransportProtocol
        {
            get
            { return lgu; }
            set
            {
                if (SettingsService.Instance.GetInt(Strings.Get(-241441312), 0) != (int)value)
                {
                    SettingsService.Instance.Write(Strings.Get(-241441312), value == VPNTransportProtocolEnum.UDP ? Strings.Get(-241487797) : Strings.Get(-241487771));
                    SettingsService.Instance.Close();
                }
                if (lgu != value)
                {
                    lgu = value;
                    OnPropertyChanged(Strings.Get(-241441523));
                }
            }
        }

        /// <summary>
        /// Reads the stored integer with 0 as the default and casts it only when it names a defined
        /// enum member. An integer that matches no member, or any exception from the settings read,
        /// falls back to TCP.
        /// </summary>
        private VPNTransportProtocolEnum ReadStoredVpnTransportProtocol()
        {
            try
            {
                int protocolInRegistry = SettingsService.Instance.GetInt(Strings.Get(-241441312), 0);
                if (Enum.IsDefined(typeof(VPNTransportProtocolEnum), protocolInRegistry))
                {
                    return (VPNTransportProtocolEnum)protocolInRegistry;
                }
            }
            catch
            {
            }

            return VPNTransportProtocolEnum.TCP;
        }

        /// <summary>
        /// Delegates are immutable, so Combine builds a new list from a snapshot of lgw.
        /// CompareExchange installs it only if lgw still equals that snapshot; if another thread
        /// changed lgw in between, the loop retries with the fresh value.
        /// </summary>
        public void AddStatusChangedHandler(MessageHandler handler)
        {
            MessageHandler originalHandler;
            MessageHandler combinedHandler;
            do
            {
                originalHandler = lgw;
                combinedHandler = (MessageHandler)Delegate.Combine(originalHandler, handler);
            } while (Interlocked.CompareExchange(ref lgw, combinedHandler, originalHandler) != originalHandler);
        }
        /// <summary>
        /// Same retry loop as adding. Delegate.Remove drops the last matching occurrence, and
        /// removing a handler that is not in the list leaves it unchanged.
        /// </summary>
        public void RemoveStatusChangedHandler(MessageHandler handler)
        {
            MessageHandler originalHandler;
            MessageHandler combinedHandler;
            do
            {
                originalHandler = lgw;
                combinedHandler = (MessageHandler)Delegate.Remove(originalHandler, handler);
            } while (Interlocked.CompareExchange(ref lgw, combinedHandler, originalHandler) != originalHandler);
        }

        /// <summary>
        /// Plain field access with no change notification.
        /// </summary>
        public ServerProtocolClient ServerProtocol
        {
            get
            { return lgx; }
            set
            { lgx = value; }
        }

        /// <summary>
        /// Recomputed on every read. The separator string is inserted only before the second and
        /// later addresses, so addresses A and B give "A", separator, "B", and no adapters gives an
        /// empty string.
        /// </summary>
        public string LocalIP
        {
            get  
            {
                string ips = string.Empty;
                foreach (NetworkHelper.NetworkAdapter i in NetworkHelper.GetAdapters())
                {
                    ips = ips + (ips == string.Empty ? string.Empty : Strings.Get(-241484914)) + i.Address;
                }
                return ips;
            }
        }
        
        /// <summary>
        /// Raises the notification on every set, even when the same collection instance is assigned
        /// again.
        /// </summary>
        public ObservableCollection<ConnectionEntry> ConnectionList
        {
            get
            { return lgy; }
            set
            {
                lgy = value;
                OnPropertyChanged(Strings.Get(-241441502));
            }
        }

        public string LoggedUser
        {
            get 
            {
                return lgz; 
            }
            set
            {
                if (lgz == value)
                {
                    return;
                }
                lgz = value;
                OnPropertyChanged(Strings.Get(-241441483));
            }
        }

        /// <summary>
        /// An equal value returns early. A real change raises two property names, so a second
        /// binding also re-reads whenever the sign-in state flips.
        /// </summary>
        public bool SignedIn
        {
            get
            {
                return lha;
            }
            set
            {
                if (lha == value)
                {
                    return;
                }
                lha = value;
                OnPropertyChanged(Strings.Get(-241441468));
                OnPropertyChanged(Strings.Get(-241442735));
            }
        }

        /// <summary>
        /// Three outcomes: one string when not signed in, one when signed in with ConnectionIssue
        /// set, and one when signed in without an issue.
        /// </summary>
        public string SignInDisplay
        {
            get 
            {
                if (!SignedIn) { return Strings.Get(-241441451); }
                else
                {
                    if (ConnectionIssue) { return Strings.Get(-241441433); }
                    return Strings.Get(-241441655);
                }
               
            }
        }

        /// <summary>
        /// Only the first directory item is consulted. An empty collection, or a first item that is
        /// not an AdministratorDirectoryItem, yields false.
        /// </summary>
        public bool IsAdministratorInRootFolder {
            get
            {
                if (DirectoryViewModel.Count == 0) { return false; }
                var dr = DirectoryViewModel[0] as AdministratorDirectoryItem;
                if (dr == null) { return false; }
                return dr.IsAdministratorWriteUsers;
            }
        }

        /// <summary>
        /// Same first-item rule as above, but the result comes from IsAdministratorViewStatistics.
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                if (DirectoryViewModel.Count == 0) { return false; }
                var dr = DirectoryViewModel[0] as AdministratorDirectoryItem;
                if (dr == null) { return false; }
                return dr.IsAdministratorViewStatistics;
            }
        }

        /// <summary>
        /// Notifies only when the value actually changes.
        /// </summary>
        public bool CanUserReceiveAssistanceRequest
        {
            get { return lhb; }
            set
            {
                if (lhb != value)
                {
                    lhb = value;
                    OnPropertyChanged(Strings.Get(-241441638));
                }
            }
        }

        public ObservableCollection<DirectoryItem> DirectoryViewModel
        {
            get
            {
                return lhc;
            }
            set
            {
                lhc = value;
                OnPropertyChanged(Strings.Get(-241441604));
            }
        }

        public TreeCollection<AccountNode> DeviceViewModel
        {
            get
            {
                return lhd;
            }
            set
            {
                lhd = value;
                OnPropertyChanged(Strings.Get(-241441573));
            }
        }

        /// <summary>
        /// Assigning the current item returns early, so IsSelected is not toggled. Otherwise the
        /// old item is deselected, then SelectedDevice is set (the item when it is an AccountNode,
        /// null otherwise) before lhe is replaced. Only then is the new item marked selected, and
        /// two property names are raised.
        /// </summary>
        public DirectoryItem SelectedItem
        {
            get
            {
                return lhe;
            }
            set
            {
                if (lhe == value)
                {
                    return;
                }
                if (lhe != null)
                { 
                    lhe.IsSelected = false;
                }
                if (value is AccountNode) 
                { 
                    SelectedDevice = value as AccountNode; 
                } 
                else 
                { 
                    SelectedDevice = null; 
                }
                lhe = value;
                if (lhe != null)
                {
                    lhe.IsSelected = true;
                }
                OnPropertyChanged(Strings.Get(-241469402));
                OnPropertyChanged(Strings.Get(-241441555));
            }
        }

        /// <summary>
        /// Both access buttons are switched off first, so a device without DeviceInfo can never
        /// keep the previous device's enabled state. When DeviceInfo is present, the buttons follow
        /// its availability flags and the node is expanded and selected. The update button is then
        /// recalculated.
        /// </summary>
        public AccountNode SelectedDevice
        {
            get
            {
                return lhf;
            }
            set
            {
                lhf = value;
                DeviceAccessButtonEnabled = false;
                VpnAccessButtonEnabled = false;
                // When the device or its info is null, the access buttons stay off and the
                // update buttons are reset.
                if (lhf != null)
                {
                    if (lhf.DeviceInfo != null)
                    {
                        DeviceAccessButtonEnabled = lhf.DeviceInfo.IsAvailableForDesktop;
                        VpnAccessButtonEnabled = lhf.DeviceInfo.IsAvailableForVPN;
                        lhf.IsExpanded = true;
                        lhf.IsSelected = true;
                    }
                }
                
                RefreshUpdateStatus();
                OnPropertyChanged(Strings.Get(-241458023));
            }
        }
        /// <summary>
        /// Applies the device's update status only when a device is selected, it has DeviceInfo,
        /// and IsAvailableForUpdateActions is true; in every other case the update button is reset.
        /// </summary>
        public void RefreshUpdateStatus()
        {
            if (lhf != null && lhf.DeviceInfo != null && lhf.DeviceInfo.IsAvailableForUpdateActions)
            {
                ApplyUpdateStatus(lhf.DeviceInfo.UpdateStatus);
            }
            else
            {
                ResetUpdateButtons();
            }
        }
        /// <summary>
        /// The button starts enabled, and only Complete turns it off. Running and Waiting share one
        /// label, while Pending, Complete and Unknown share the label that ResetUpdateButtons uses.
        /// Any other status keeps the current label but still enables the button.
        /// </summary>
        public void ApplyUpdateStatus(DeviceUpdates.UpdateStatus updateStatus)
        {
            bool buttonEnabled = true;
            switch (updateStatus)
            {
                case DeviceUpdates.UpdateStatus.Pending:
                    UpdateButtonDisplay = Strings.Get(-241451566);
                    break;
                case DeviceUpdates.UpdateStatus.Running:
                case DeviceUpdates.UpdateStatus.Waiting:
                    UpdateButtonDisplay = Strings.Get(-241468062);
                    break;
                case DeviceUpdates.UpdateStatus.Complete:
                    UpdateButtonDisplay = Strings.Get(-241451566);
                    buttonEnabled = false;
                    break;
                case DeviceUpdates.UpdateStatus.Unknown:
                    UpdateButtonDisplay = Strings.Get(-241451566);
                    break;
                default:
                    break;
            }
            UpdateButtonEnabled = buttonEnabled;
        }
        /// <summary>
        /// Disables the update button and restores the same label that the Pending, Complete and
        /// Unknown statuses show.
        /// </summary>
        public void ResetUpdateButtons()
        {
            UpdateButtonEnabled = false;
            UpdateButtonDisplay = Strings.Get(-241451566);
        }

        public ListCollectionView DeviceCollectionView
        {
            get
            {
                return lhg;
            }
            set
            {
                lhg = value;
                OnPropertyChanged(Strings.Get(-241441768));
            }
        }

        /// <summary>
        /// Notifies on every set without an equality check, so SelectedDevice's reset-then-assign
        /// raises this name twice per selection.
        /// </summary>
        public bool DeviceAccessButtonEnabled
        {
            get { return lhh; }
            set
            {
                lhh = value;
                OnPropertyChanged(Strings.Get(-241457786));
            }
        }

        public bool VpnAccessButtonEnabled
        {
            get { return lhi; }
            set
            {
                lhi = value;
                OnPropertyChanged(Strings.Get(-241457754));
            }
        }

        public bool UpdateButtonEnabled
        {
            get { return lhj; }
            set
            {
                lhj = value;
                OnPropertyChanged(Strings.Get(-241458568));
            }
        }

        private string updateButtonDisplay;
        public string UpdateButtonDisplay
        {
            get { return updateButtonDisplay; }
            set
            {
                updateButtonDisplay = value;
                OnPropertyChanged(Strings.Get(-241458606));
            }
        }

        /// <summary>
        /// Like the other count properties, notifies only when the value changes.
        /// </summary>
        public int OnlineDeviceCount
        {
            get { return lhl; }
            set
            {
                if (lhl != value)
                {
                    lhl = value;
                    OnPropertyChanged(Strings.Get(-241458436));
                }
            }
        }

        public int OfflineDeviceCount
        {
            get { return lhm; }
            set
            {
                if (lhm != value)
                {
                    lhm = value;
                    OnPropertyChanged(Strings.Get(-241458684));
                }
            }
        }

        public int TotalDeviceCount
        {
            get { return lhn; }
            set
            {
                if (lhn != value)
                {
                    lhn = value;
                    OnPropertyChanged(Strings.Get(-241458653));
                }
            }
        }

        public int LicensedDeviceCount
        {
            get { return lho; }
            set
            {
                if (lho != value)
                {
                    lho = value;
                    OnPropertyChanged(Strings.Get(-241458636));
                }
            }
        }

        /// <summary>
        /// A single pass over DeviceViewModel. Each device adds to exactly one of the online or
        /// offline counts, while the licensed count is independent. DeviceInfo is read without a
        /// null check, so every device is expected to carry it. For example, three devices with two
        /// online and one licensed give online 2, offline 1, licensed 1, and total 3.
        /// </summary>
        public void RecountDevices()
        {
            int licenseCount = 0;
            int onlineCount = 0;
            int offlineCount = 0;
            foreach (AccountNode device in DeviceViewModel)
            {
                licenseCount += device.DeviceInfo.HasSoftwareLicense ? 1 : 0;
                onlineCount += device.DeviceInfo.IsOnline ? 1 : 0;
                offlineCount += device.DeviceInfo.IsOnline ? 0 : 1;
            }
            LicensedDeviceCount = licenseCount;
            OnlineDeviceCount = onlineCount;
            OfflineDeviceCount = offlineCount;
            // The total is derived from the two counts just assigned rather than counted
            // separately, so it always equals online plus offline.
            TotalDeviceCount = OnlineDeviceCount + OfflineDeviceCount;
        }

        /// <summary>
        /// Created on first read and cached in lhp.
        /// </summary>
        public DirectoryDragHandler DirectoryDragHandler
        {
            get
            {
                if (lhp == null)
                {
                    lhp = new DirectoryDragHandler();
                }
                return lhp;
            }
        }

        /// <summary>
        /// An unchanged value returns early. The same string serves as both the settings key and
        /// the notified property name.
        /// </summary>
        public string UserName
        {
            get
            { return lhq; }
            set
            {
                if (lhq == value)
                {
                    return;
                }
                lhq = value;
                SettingsService.Instance.Write(Strings.Get(-241476027), value);
                OnPropertyChanged(Strings.Get(-241476027));
            }
        }
        /// <summary>
        /// No equality check, so every set writes to settings. It also copies the value into
        /// DomainEdit, which raises that property's notification as well.
        /// </summary>
        public string Domain
        {
            get
            { return lhr; }
            set
            {
                lhr = value;
                DomainEdit = value;
                SettingsService.Instance.Write(Strings.Get(-241467920), value);
                OnPropertyChanged(Strings.Get(-241467920));
            }
        }
        /// <summary>
        /// Holds an editable copy of Domain; changing it neither persists anything nor alters
        /// Domain.
        /// </summary>
        public string DomainEdit
        {
            get
            { return lhs; }
            set
            {
                lhs = value;
                OnPropertyChanged(Strings.Get(-241441755));
            }
        }
        /// <summary>
        /// Kept only in the field here and never written to settings by this setter.
        /// </summary>
        public string UserPassword
        {
            get
            { return lht; }
            set
            {
                lht = value;
                OnPropertyChanged(Strings.Get(-241441740));
            }
        }

        /// <summary>
        /// Plain field access with no change notification.
        /// </summary>
        public int AccountID
        {
            get
            { return lhu; }
            set
            { lhu = value; }
        }

        /// <summary>
        /// Writes to settings on every set, even for an unchanged value, using the same string for
        /// the key and the notified name.
        /// </summary>
        public string ServerAddress
        {
            get
            { return lhv; }
            set
            {
                lhv = value;
                SettingsService.Instance.Write(Strings.Get(-241486562), value);
                OnPropertyChanged(Strings.Get(-241486562));
            }
        }
        /// <summary>
        /// Same pattern as ServerAddress, but with its own settings key.
        /// </summary>
        public string ServerAddress2
        {
            get
            { return lhw; }
            set
            {
                lhw = value;
                SettingsService.Instance.Write(Strings.Get(-241486558), value);
                OnPropertyChanged(Strings.Get(-241486558));
            }
        }

        /// <summary>
        /// Raises only its own name, so nothing here refreshes ServerConnectionStatusDisplay2 when
        /// the error changes.
        /// </summary>
        public string LastServerError
        {
            get
            { return lhx; }
            set
            {
                lhx = value;
                OnPropertyChanged(Strings.Get(-241441703));
            }
        }
        /// <summary>
        /// Returns the last server error, turning null into an empty string.
        /// </summary>
        public string ServerConnectionStatusDisplay2
        {
            get
            {
                if (!string.IsNullOrEmpty(lhx))
                {
                    return lhx;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Plain field access with no change notification.
        /// </summary>
        public AnonymousDeviceInfo PendingAnonymousDeviceInfo
        {
            get
            {
                return lhy;
            }
            set
            {
                lhy = value;
            }
        }

        /// <summary>
        /// Custom accessors apply the same snapshot, combine and CompareExchange retry loop as the
        /// status handlers, using the lia field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler originalHandler;
                PropertyChangedEventHandler combinedHandler;
                do
                {
                    originalHandler = this.lia;
                    combinedHandler = (PropertyChangedEventHandler)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.lia, combinedHandler, originalHandler) != originalHandler);
            }
            remove
            {
                PropertyChangedEventHandler originalHandler;
                PropertyChangedEventHandler combinedHandler;
                do
                {
                    originalHandler = this.lia;
                    combinedHandler = (PropertyChangedEventHandler)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.lia, combinedHandler, originalHandler) != originalHandler);
            }
        }
    }
}
