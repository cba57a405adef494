/*
 * Shared state and UI binding surface for a VPN client connection to one device; subclasses supply
 * the connect, disconnect, status and event handling. The vpnStatus setter keeps a single static
 * active client and raises change notifications that drive the command label and the connected
 * flags. Per-device IP assignment settings are loaded in the constructor and written back whenever
 * a setter sees a new value. Routing rules are collected locally, pushed through
 * AdapterCommandClient in one commit, and tracked by RoutingRulesApplied. Both the status-changed
 * and PropertyChanged events use lock-free compare-and-swap loops to add and remove handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace App.Views
{
    abstract partial class VpnClientBase : IDisposable, INotifyPropertyChanged
    {
        #region fields
        /// <summary>
        /// Static and writable, so one title is shared by every client instance.
        /// </summary>
        public static string Title = ResourceStrings.blv(739842765);

        /// <summary>
        /// Handlers receive only the sender; callers read the new state back from the client
        /// itself.
        /// </summary>
        internal delegate void StatusChangedHandler(Object sender);

        /// <summary>
        /// Built once in the constructor with the Runtime entry first and the User entry second,
        /// and exposed as-is through IPAssignmentEntries.
        /// </summary>
        private readonly IList<NetworkInterfaceOption> ipAssignmentEntries;
        private bool routingRulesApplied = false;
        private bool disposed = false;

        private StatusChangedHandler statusChanged;
        /// <summary>
        /// Shared across all instances: at most one client is recorded as active, and the vpnStatus
        /// setter is the only code here that changes it.
        /// </summary>
        protected static VpnClientBase activeClient = null;
        private VpnState state = VpnState.Disconnected;

        private RelayCommand connectCommand;

        private string userTapIp;
        private string userTapMask;

        /// <summary>
        /// Read and written only through GetInternalFlag and SetInternalFlag, so subclasses cannot
        /// assign it directly.
        /// </summary>
        private bool internalFlag;
        private string currentTapIp;

        public string displayLabel;
        protected TransportKind transportKind;
        /// <summary>
        /// This default only lasts until LoadSettings in the constructor replaces it with the
        /// stored value.
        /// </summary>
        private IpAssignmentMode ipAssignmentMode = IpAssignmentMode.Runtime;

        protected DeviceModel device = null;
        public bool requiresRestart = false;

        protected ClientHost Host = null;
        private PropertyChangedEventHandler propertyChanged;

        private List<Bibliography> routingRules = new List<Bibliography>();

        #endregion

        #region dllImports

        /// <summary>
        /// Native import from ControlCenter0.dll with the cdecl convention; the bool return uses
        /// default interop marshalling, which reads a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CheckRouteEntryExistence(int wireGuardServerIdentifier);

        #endregion

        #region abstract methods
        public abstract int ConnectionProgress { get; set; }
        public abstract bool HasLocalUDPProblem { get; }
        public abstract bool HasRemoteUDPProblem { get; }
        /// <summary>
        /// Subclasses receive connection events here; OnEventReceived and OnEventProcessed are
        /// separate hooks for the same event type.
        /// </summary>
        public abstract void OnEventReceived(ConnectionEvent2 connectionEvent);
        public abstract void OnEventProcessed(ConnectionEvent2 connectionEvent);

        public abstract string StatusDisplay { get; }
        public abstract string MessageDisplay { get; }

        public abstract string GetStatusText();

        public abstract void Disconnect(bool force);
        public abstract void Connect();

        /// <summary>
        /// Returns whether the subclass handled the request of the given kind.
        /// </summary>
        public abstract bool HandleRequest(RequestKind kind, object data);

        #endregion

        #region constructors

        /// <summary>
        /// The device must be assigned before LoadSettings runs, because settings are read under
        /// device.DeviceID.
        /// </summary>
        public VpnClientBase(DeviceModel device, ClientHost host)
        {
            this.device = device;
            Host = host;

            // Goes through the property rather than the field, so the change notifications are
            // raised even though no one can be subscribed yet.
            vpnStatus = VpnState.Disconnected;

            IList<NetworkInterfaceOption> entries = new List<NetworkInterfaceOption>();

            entries.Add(new NetworkInterfaceOption(IpAssignmentMode.Runtime, ResourceStrings.blv(739842925)));
            entries.Add(new NetworkInterfaceOption(IpAssignmentMode.User, ResourceStrings.blv(739842855)));

            this.ipAssignmentEntries = entries;

            // Loads straight into the fields, bypassing the setters, so loading never triggers
            // SaveSettings or notifications.
            LoadSettings();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Lock-free add: the combined delegate is swapped in only if the field still holds the
        /// value that was read; if another thread changed it in between, the loop retries with the
        /// newer value.
        /// </summary>
        public void AddStatusChangedHandler(StatusChangedHandler handler)
        {
            StatusChangedHandler current = statusChanged;
            StatusChangedHandler expected;
            do
            {
                expected = current;
                StatusChangedHandler combined = (StatusChangedHandler)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange(ref statusChanged, combined, expected);
            }
            while (current != expected);
        }

        /// <summary>
        /// Same compare-and-swap loop as the add; removing a handler that is not subscribed leaves
        /// the list unchanged and the first exchange succeeds.
        /// </summary>
        public void RemoveStatusChangedHandler(StatusChangedHandler handler)
        {
            StatusChangedHandler current = statusChanged;
            StatusChangedHandler expected;
            do
            {
                expected = current;
                StatusChangedHandler remaining = (StatusChangedHandler)Delegate.Remove(expected, handler);
                current = System.Threading.Interlocked.CompareExchange(ref statusChanged, remaining, expected);
            }
            while (current != expected);
        }

        /// <summary>
        /// The null check returns early so that raising with no subscribers is a no-op.
        /// </summary>
        protected void RaiseStatusChanged()
        {
            if (this.statusChanged == null)
            {
                return;
            }

            this.statusChanged(this);
        }

        public static bool NoActiveClient()
        {
            return activeClient == null;
        }

        /// <summary>
        /// Any change to Connecting or Connected makes this instance the active client, replacing
        /// whichever one was recorded before. Disconnected clears the slot only when this instance
        /// holds it, so disconnecting an inactive client leaves another client's claim in place.
        /// </summary>
        public VpnState vpnStatus
        {
            get
            {
                return this.state;
            }
            set
            {
                if (value == VpnState.Connecting || value == VpnState.Connected)
                {
                    activeClient = this;
                }
                if (value == VpnState.Disconnected && activeClient == this)
                {
                    activeClient = null;
                }

                this.state = value;
                // All six notifications are raised on every assignment, even when the value is
                // unchanged.
                OnPropertyChanged(ResourceStrings.blv(739835719));
                OnPropertyChanged(ResourceStrings.blv(739869305));
                OnPropertyChanged(ResourceStrings.blv(739869202));
                OnPropertyChanged(ResourceStrings.blv(739883452));
                OnPropertyChanged(ResourceStrings.blv(739872303));
                OnPropertyChanged(ResourceStrings.blv(739842812));
            }
        }

        public bool IsVPNConnected
        {
            get
            {
                return vpnStatus == VpnState.Connected;
            }
        }

        public bool IsVPNConnectingOrConnected
        {
            get
            {
                return vpnStatus == VpnState.Connecting || vpnStatus == VpnState.Connected;
            }
        }

        /// <summary>
        /// Created lazily on first access and then reused; its can-execute check always returns
        /// true, so the command never disables itself.
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                if (this.connectCommand == null)
                {
                    this.connectCommand = new RelayCommand((Object parameter) =>
                       {
                           ToggleConnection(parameter);
                       }, (Object parameter) => { return true; });
                }
                return this.connectCommand;
            }
        }

        /// <summary>
        /// True only when the mode is User; Runtime mode gives false.
        /// </summary>
        public bool TapIsManual
        {
            get
            {
                return this.IPAssignmentMode == IpAssignmentMode.User;
            }
        }

        public string UserTapIP
        {
            get
            {
                return this.userTapIp;
            }
            set
            {
                // Persists only on an actual change, so re-assigning the same text causes no
                // notification and no write.
                if (value != this.userTapIp)
                {
                    this.userTapIp = value;
                    OnPropertyChanged(ResourceStrings.blv(739835620));
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Writes the mode as its integer text together with the IP and mask under the device ID,
        /// using the same keys that LoadSettings reads, and finishes with a single buf call.
        /// </summary>
        private void SaveSettings()
        {
            AppSettings.bts().bux(device.DeviceID, ResourceStrings.blv(739842717), ((int)this.IPAssignmentMode).ToString());
            AppSettings.bts().bux(device.DeviceID, ResourceStrings.blv(739842740), this.UserTapIP);
            AppSettings.bts().bux(device.DeviceID, ResourceStrings.blv(739842720), this.UserTapMask);
            AppSettings.bts().buf();
        }

        private void LoadSettings()
        {
            // The stored mode is read as text and converted back to the enum's integer value,
            // mirroring how SaveSettings writes it; the IP and mask fall back to an empty string.
            this.ipAssignmentMode = (IpAssignmentMode)Convert.ToInt32(AppSettings.bts().buw(device.DeviceID, ResourceStrings.blv(739842717), ResourceStrings.blv(739809767)));
            this.userTapIp = AppSettings.bts().buw(device.DeviceID, ResourceStrings.blv(739842740), string.Empty);
            this.userTapMask = AppSettings.bts().buw(device.DeviceID, ResourceStrings.blv(739842720), string.Empty);
        }

        public string UserTapMask
        {
            get
            {
                return this.userTapMask;
            }
            set
            {
                if (value != this.userTapMask)
                {
                    this.userTapMask = value;
                    OnPropertyChanged(ResourceStrings.blv(739835540));
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Lets subclasses read the flag while keeping the field private.
        /// </summary>
        protected bool GetInternalFlag()
        {
            return this.internalFlag;
        }

        protected void SetInternalFlag(bool value)
        {
            this.internalFlag = value;
        }

        /// <summary>
        /// The setter always raises three notifications, even for an unchanged value, so the
        /// derived display properties below refresh along with it.
        /// </summary>
        public string CurrentTapIP
        {
            get
            {
                return this.currentTapIp;
            }
            set
            {
                this.currentTapIp = value;
                OnPropertyChanged(ResourceStrings.blv(739842642));
                OnPropertyChanged(ResourceStrings.blv(739842625));
                OnPropertyChanged(ResourceStrings.blv(739842687));
            }
        }

        /// <summary>
        /// Derived from currentTapIp by replacing one separator string with another; gives an empty
        /// string when no IP is set.
        /// </summary>
        public string CurrentTapIPDisplay
        {
            get
            {
                if (this.currentTapIp != null)
                {
                    return this.currentTapIp.Replace(ResourceStrings.blv(739810722), ResourceStrings.blv(739815225));
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same source as CurrentTapIPDisplay but puts each entry on its own line using
        /// Environment.NewLine; null gives an empty string.
        /// </summary>
        public string CurrentTapIPDisplayAsNewLineSeparatedList
        {
            get
            {
                if (this.currentTapIp != null)
                {
                    return this.currentTapIp.Replace(ResourceStrings.blv(739810722), System.Environment.NewLine);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Raises six notifications on every assignment so the transport-dependent flags such as
        /// IsDirect, IsUDPConnected and HasUDPProblem are re-read.
        /// </summary>
        public TransportKind TransportType
        {
            get
            {
                return this.transportKind;
            }
            set
            {
                this.transportKind = value;
                OnPropertyChanged(ResourceStrings.blv(739842575));
                OnPropertyChanged(ResourceStrings.blv(739842592));
                OnPropertyChanged(ResourceStrings.blv(739843541));
                OnPropertyChanged(ResourceStrings.blv(739843529));
                OnPropertyChanged(ResourceStrings.blv(739843558));
                OnPropertyChanged(ResourceStrings.blv(739843484));
            }
        }

        public bool IsDirect
        {
            get
            {
                return TransportType == TransportKind.Direct || TransportType == TransportKind.DirectUDP;
            }
        }
        /// <summary>
        /// True for DirectUDP, UDP and Direct; false for UDPProblem and every other kind.
        /// </summary>
        public bool IsUDPConnected
        {
            get
            {
                return TransportType == TransportKind.DirectUDP || TransportType == TransportKind.UDP || TransportType == TransportKind.Direct;
            }
        }

        /// <summary>
        /// All three conditions must hold: the transport is UDPProblem, device.cey is at least
        /// 1005, and the subclass reports a local or remote problem.
        /// </summary>
        public bool HasUDPProblem
        {
            get
            {
                return TransportType == TransportKind.UDPProblem && device.cey >= 1005 && (HasLocalUDPProblem || HasRemoteUDPProblem);
            }
        }

        /// <summary>
        /// Picks one base message for both, local-only or remote-only problems, in that order of
        /// checks, then appends a shared suffix; for example, local true and remote false gives the
        /// local message followed by the suffix.
        /// </summary>
        public string UDPConnectionProblem
        {
            get
            {
                bool localProblem = HasLocalUDPProblem;
                bool remoteProblem = HasRemoteUDPProblem;

                string message = null;

                if (localProblem && remoteProblem)
                {
                    message = ResourceStrings.blv(739843515);
                }
                else if (localProblem)
                {
                    message = ResourceStrings.blv(739843359);
                }
                else if (remoteProblem)
                {
                    message = ResourceStrings.blv(739843266);
                }

                // With no problem on either side, message is still null at this point and is
                // replaced with an empty string, so the property never returns null.
                if (localProblem || remoteProblem)
                {
                    message += ResourceStrings.blv(739843214);
                }
                else
                {
                    message = string.Empty;
                }

                return message;
            }
        }

        /// <summary>
        /// Only a real change notifies and persists; the notification key is the same resource
        /// string that SaveSettings uses as the storage key for the mode.
        /// </summary>
        public IpAssignmentMode IPAssignmentMode
        {
            get
            {
                return this.ipAssignmentMode;
            }
            set
            {
                if (value != this.ipAssignmentMode)
                {
                    this.ipAssignmentMode = value;
                    OnPropertyChanged(ResourceStrings.blv(739842717));
                    OnPropertyChanged(ResourceStrings.blv(739843087));
                    SaveSettings();
                }
            }
        }


        /// <summary>
        /// Mirrors ToggleConnection: Connected and Connecting both show the label for the
        /// disconnect action, and any other state shows the connect label.
        /// </summary>
        public string ConnectCommandDisplay
        {
            get
            {
                switch (this.vpnStatus)
                {
                    case VpnState.Connected:
                    case VpnState.Connecting:
                        return ResourceStrings.blv(739818564);
                    case VpnState.Disconnected:
                    default:
                        return ResourceStrings.blv(739818613);
                }
            }
        }

        public IList<NetworkInterfaceOption> IPAssignmentEntries
        {
            get
            {
                return this.ipAssignmentEntries;
            }
        }

        /// <summary>
        /// A null list returns before anything is cleared, so rules already held stay as they are;
        /// any non-null list, even an empty one, replaces them.
        /// </summary>
        protected void ApplyRoutingRules(List<RoutingRuleInput> rules)
        {
            if (rules == null)
            {
                return;
            }

            routingRules.Clear();

            // A rule is kept only when gze, gzf and gzg are all non-empty; they become Title,
            // Author and Summary in that order.
            foreach (var rule in rules)
            {
                if (string.IsNullOrEmpty(rule.gze))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(rule.gzf) || string.IsNullOrEmpty(rule.gzg))
                {
                    continue;
                }

                AddRoutingRule(rule.gze, rule.gzf, rule.gzg);
            }

            // Commit runs even if every input was skipped, so the outcome then depends on how the
            // empty list is handled there.
            CommitRoutingRules();

        }

        /// <summary>
        /// Builds a new collection on every get, so a bound view sees changes only when the
        /// property is re-read; each item pairs Title and Author joined by a separator with the
        /// Summary.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<System.Tuple<string, string>> AddedRoutingRulesList
        {
            get
            {
                System.Collections.ObjectModel.ObservableCollection<System.Tuple<string, string>> list = new ObservableCollection<Tuple<string, string>>();

                foreach (var rule in routingRules)
                {
                    list.Add(new Tuple<string, string>(rule.Title + ResourceStrings.blv(739843133) + rule.Author, rule.Summary));
                }

                return list;
            }
        }

        /// <summary>
        /// Only adds to the local list; nothing reaches the adapter until CommitRoutingRules runs.
        /// </summary>
        protected void AddRoutingRule(string title, string author, string summary)
        {
            routingRules.Add(new Bibliography()
            {
                Title = title,
                Author = author,
                Summary = summary
            });

        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so AddRoutingRules is not called when ArrayHelper.biz
        /// returns false, and the rules are logged only after the adapter call succeeds.
        /// </summary>
        protected void CommitRoutingRules()
        {
            if (ArrayHelper.biz(routingRules) && AdapterCommandClient.Instance().AddRoutingRules(routingRules))
            {
                RoutingRulesApplied = true;

                foreach (var rule in routingRules)
                {
                    Logger.fid(ResourceStrings.blv(739843115) + rule.Title + ResourceStrings.blv(739844086) + rule.Author + ResourceStrings.blv(739844065) + rule.Summary);
                }
            }
            else
            {
                RoutingRulesApplied = false;
            }
        }

        /// <summary>
        /// The setter returns early on an equal value, so its three notifications fire only on an
        /// actual change.
        /// </summary>
        public bool RoutingRulesApplied
        {
            get
            {
                return this.routingRulesApplied;
            }
            set
            {
                if (this.routingRulesApplied == value)
                {
                    return;
                }
                this.routingRulesApplied = value;
                OnPropertyChanged(ResourceStrings.blv(739843991));
                OnPropertyChanged(ResourceStrings.blv(739843981));
                OnPropertyChanged(ResourceStrings.blv(739844009));
            }
        }

        /// <summary>
        /// Builds the full display list just to count it, which gives the same answer as checking
        /// whether routingRules is non-empty.
        /// </summary>
        public bool HasRoutingRules
        {
            get
            {
                return this.AddedRoutingRulesList.Count > 0;
            }
        }


        /// <summary>
        /// The delete call's result is ignored and the local list is not cleared, so
        /// AddedRoutingRulesList and HasRoutingRules still report the removed rules afterwards.
        /// </summary>
        protected void RemoveRoutingRules()
        {
            if (routingRules.Count > 0)
            {
                AdapterCommandClient.Instance().DeleteRoutingRules(routingRules);
            }

            // Cleared unconditionally, including when there were no rules to delete.
            RoutingRulesApplied = false;

        }


        /// <summary>
        /// Steps run in a fixed order: set the adapter IP, then remove DNS addresses, then remove
        /// WINS addresses.
        /// </summary>
        protected ConnectionType ConfigureAdapter(string adapterName, bool useDhcp, string ipAddress, string subnetMask)
        {
            ConnectionType result = ConnectionType.Unknown;
            try
            {
                // A failed IP assignment returns at once, before DNS or WINS are touched.
                if (!AdapterCommandClient.Instance().SetAdapterIp(adapterName, useDhcp, ipAddress, subnetMask))
                {
                    return ConnectionType.ErrorWhileApplyingRule;
                }

                // DNS and WINS removal failures are only logged; the result is still Success.
                if (!AdapterCommandClient.Instance().DeleteAdapterDnsAddresses(adapterName))
                {
                    Logger.fie(ResourceStrings.blv(739843907));
                }

                if (!AdapterCommandClient.Instance().DeleteAdapterWinsAddresses(adapterName))
                {
                    Logger.fie(ResourceStrings.blv(739843867));
                }

                result = ConnectionType.Success;
            }
            catch
            {
                result = ConnectionType.UnexpectedError;
            }
            return result;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Uses the non-forced disconnect.
        /// </summary>
        private void DisconnectOnDispose()
        {
            this.Disconnect(false);
        }

        #region disposal

        /// <summary>
        /// Suppresses finalization after the explicit dispose; no finalizer is declared in this
        /// part of the class.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes a second Dispose skip the disconnect, and a call with disposing
        /// false only marks the object disposed without disconnecting.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    DisconnectOnDispose();
                }

            }
            disposed = true;
        }

        #endregion

        /// <summary>
        /// Custom accessors use the same compare-and-swap retry loop as the status-changed
        /// handlers, so concurrent subscribe and unsubscribe calls do not lose each other's
        /// updates.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler expected;
                do
                {
                    expected = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, expected);
                } while (current != expected);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler expected;
                do
                {
                    expected = current;
                    PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, remaining, expected);
                } while (current != expected);
            }
        }

        /// <summary>
        /// The declaration order makes Disconnected the default value of the enum.
        /// </summary>
        public enum VpnState
        {
            Disconnected,
            Connecting,
            Connected
        }

        /// <summary>
        /// With no subscribers nothing is allocated; otherwise each call raises PropertyChanged
        /// with a fresh event-args object for the given name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The command parameter is ignored; Connected or Connecting leads to a non-forced
        /// disconnect, and any other state leads to Connect.
        /// </summary>
        private void ToggleConnection(object parameter)
        {
            if (vpnStatus == VpnState.Connected || vpnStatus == VpnState.Connecting)
            {
                Disconnect(false);
            }
            else
            {
                Connect();
            }
        }

        #endregion

    }

}
