/*
 * Abstract base for one device's VPN connection that also serves as a bindable view model. It
 * tracks status, transport kind, tunnel IP assignment and routing rules, and raises
 * PropertyChanged for every dependent display property when a source value changes. A static
 * activeInstance records which connection is connecting or connected, and the vpnStatus setter
 * keeps it up to date. IP assignment mode, user IP and mask are read from per-device settings in
 * the constructor and saved whenever any of them changes. Subclasses supply connecting, progress
 * and status text, routing rules go through RouteManager, and Dispose shuts down through
 * SetVpnEnabled(false).
 */
using App;
using LocalizationResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;

internal abstract class VpnConnectionBase : IDisposable, INotifyPropertyChanged
{
    protected ServiceClient service;
    /// <summary>
    /// Multicast listener list, changed without locks by AddStateChanged and RemoveStateChanged.
    /// </summary>
    private StateChangedHandler state_changed_handler;
    private VpnStatus vpn_status;
    private RelayCommand connect_command;
    /// <summary>
    /// The user-entered IP and mask are stored per device and are separate from current_tap_ip,
    /// which holds what was received at runtime.
    /// </summary>
    private string assigned_tap_ip;
    private string assigned_ip_mask;
    private bool is_locked;
    /// <summary>
    /// May hold several addresses joined by the resource separator; the two display properties
    /// below split them for showing.
    /// </summary>
    private string current_tap_ip;
    public string ConnectionLabel;
    protected TransportKind transportType;
    private SettingsScope ip_assignment_mode;
    protected Device device;
    public bool IsReady;
    /// <summary>
    /// Holds two choices that never change, with Runtime first and User second, and is exposed as
    /// IPAssignmentEntries.
    /// </summary>
    private readonly IList<AdapterSettings> items_for_list;
    private bool routing_rules_applied;
    private bool disposed;
    private PropertyChangedEventHandler property_changed_event_handler;
    
