/*
 * Acts as the bindable state behind a device and directory UI: each property raises
 * PropertyChanged, and several setters also write their value into AppConfig. Selection cascades:
 * SelectedItem sets SelectedDevice, which recomputes the access-button flags and then the update
 * button through RefreshDeviceUpdateState and ApplyUpdateStatus. RecalculateDeviceCounts derives
 * the licensed, online, offline and total counters from DeviceViewModel. ImportConfigFile lets the
 * user pick a file, copies it into the data directory through ConfigFileManager, and reloads the
 * configuration when that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.ComponentModel;
using System.Device.Location;
using ControlCenter;
using Microsoft.Maps.MapControl.WPF;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Net.Mail;
using System.ServiceProcess;
using System.Net.Sockets;

namespace App.Firewall
{
    internal sealed partial class ServerManager : INotifyPropertyChanged, IRemoteSessionHost, IServerSession
    {
/// <summary>
/// The picked file is rejected by extension before any copy, and it is stored under one fixed name
/// in the data directory. Each outcome, including failures, ends in a message box, and exceptions
/// are also logged.
/// </summary>
private void ImportConfigFile()
{
    string certDestination;
    OpenFileDialog openFileDialog = new OpenFileDialog();
    {
        openFileDialog.DefaultExt = ":>h";
        openFileDialog.Filter = ":>u";
        openFileDialog.Multiselect = false;
        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }
    // ShowDialog returns a nullable bool, and GetValueOrDefault turns both null and a cancelled
    // dialog into false, so nothing happens unless a file was chosen.
    if (openFileDialog.ShowDialog().GetValueOrDefault())
    {
        try
        {
            // A plain string inequality is used here, so the extension must match exactly,
            // including letter case.
            if (Path.GetExtension(openFileDialog.FileName) != ":A`")
            {
                MainApplication.MessageBoxHelper.Show(":>q", MessageBoxImage.Error);
                return;
            }
            string destinationPath = Path.Combine(Bootstrapper.Instance.GetDataDirectory(), ":>a");
            certDestination = destinationPath;
            if (ConfigFileManager.Instance.ImportFile(openFileDialog.FileName, certDestination))
            {
                // Reloading happens only after ImportFile reports success, so a failed import
                // leaves the configuration that is already loaded in place.
                Bootstrapper.Instance.ReloadConfiguration();
                MainApplication.MessageBoxHelper.Show(":>x", MessageBoxImage.Information);
            }
            else
            {
                MainApplication.MessageBoxHelper.Show(":A:3", MessageBoxImage.Error);
            }
        }
        catch (FileNotFoundException ex1)
        {
            Logger.Log(":A:I" + ex1.Message);
            MainApplication.MessageBoxHelper.Show(ex1.Message, MessageBoxImage.Error);
        }
        catch (Exception ex)
        {
            Logger.Log(":A:I" + ex.Message);
            MainApplication.MessageBoxHelper.Show(":A:J", MessageBoxImage.Error);
        }
    }
}
/// <summary>
/// Built on the first get and cached in the field, so every later call returns the same two-entry
/// dictionary.
/// </summary>
public Dictionary<P2PConnectionMode, string> P2PConnectionOptions
{
    get
    {
        if (this.p2pConnectionOptions == null)
        {
            this.p2pConnectionOptions = new Dictionary<P2PConnectionMode, string>();
            this.p2pConnectionOptions.Add(P2PConnectionMode.Always, ":A:o");
            this.p2pConnectionOptions.Add(P2PConnectionMode.Never, ":A:q");
        }
        return this.p2pConnectionOptions;
    }
}
/// <summary>
/// Nothing is cached here: each get reads AppConfig, with 0 as the default when the key is absent.
/// Each set stores the integer as text and saves the settings at once.
/// </summary>
public P2PConnectionMode SelectedP2PConnectionOption
{
    get
    {
        return (P2PConnectionMode)AppConfig.Instance.GetValue(":A;'", 0);
    }
    set
    {
        int option = (int)value;
        AppConfig.Instance.SetValue(":A;'", option.ToString());
        AppConfig.Instance.SaveSettings();
    }
}
public IList<ServerEntry> VPNTransportProtocolEntries
{
    // Created lazily on the first read and cached in servers, so the same two-entry list is
    // returned afterwards.
    get { return servers ?? (servers = new List<ServerEntry> { new ServerEntry(VPNTransportProtocolEnum.TCP, ":A:x"), new ServerEntry(VPNTransportProtocolEnum.UDP, ":A:`") }); }
}
public VPNTransportProtocolEnum SelectedVPNTransportProtocol
{
    get { return selectedVpnTransportProtocol; }
    set
    {
        // The setting is written and saved only when the stored integer differs from the new
        // value. The field and its notification are checked separately, so either step can run
        // without the other.
        if (AppConfig.Instance.GetValue(":A;/", 0) != (int)value)
        {
            AppConfig.Instance.SetValue(":A;/", value == VPNTransportProtocolEnum.UDP ? ":A:a" : ":A:_");
            AppConfig.Instance.SaveSettings();
        }
        if (selectedVpnTransportProtocol != value)
        {
            selectedVpnTransportProtocol = value;
            OnPropertyChanged(":A;(");
        }
    }
}
/// <summary>
/// Falls back to TCP when the stored integer is not a defined enum member or when reading it
/// throws. For example, a stored 7 that no member has yields TCP.
/// </summary>
private VPNTransportProtocolEnum LoadVpnTransportProtocol()
{
    int option;
    VPNTransportProtocolEnum transportProtocol;
    try
    {
        option = AppConfig.Instance.GetValue(":A;/", 0);
        if (!Enum.IsDefined(typeof(VPNTransportProtocolEnum), option))
        {
            return VPNTransportProtocolEnum.TCP;
        }
        int validOption = option;
        transportProtocol = (VPNTransportProtocolEnum)validOption;
    }
    catch
    {
        return VPNTransportProtocolEnum.TCP;
    }
    return transportProtocol;
}
/// <summary>
/// Handlers are combined into the messageReceived multicast delegate, and RemoveStatusHandler takes
/// them back out.
/// </summary>
public void AddStatusHandler(MessageHandler handler)
{
    messageReceived += handler;
}
public void RemoveStatusHandler(MessageHandler handler)
{
    messageReceived -= handler;
}
public ProtocolClient ServerProtocol
{
    get { return protocolClient; }
    set { protocolClient = value; }
}
public string LocalIP
{
    // Joins the IPv4 addresses, putting the separator only between entries. No adapters gives an
    // empty string, and adapters A and B give A, then the separator, then B.
    get
    {
        string ipAddresses = string.Empty;
        foreach (NetworkHelper.NetworkAdapter adapter in NetworkHelper.GetIPv4Addresses())
        {
            string partialIPv4Addresses = ipAddresses;
            string str;
            if (ipAddresses != string.Empty)
            {
                str = ":~";
            }
            else
            {
                str = string.Empty;
            }
            ipAddresses = partialIPv4Addresses + str + adapter.ipAddress;
        }
        return ipAddresses;
    }
}
public ObservableCollection<ConnectionInfo> ConnectionList
{
    get { return connectionItems; }
    set
    {
        connectionItems = value;
        OnPropertyChanged(":A;'");
    }
}
public string LoggedUser
{
    get { return lastError; }
    set
    {
        if (lastError == value)
        {
            return;
        }
        lastError = value;
        OnPropertyChanged(":A;$");
    }
}
/// <summary>
/// An unchanged value returns early. Otherwise two change notifications are raised.
/// </summary>
public bool SignedIn
{
    get { return isBusy; }
    set
    {
        if (isBusy == value)
        {
            return;
        }
        isBusy = value;
        OnPropertyChanged(":A;%");
        OnPropertyChanged(":A:!");
    }
}
public string SignInDisplay
{
    // Has three outcomes: one when not signed in, and two when signed in, chosen by
    // ConnectionIssue.
    get
    {
        if (SignedIn)
        {
            if (ConnectionIssue)
            {
                return ":A:\"";
            }
            else
            {
                return ":A:#";
            }
        }
        else
        {
            return ":A:$";
        }
    }
}
public bool IsAdministratorInRootFolder
{
    // Looks only at the first entry of DirectoryViewModel. It returns false when the list is empty
    // or that entry is not a FolderItem.
    get
    {
        if (DirectoryViewModel.Count == 0)
        {
            return false;
        }
        FolderItem order = DirectoryViewModel[0] as FolderItem;
        if (order == null)
        {
            return false;
        }
        return order.IsAdministratorWriteUsers;
    }
}
public bool IsAdministratorViewDomainOperationLogs
{
    // Uses the same first-entry check as IsAdministratorInRootFolder, but reports
    // IsAdministratorViewStatistics.
    get
    {
        if (DirectoryViewModel.Count == 0)
        {
            return false;
        }
        FolderItem order = DirectoryViewModel[0] as FolderItem;
        if (order == null)
        {
            return false;
        }
        return order.IsAdministratorViewStatistics;
    }
}
public bool CanUserReceiveAssistanceRequest
{
    get { return canReceiveAssistance; }
    set
    {
        if (canReceiveAssistance != value)
        {
            canReceiveAssistance = value;
            OnPropertyChanged(":A:%");
        }
    }
}
public ObservableCollection<DirectoryItem> DirectoryViewModel
{
    get { return directories; }
    set
    {
        directories = value;
        OnPropertyChanged(":A:&");
    }
}
public DeviceCollection<DeviceViewModel> DeviceViewModel
{
    get { return devices; }
    set
    {
        devices = value;
        OnPropertyChanged(":A:'");
    }
}
public DirectoryItem SelectedItem
{
    get { return selectedDirectory; }
    // Order matters here. The previous item is deselected first, then SelectedDevice is set (which
    // refreshes the button states), and only then is the new item stored and marked selected. Any
    // value that is not a DeviceViewModel clears SelectedDevice.
    set
    {
        if (selectedDirectory == value)
        {
            return;
        }
        if (selectedDirectory != null)
        {
            selectedDirectory.IsSelected = false;
        }
        if (value is DeviceViewModel)
        {
            SelectedDevice = value as DeviceViewModel;
        }
        else
        {
            SelectedDevice = null;
        }
        selectedDirectory = value;
        if (selectedDirectory != null)
        {
            selectedDirectory.IsSelected = true;
        }
        OnPropertyChanged(":A:(");
        OnPropertyChanged(":A:)");
    }
}
public DeviceViewModel SelectedDevice
{
    get { return selectedDevice; }
    // There is no equality check, so every assignment re-evaluates the buttons and notifies. Both
    // flags are reset to false first, so a null device, or a device with no DeviceInfo, leaves
    // them disabled.
    set
    {
        selectedDevice = value;
        DeviceAccessButtonEnabled = false;
        VpnAccessButtonEnabled = false;
        if (selectedDevice != null)
        {
            if (selectedDevice.DeviceInfo != null)
            {
                DeviceAccessButtonEnabled = selectedDevice.DeviceInfo.IsAvailableForDesktop;
                VpnAccessButtonEnabled = selectedDevice.DeviceInfo.IsAvailableForVPN;
                selectedDevice.IsExpanded = true;
                selectedDevice.IsSelected = true;
            }
        }
        RefreshDeviceUpdateState();
        OnPropertyChanged(":A:*");
    }
}
public void RefreshDeviceUpdateState()
{
    // Update actions are offered only when the device, its DeviceInfo and
    // IsAvailableForUpdateActions are all present. Otherwise the button is disabled.
    if (selectedDevice != null && selectedDevice.DeviceInfo != null && selectedDevice.DeviceInfo.IsAvailableForUpdateActions)
    {
        ApplyUpdateStatus(selectedDevice.DeviceInfo.UpdateStatus);
        return;
    }
    DisableUpdateButton();
}
public void ApplyUpdateStatus(DeviceInfo.UpdateStatusKind state)
{
    // The button stays enabled for every kind except Updating. An unlisted kind goes to default,
    // which keeps the current label but still enables the button.
    bool status = true;
    switch (state)
    {
        default:
            break;
        case DeviceInfo.UpdateStatusKind.UpToDate:
            UpdateButtonDisplay = ":A:+";
            break;
        case DeviceInfo.UpdateStatusKind.UpdateAvailable:
        case DeviceInfo.UpdateStatusKind.UpdateFailed:
            UpdateButtonDisplay = ":A*:";
            break;
        case DeviceInfo.UpdateStatusKind.Updating:
            UpdateButtonDisplay = ":A:+";
            status = false;
            break;
        case DeviceInfo.UpdateStatusKind.Unknown:
            UpdateButtonDisplay = ":A:+";
            break;
    }
    UpdateButtonEnabled = status;
}
public void DisableUpdateButton()
{
    // Sets the same label as UpToDate, Updating and Unknown, but with the button disabled.
    UpdateButtonEnabled = false;
    UpdateButtonDisplay = ":A:+";
}
public ListCollectionView DeviceCollectionView
{
    get { return deviceCollectionView; }
    set
    {
        deviceCollectionView = value;
        OnPropertyChanged(":A*(");
    }
}
public bool DeviceAccessButtonEnabled
{
    get { return deviceAccessEnabled; }
    set
    {
        deviceAccessEnabled = value;
        OnPropertyChanged(":A;.");
    }
}
public bool VpnAccessButtonEnabled
{
    get { return isDirty; }
    set
    {
        isDirty = value;
        OnPropertyChanged(":A;/");
    }
}
public bool UpdateButtonEnabled
{
    get { return isRefreshing; }
    set
    {
        isRefreshing = value;
        OnPropertyChanged(":A;4");
    }
}
public string UpdateButtonDisplay
{
    get { return defaultLabel; }
    set
    {
        defaultLabel = value;
        OnPropertyChanged(":A;:");
    }
}
public int OnlineDeviceCount
{
    get { return onlineCount; }
    set
    {
        if (onlineCount != value)
        {
            onlineCount = value;
            OnPropertyChanged(":A;D");
        }
    }
}
public int OfflineDeviceCount
{
    get { return maxRetries; }
    set
    {
        if (maxRetries != value)
        {
            maxRetries = value;
            OnPropertyChanged(":A;B");
        }
    }
}
public int TotalDeviceCount
{
    get { return pingIntervalSeconds; }
    set
    {
        if (pingIntervalSeconds != value)
        {
            pingIntervalSeconds = value;
            OnPropertyChanged(":A;@");
        }
    }
}
public int LicensedDeviceCount
{
    get { return licensedCount; }
    set
    {
        if (licensedCount != value)
        {
            licensedCount = value;
            OnPropertyChanged(":A;9");
        }
    }
}
public void RecalculateDeviceCounts()
{
    // Counts in a single pass over DeviceViewModel, so every device there needs a non-null
    // DeviceInfo. With three devices, two of them online and one licensed, the result is licensed
    // 1, online 2, offline 1 and total 3.
    int licensedDevicesCount = 0;
    int onlineDevicesCount = 0;
    int offlineCount = 0;
    foreach (DeviceViewModel device in DeviceViewModel)
    {
        licensedDevicesCount += device.DeviceInfo.HasSoftwareLicense ? 1 : 0;
        onlineDevicesCount += device.DeviceInfo.IsOnline ? 1 : 0;
        offlineCount += device.DeviceInfo.IsOnline ? 0 : 1;
    }
    LicensedDeviceCount = licensedDevicesCount;
    OnlineDeviceCount = onlineDevicesCount;
    OfflineDeviceCount = offlineCount;
    // The total is online plus offline, which equals the number of devices. Each counter setter
    // notifies only when its value changes.
    TotalDeviceCount = OnlineDeviceCount + OfflineDeviceCount;
}
public ConnectionLog DirectoryDragHandler
{
    get
    {
        // Created on the first access and reused afterwards.
        return connectionLog ?? (connectionLog = new ConnectionLog());
    }
}
/// <summary>
/// An unchanged value returns early. Otherwise the value is stored in AppConfig without calling
/// SaveSettings, and a change is announced.
/// </summary>
public string UserName { get { return relayAddress; } set { if (relayAddress == value) { return; } relayAddress = value; AppConfig.Instance.SetValue(":A;M", value); OnPropertyChanged(":A;M"); } }
/// <summary>
/// There is no equality check, and each set also overwrites DomainEdit, which raises its own
/// notification.
/// </summary>
public string Domain { get { return domain; } set { domain = value; DomainEdit = value; AppConfig.Instance.SetValue(":A;:", value); OnPropertyChanged(":A;:"); } }
public string DomainEdit
{
    get { return domainEdit; }
    set
    {
        domainEdit = value;
        OnPropertyChanged(":A;;");
    }
}
public string UserPassword { get { return localRelayAddress; } set { localRelayAddress = value; OnPropertyChanged(":A;+"); } }
public int AccountID
{
    get { return accountId; }
    set { accountId = value; }
}
/// <summary>
/// Writes to AppConfig on every set, but does not call SaveSettings.
/// </summary>
public string ServerAddress
{
    get { return connectionTag; }
    set
    {
        connectionTag = value;
        AppConfig.Instance.SetValue(":A;\"", value);
        OnPropertyChanged(":A;\"");
    }
}
public string ServerAddress2
{
    get { return clientVersion; }
    set
    {
        clientVersion = value;
        AppConfig.Instance.SetValue(":A;4", value);
        OnPropertyChanged(":A;4");
    }
}
public string LastServerError { get { return lastServerError; } set { lastServerError = value; OnPropertyChanged(":A;)"); } }
public string ServerConnectionStatusDisplay2
{
    get
    {
        // Null and empty are both returned as an empty string, so this never returns null.
        if (string.IsNullOrEmpty(lastServerError))
        {
            return string.Empty;
        }
        else
        {
            return lastServerError;
        }
    }
}
public AnonymousDeviceInfo PendingAnonymousDeviceInfo
{
    get { return errorReporter; }
    set { errorReporter = value; }
}
/// <summary>
/// The explicit accessors forward subscriptions to the propertyChanged delegate field.
/// </summary>
public event PropertyChangedEventHandler PropertyChanged
{
    add { propertyChanged += value; }
    remove { propertyChanged -= value; }
}
    }
}