    /// <summary>
    /// Native function exported from ControlCenter0.dll with the cdecl convention; the bool return
    /// uses default marshalling.
    /// </summary>
    [DllImport("ControlCenter0.dll", EntryPoint = "CheckRouteEntryExistence", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool CheckRouteEntryExistence(int routeIndex);
    public abstract int ConnectionProgress { get; set; }
    public abstract bool HasLocalUDPProblem { get; }
    public abstract bool HasRemoteUDPProblem { get; }
    public abstract void AddProgressListener(ProgressArgs progress);
    public abstract void RemoveProgressListener(ProgressArgs progress);
    public abstract string StatusDisplay { get; }
    public abstract string MessageDisplay { get; }
    public abstract string GetStatusText();
    public abstract void SetVpnEnabled(bool initial);
    public abstract void ConnectVpn();
    public abstract bool CanHandleRequest(CallOperation operation, object argument);
    /// <summary>
    /// Rebuilt by ApplyRoutingRuleList, and it is the list handed to RouteManager both for adding
    /// and for deleting routes.
    /// </summary>
    private List<RoutingRule> routing_rules = new List<RoutingRule>();
    
    
    public VpnConnectionBase(Device device, ServiceClient service)
    {
      this.device = device;
      this.service = service;
      vpn_status = VpnStatus.Disconnected;
      items_for_list = new List<AdapterSettings>(new[] {
        new AdapterSettings(SettingsScope.Runtime, LocalizationResources.AppResources.BasedOnServerResponse),
        new AdapterSettings(SettingsScope.User, AppResources.ManuallySpecifiedOption)
      });
      // This call must come after device is assigned, because the settings are keyed by
      // device.DeviceID.
      LoadIpAssignmentSettings();
    }
    
    public static string LookupKey = "vpn_connection_action_get";
    /// <summary>
    /// Static and shared by every instance, so the last instance to start connecting or to connect
    /// takes the slot.
    /// </summary>
    protected static VpnConnectionBase activeInstance = null;
    
    /// <summary>
    /// Combines the handler with a snapshot of the field, and CompareExchange installs the result
    /// only if the field still equals that snapshot. Otherwise the loop retries with the newer
    /// value, so concurrent adds are not lost.
    /// </summary>
    public void AddStateChanged(StateChangedHandler event_handler_entry)
    {
      StateChangedHandler event_handler_instances = state_changed_handler;
      StateChangedHandler temp;
      do
      {
        temp = event_handler_instances;
        StateChangedHandler new_event_handler_instance = (StateChangedHandler)System.Delegate.Combine(
          (System.Delegate)temp, 
          (System.Delegate)event_handler_entry
        );
        event_handler_instances =
        System.Threading.Interlocked.CompareExchange(
          ref state_changed_handler,
          new_event_handler_instance,
          temp);
      } while (event_handler_instances != temp);
    }

    /// <summary>
    /// Uses the same retry pattern. Removing a handler that is not in the list leaves it unchanged,
    /// and removing the last one leaves null.
    /// </summary>
    public void RemoveStateChanged(StateChangedHandler event_handler_entry)
    {
      StateChangedHandler event_handler_instances = state_changed_handler;
      StateChangedHandler temp;
      do
      {
        temp = event_handler_instances;
        StateChangedHandler remaining_event_handler_instance = (StateChangedHandler)System.Delegate.Remove(
          (System.Delegate)temp,
          (System.Delegate)event_handler_entry);

        event_handler_instances =
        System.Threading.Interlocked.CompareExchange(
          ref state_changed_handler, 
          remaining_event_handler_instance,
          temp);
      } while (event_handler_instances != temp);
    }
    
    protected void RaiseStateChanged()
    {
      // The local copy keeps a concurrent removal from setting the field to null between the check
      // and the call.
      var handler = state_changed_handler;
      if (handler == null)
        return;
      handler(this);
    }
    
    public static bool IsActiveInstanceFree()
    {
      return activeInstance == null;
    }    
    
    public VpnStatus vpnStatus
    {
      get => vpn_status;
      set
      {
        // Connecting or Connected takes the slot even if another instance already holds it.
        if (value == VpnStatus.Connecting || value == VpnStatus.Connected)
        {
          activeInstance = this;
        }
        
        // Disconnected clears the slot only when this instance holds it, so one connection going
        // down does not free another's slot.
        if (value == VpnStatus.Disconnected && activeInstance == this)
        {
          activeInstance = null;
        }

        vpn_status = value;
        RaisePropertyChanged(nameof(vpnStatus));
        RaisePropertyChanged(nameof(ConnectCommandDisplay));
        RaisePropertyChanged(nameof(IsVPNConnectingOrConnected));
        RaisePropertyChanged(nameof(IsVPNConnected));
        // Two more property names that come from resolved strings are also notified.
        RaisePropertyChanged(StringResolver.fgm(1213814084));
        RaisePropertyChanged(StringResolver.fgm(1213814131));
      }
    }
    
    public bool IsVPNConnected => vpnStatus == VpnStatus.Connected;

    public bool IsVPNConnectingOrConnected => vpnStatus == VpnStatus.Connecting || vpnStatus == VpnStatus.Connected;
    
    public ICommand ConnectCommand
    {
      get
      {
        // The command is created on first access and reused after that.
        if (connect_command == null)
        {
          connect_command = new RelayCommand(
            param =>
            {
              // Works as a toggle: when connecting or connected it disables the VPN, otherwise it
              // connects. CanExecute always returns true.
              if (vpnStatus == VpnStatus.Connected || vpnStatus == VpnStatus.Connecting)
              {
                SetVpnEnabled(false);
              }
              else
              {
                ConnectVpn();
              }
            }, 
            _ => true
            );
        }
        
        return connect_command;
      }
    }

    public bool TapIsManual => IPAssignmentMode == SettingsScope.User;
    public string UserTapIP
    {
      get => assigned_tap_ip;
      set
      {
        // An unchanged value skips both the notification and the save.
        if (value != assigned_tap_ip) 
        {
          assigned_tap_ip = value;
          RaisePropertyChanged(nameof(UserTapIP));
          // Saving writes mode, IP and mask together, not only the value that changed.
          SaveIpAssignmentSettings();
        }
      }
    }
    
    private void SaveIpAssignmentSettings()
    {
      // The mode is stored as integer text, which LoadIpAssignmentSettings reads back with
      // Convert.ToInt32.
      int mode = (int)IPAssignmentMode;
      AudioDeviceSettings.got().gpy(device.DeviceID,
        StringResolver.fgm(1213813394), mode.ToString());
      AudioDeviceSettings.got().gpy(
        device.DeviceID, StringResolver.fgm(1213813435), UserTapIP);
      AudioDeviceSettings.got().gpy(device.DeviceID, 
        StringResolver.fgm(1213813423), UserTapMask);
      // gpg() runs once, after all three values are written.
      AudioDeviceSettings.got().gpg();
    }
    
    private void LoadIpAssignmentSettings()
    {
      // A non-numeric stored value makes Convert.ToInt32 throw FormatException; the default when
      // no value is stored comes from a resolved string.
      ip_assignment_mode = (SettingsScope) (Convert.ToInt32(AudioDeviceSettings.got().gpx(
        device.DeviceID, StringResolver.fgm(1213813394),
        StringResolver.fgm(1213832470)
        )));
      // A missing IP or mask loads as an empty string.
      assigned_tap_ip = AudioDeviceSettings.got().gpx(
        device.DeviceID, 
        StringResolver.fgm(1213813435), 
        string.Empty);
      assigned_ip_mask = AudioDeviceSettings.got().gpx(
        device.DeviceID, 
        StringResolver.fgm(1213813423), string.Empty);
    }
    
    public string UserTapMask
    {
      get => assigned_ip_mask;
      set
      {
        if (value != assigned_ip_mask)
        {
          assigned_ip_mask = value;
          RaisePropertyChanged(nameof(UserTapMask));
          SaveIpAssignmentSettings();
        }
      }
    }
    
    /// <summary>
    /// is_locked is private and nothing else in this class reads it, so subclasses reach it only
    /// through these two accessors.
    /// </summary>
    protected bool GetLocked()
    {
      return is_locked;
    }
    
    protected void SetLocked(bool locked)
    {
      is_locked = locked;
    }
    
    public string CurrentTapIP
    {
      get => current_tap_ip;
      // This setter notifies on every assignment, even when the value has not changed, unlike
      // UserTapIP.
      set
      {
        current_tap_ip = value;
        RaisePropertyChanged(nameof(CurrentTapIP));
        RaisePropertyChanged(nameof(CurrentTapIPDisplay));
        RaisePropertyChanged(nameof(CurrentTapIPDisplayAsNewLineSeparatedList));
      }
    }
    
    public string CurrentTapIPDisplay
    {
      get
      {
        if (current_tap_ip != null)
        {
          // Removes every separator so the addresses run together, and null gives empty text.
          return current_tap_ip.Replace(
            LocalizationResources.AppResources.LblConnectionDetailsReceiveTapIPSeparator, string.Empty);
        }
        return string.Empty;
      }
    }

    public string CurrentTapIPDisplayAsNewLineSeparatedList
    {
      get
      {
        if (current_tap_ip != null)
        {
          // Replaces each separator with a line break so that each address is shown on its own
          // line.
          return current_tap_ip.Replace(
            LocalizationResources.AppResources.LblConnectionDetailsReceiveTapIPSeparator,
            System.Environment.NewLine);
        }
      
        return string.Empty;
      }
    }

    // transport mode 
    public TransportKind TransportType
    {
      get => transportType;
      // Every transport-derived property is notified, because they all read TransportType.
      set
      {
        transportType = value;
        RaisePropertyChanged(nameof(TransportType));
        RaisePropertyChanged(nameof(TransportTypeSummary));
        RaisePropertyChanged(nameof(IsDirect));
        RaisePropertyChanged(nameof(IsUDPConnected));
        RaisePropertyChanged(nameof(HasUDPProblem));
        RaisePropertyChanged(nameof(UDPConnectionProblem));
      }
    }

    /// <summary>
    /// UDPRelay is UDP-connected but does not count as direct.
    /// </summary>
    public bool IsDirect => TransportType == TransportKind.UDPFirewall || TransportType == TransportKind.UDPDirect;

    public bool IsUDPConnected => TransportType == TransportKind.UDPFirewall || TransportType == TransportKind.UDPRelay || TransportType == TransportKind.UDPDirect;

    /// <summary>
    /// This is true only on TCPRelay, with device.gsn of at least 1005, and with at least one
    /// problem flag set.
    /// </summary>
    public bool HasUDPProblem => TransportType == TransportKind.TCPRelay && device.gsn >= (1005u) && (HasLocalUDPProblem || HasRemoteUDPProblem);

    public string UDPConnectionProblem
    {
      get
      {
        string result = null;

        // Each abstract flag is read once and then used by both decisions below.
        bool localUdpProblem = HasLocalUDPProblem;
        bool remoteUdpProblem = HasRemoteUDPProblem;
        
        if(localUdpProblem && remoteUdpProblem)
          result = AppResources.BothUDPProblem;
        else if(localUdpProblem)
          result = AppResources.LocalUDPProblem;
        else if(remoteUdpProblem)
          result = AppResources.RemoteUDPProblem;

        // For example, a local problem alone gives LocalUDPProblem followed by
        // UDPAutomaticFallback. With no problem the result is the empty string, never null.
        if(localUdpProblem || remoteUdpProblem)
          result = result + AppResources.UDPAutomaticFallback;
        else
          result = string.Empty;
        
        return result;
      }
    }
    
    public SettingsScope IPAssignmentMode
    {
      get => ip_assignment_mode;
      set
      {
        if (value != ip_assignment_mode)
        {
          ip_assignment_mode = value;
          RaisePropertyChanged(nameof(IPAssignmentMode));
          RaisePropertyChanged("IsIpAssignmentModeRuntimeEnabled");
          SaveIpAssignmentSettings();
        }
      }
    }
    public string ConnectCommandDisplay
    {
      // The button reads Disconnect while connecting or connected, matching what ConnectCommand
      // does.
      get => vpnStatus == VpnStatus.Connected || vpnStatus == VpnStatus.Connecting 
        ? AppResources.BtnConnectionDetailsDisconnect
      : AppResources.BtnConnectionDetailsConnect;
    }
    
    public IList<AdapterSettings> IPAssignmentEntries
    {
      get => items_for_list;
    }

    protected void ApplyRoutingRuleList(List<RoutingRuleDto> routingRules)
    {
      // A null list leaves the current rules and the applied flag untouched.
      if (routingRules == null)
        return;

      routing_rules.Clear();
      foreach (var routingRule in routingRules)
      {
        // Rules with an empty cud are skipped, and so are rules missing either cue or cuf.
        if (string.IsNullOrEmpty(routingRule.cud))
          continue;

        if (!string.IsNullOrEmpty(routingRule.cue) &&
            !string.IsNullOrEmpty(routingRule.cuf))
        {
          AddRoutingRule(routingRule.cud,
            routingRule.cue, routingRule.cuf
          );
        }
      }

      // The rules are applied right after the rebuild, even if every entry was skipped, in which
      // case RoutingRulesApplied becomes false.
      ApplyRoutingRules();
    }
    
    public ObservableCollection<Tuple<string, string>> AddedRoutingRulesList
    {
      get
      {
        // A new collection is built on every read. HasRoutingRules also builds one just to count
        // it.
        var rules = new ObservableCollection<Tuple<string, string>>();
        foreach (RoutingRule routingRule in routing_rules)
        {
          // The first item is destination and mask joined by a resolved separator, and the second
          // is the gateway.
          rules.Add(new Tuple<string, string>(
            routingRule.bcn + StringResolver.fgm(1213812786) 
            + routingRule.bco,
            routingRule.bcp));
        }
        return rules;
      }
    }
    
    protected void AddRoutingRule(string destination, string mask, string gateway)
    {
      routing_rules.Add(new RoutingRule()
          { bcn = destination, bco = mask, bcp = gateway
        });
      }
    
    protected void ApplyRoutingRules()
    {
      // HasItems is checked first, so an empty list sets the flag to false without calling
      // RouteManager.
      RoutingRulesApplied = CollectionUtil.HasItems(routing_rules) && RouteManager.Instance().AddRoutingRules(routing_rules);
      if (RoutingRulesApplied)
      {
        foreach (var rule in routing_rules)
        {
          // Each rule is logged only when RouteManager reported success.
          Logger.LogInfo(StringResolver.fgm(1213812772)
            + rule.bcn + ". " + rule.bco + ". " + rule.bcp);
        }
      }
    }

    public bool RoutingRulesApplied
    {
      get => routing_rules_applied;
      set
      {
        // The three notifications are raised only when the value actually changes.
        if (routing_rules_applied != value)
        {
          routing_rules_applied = value;
          RaisePropertyChanged(nameof(RoutingRulesApplied));
          RaisePropertyChanged(nameof(RoutingRulesAppliedStatus));
          RaisePropertyChanged(nameof(RoutingRulesAppliedStatusIsCorrect));
        }
      }
    }
    
    public bool HasRoutingRules => AddedRoutingRulesList.Count > 0;

    protected void ClearRoutingRules()
    {
      // RouteManager is asked to delete only when rules exist. The flag is cleared either way, and
      // the list itself is kept.
      if (routing_rules.Count > 0)
        RouteManager.Instance().DeleteRoutingRules(routing_rules);
      RoutingRulesApplied = false;
    }

    protected ConnectResult TryConnect(string routedAdapterInterfaceName, bool bypassAdapter, string bypassAdapterName, string realBypassIp)
    {
      try
      {
        // An adapter IP that could not be set stops the attempt with BadRoutingConfiguration.
        if (!RouteManager.Instance().SetAdapterIp(routedAdapterInterfaceName, bypassAdapter,
            bypassAdapterName, realBypassIp))
        {
          return ConnectResult.BadRoutingConfiguration;
        }

        // Failures to clear DNS or WINS addresses are only logged as warnings and do not stop the
        // connection.
        if (!RouteManager.Instance().DeleteAdapterAllDnsAddresses(routedAdapterInterfaceName))
        {
          string dns_message = AppResources.FlushingDNSFailedMessage;
          Logger.LogWarning(dns_message);
        }

        if (!RouteManager.Instance().DeleteAdapterAllWinsAddresses(routedAdapterInterfaceName))
        {
          string wins_message = AppResources.BypassAdapterInterfaceRemovalRetentionFailed;
          Logger.LogWarning(wins_message);
        }

        // The literal 0 converts implicitly to ConnectResult and is the success value returned to
        // callers.
        return 0;
      }
      catch
      {
        // Any exception from RouteManager is turned into a result code instead of being passed on.
        return ConnectResult.ExceptionThrownWhileTrying;
      }
    }

    private void ShutdownConnection()
    {
      SetVpnEnabled(false);
    }
    
    public void Dispose()
    {
      DisposeManaged(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void DisposeManaged(bool disposing)
    {
      // Only the first call does work, and shutdown runs only when disposing is true. The flag is
      // set even when disposing is false, so a later Dispose does nothing.
      if (!disposed)
      {
        if (disposing)
        {
          ShutdownConnection();
        }
      }
      disposed = true;
    }
    public event PropertyChangedEventHandler PropertyChanged
    {
      // Uses the same lock-free pattern as AddStateChanged, so concurrent subscribers are not
      // lost.
      add
      {
        PropertyChangedEventHandler event_handler_instances = property_changed_event_handler;
        PropertyChangedEventHandler temp;
        do
        {
          temp = event_handler_instances;
          PropertyChangedEventHandler new_event_handler_instance = (PropertyChangedEventHandler) System.Delegate.Combine(
            (System.Delegate)temp,
            (System.Delegate)value);
          event_handler_instances =
            System.Threading.Interlocked.CompareExchange(
              ref property_changed_event_handler,
              new_event_handler_instance,
              temp);
        } while (event_handler_instances != temp);
      }
      remove
      {
        PropertyChangedEventHandler event_handler_instances = property_changed_event_handler;
        PropertyChangedEventHandler temp;
        do
        {
          temp = event_handler_instances;
          PropertyChangedEventHandler remaining_event_handler_instance = (PropertyChangedEventHandler) System.Delegate.Remove(
            (System.Delegate)temp, (System.Delegate)value);
          event_handler_instances =
            System.Threading.Interlocked.CompareExchange(
              ref property_changed_event_handler,
              remaining_event_handler_instance,
              temp);
        } while (event_handler_instances != temp);
      }
    }
    
    protected void RaisePropertyChanged(string propertyName)
    {
      // The snapshot keeps a concurrent unsubscribe from setting the handler to null between the
      // check and the call.
      var handler = property_changed_event_handler;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    
  internal delegate void StateChangedHandler(object sender);

    public enum VpnStatus
    {
      Disconnected = 0,
      Connecting = 1,
      Connected = 2
    }

    public enum TransportKind
    {
      Unknown = 0,
      UDPDirect = 1,
      UDPFirewall = 2,
      TCPRelay = 3,
      /// <summary>
      /// UDPRelay has the value 4 even though it is listed last, so stored or compared values must
      /// use the numbers, not the order.
      /// </summary>
      UDPRelay = 4
    }
}
