/*
 * Base class for a VPN client tied to one device, exposing its connection state, transport type,
 * TAP address settings and routing rules as bindable properties that raise PropertyChanged.
 * Subclasses supply the connect, disconnect and activation work through the abstract members,
 * while this class keeps one static ActiveInstance in step with the vpnStatus setter.
 * ConnectCommand runs ToggleConnection, which calls SetVpnActive(false) or ConnectToServer
 * depending on the current state. Routing rules flow from LoadRoutes into the list,
 * ApplyRoutingRulesNow passes them to ServiceLocator2.dgv() and records the outcome in
 * RoutingRulesApplied, and ClearRoutingRules passes them back for removal. TAP settings are read
 * once at construction and written back per device whenever a user-facing setting changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;

namespace App
{
	internal abstract class VpnClientBase : IDisposable, INotifyPropertyChanged
	{
		protected ServiceContext Context;

		/// <summary>
		/// Multicast delegate for state-change subscribers, swapped atomically by
		/// AddStateChangedHandler and RemoveStateChangedHandler and invoked only through
		/// RaiseStateChanged.
		/// </summary>
		private VpnClientBase.StateChangedHandler stateChanged;

		private VpnClientBase.VpnState state;

		private RelayCommand connectCommand;

		private string userTapIP;

		private string userTapMask;

		private bool protectionFlag;

		private string currentTapIP;

		public string DisplayLabel;

		protected VpnClientBase.TransportKind TransportKindValue;

		private ExecutionContext ipAssignmentMode;

		protected DeviceInfo Device;

		public bool IsEnabled;

		/// <summary>
		/// Fixed list of the two IP assignment choices, built in the constructor and exposed
		/// unchanged through IPAssignmentEntries.
		/// </summary>
		private readonly IList<IpAssignmentEntry> ipAssignmentEntries;

		private List<RoutingRule> routingRules = new List<RoutingRule>();

		/// <summary>
		/// Backing field for RoutingRulesApplied; set to true only after the rules are both
		/// accepted by CollectionHelper.bou and handed to dhf successfully.
		/// </summary>
		private bool routingRulesApplied;

		private bool disposed;

		private PropertyChangedEventHandler propertyChanged;

		public abstract int ConnectionProgress
		{
			get;
			set;
		}

		public abstract bool HasLocalUDPProblem
		{
			get;
		}

		public abstract bool HasRemoteUDPProblem
		{
			get;
		}

		public abstract string StatusDisplay
		{
			get;
		}

		public abstract string MessageDisplay
		{
			get;
		}

		public static string DefaultLabel = StringResources.inz(-2001966892);

		/// <summary>
		/// Shared by every instance: holds whichever client last entered Connecting or Connected,
		/// and is cleared only by that same client returning to Disconnected.
		/// </summary>
		protected static VpnClientBase ActiveInstance = null;

		/// <summary>
		/// True while no client is connecting or connected, since ActiveInstance is non-null
		/// exactly in that period.
		/// </summary>
		public static bool IsAvailable
		{
			get
			{
				return VpnClientBase.ActiveInstance == null;
			}
		}

		public VpnClientBase.VpnState vpnStatus
		{
			get
			{
				return this.state;
			}
			// Claims ActiveInstance on Connecting or Connected; on Disconnected it clears it only
			// if this client owns it. For example, if client A is connected and a new client B is
			// set to Disconnected, A stays active. All five notifications fire on every set, even
			// when the value is unchanged.
			set
			{
				if (value == VpnClientBase.VpnState.Connecting || value == VpnClientBase.VpnState.Connected)
				{
					VpnClientBase.ActiveInstance = this;
				}
				else if (value == VpnClientBase.VpnState.Disconnected && VpnClientBase.ActiveInstance == this)
				{
					VpnClientBase.ActiveInstance = null;
				}
				this.state = value;
				this.RaisePropertyChanged(StringResources.inz(-2001899851));
				this.RaisePropertyChanged(StringResources.inz(-2001991923));
				this.RaisePropertyChanged(StringResources.inz(-2001991912));
				this.RaisePropertyChanged(StringResources.inz(-2001988832));
				this.RaisePropertyChanged(StringResources.inz(-2001990790));
			}
		}

		public bool IsVPNConnected
		{
			get
			{
				return this.vpnStatus == VpnClientBase.VpnState.Connected;
			}
		}

		public ICommand ConnectCommand
		{
			get
			{
				ICommand result;
				// Creates the command lazily on first access and reuses it afterwards; its
				// can-execute check always returns true.
				if ((result = this.connectCommand) == null)
				{
					result = (this.connectCommand = new RelayCommand(new Action<object>(this.ToggleConnection), (object param) => true));
				}
				return result;
			}
		}

		public bool TapIsManual
		{
			get
			{
				return  this.IPAssignmentMode == ExecutionContext.User;
			}
		}

		public string UserTapIP
		{
			get
			{
				return this.userTapIP;
			}
			set
			{
				// Only a real change notifies and persists, so assigning the same address again
				// writes nothing.
				if (value != this.userTapIP)
				{
					this.userTapIP = value;
					this.RaisePropertyChanged(StringResources.inz(-2001899956));
					this.SaveTapSettings();
				}
			}
		}

		/// <summary>
		/// Writes the mode as its integer value together with the address and mask, all keyed by
		/// Device.DeviceID, then calls bjh once after all three writes.
		/// </summary>
		private void SaveTapSettings()
		{
			AppSettings.biu().bjx(this.Device.DeviceID, StringResources.inz(-2001966875), ((int)this.IPAssignmentMode).ToString());
			AppSettings.biu().bjx(this.Device.DeviceID, StringResources.inz(-2001966850), this.UserTapIP);
			AppSettings.biu().bjx(this.Device.DeviceID, StringResources.inz(-2001967102), this.UserTapMask);
			AppSettings.biu().bjh();
		}

		/// <summary>
		/// Assigns the backing fields directly rather than going through the property setters, so
		/// loading neither raises notifications nor writes the values straight back through
		/// SaveTapSettings. Device must be set before this runs.
		/// </summary>
		private void LoadTapSettings()
		{
			// The stored mode is parsed with Convert.ToInt32 and cast to ExecutionContext, so a
			// stored value that does not parse as an integer throws here.
			this.ipAssignmentMode = (ExecutionContext)Convert.ToInt32(AppSettings.biu().bjw(this.Device.DeviceID, StringResources.inz(-2001966875), StringResources.inz(-2001926551)));
			this.userTapIP = AppSettings.biu().bjw(this.Device.DeviceID, StringResources.inz(-2001966850), string.Empty);
			this.userTapMask = AppSettings.biu().bjw(this.Device.DeviceID, StringResources.inz(-2001967102), string.Empty);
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
					this.RaisePropertyChanged(StringResources.inz(-2001899940));
					this.SaveTapSettings();
				}
			}
		}

		protected bool GetProtectionFlag()
		{
			return this.protectionFlag;
		}

		protected void SetProtectionFlag(bool dispose)
		{
			this.protectionFlag = dispose;
		}

		/// <summary>
		/// Notifies on every set, including an unchanged value, for both this property and its
		/// display form.
		/// </summary>
		public string CurrentTapIP
		{
			get
			{
				return this.currentTapIP;
			}
			set
			{
				this.currentTapIP = value;
				this.RaisePropertyChanged(StringResources.inz(-2001967084));
				this.RaisePropertyChanged(StringResources.inz(-2001967071));
			}
		}

		public string CurrentTapIPDisplay
		{
			get
			{
				string result;
				// A null address shows as an empty string; otherwise one substring is replaced
				// throughout before display.
				if (this.currentTapIP != null)
				{
					result = this.currentTapIP.Replace(StringResources.inz(-2001924695), StringResources.inz(-2001912749));
				}
				else
				{
					result = string.Empty;
				}
				return result;
			}
		}

		public VpnClientBase.TransportKind TransportType
		{
			get
			{
				return this.TransportKindValue;
			}
			// Sets the transport with no equality check and raises six notifications, because
			// IsDirect, IsUDPConnected and HasUDPProblem are all derived from this value.
			set
			{
				this.TransportKindValue = value;
				this.RaisePropertyChanged(StringResources.inz(-2001967033));
				this.RaisePropertyChanged(StringResources.inz(-2001967022));
				this.RaisePropertyChanged(StringResources.inz(-2001966995));
				this.RaisePropertyChanged(StringResources.inz(-2001966983));
				this.RaisePropertyChanged(StringResources.inz(-2001963120));
				this.RaisePropertyChanged(StringResources.inz(-2001963082));
			}
		}

		public bool IsDirect
		{
			get
			{
				return this.TransportType == VpnClientBase.TransportKind.DirectLocal || this.TransportType == VpnClientBase.TransportKind.DirectUdp;
			}
		}

		public bool IsUDPConnected
		{
			get
			{
				// RelayUdp counts as UDP but not as direct; only None and RelayTcp give false.
				return this.TransportType == VpnClientBase.TransportKind.DirectLocal || this.TransportType == VpnClientBase.TransportKind.RelayUdp || this.TransportType == VpnClientBase.TransportKind.DirectUdp;
			}
		}

		public bool HasUDPProblem
		{
			get
			{
				// A UDP problem is reported only while on RelayTcp and only when Device.jch is at
				// least 1005; below that value false is returned without reading either abstract
				// flag.
				if (this.TransportType != VpnClientBase.TransportKind.RelayTcp)
				{
					return false;
				}
				if (this.Device.jch < 1005u)
				{
					return false;
				}
				return this.HasLocalUDPProblem || this.HasRemoteUDPProblem;
			}
		}

		public string UDPConnectionProblem
		{
			get
			{
				bool local = this.HasLocalUDPProblem;
				bool remote = this.HasRemoteUDPProblem;
				string result = null;
				// With both flags set the combined message is chosen; with one set, the matching
				// single-side message. The shared suffix is appended whenever either flag is set,
				// and with neither set the result is an empty string rather than null.
				if (local & remote)
				{
					result = StringResources.inz(-2001963061);
				}
				else if (local)
				{
					result = StringResources.inz(-2001963209);
				}
				else if (remote)
				{
					result = StringResources.inz(-2001963148);
				}
				if (local | remote)
				{
					result += StringResources.inz(-2001963336);
				}
				else
				{
					result = string.Empty;
				}
				return result;
			}
		}

		public ExecutionContext IPAssignmentMode
		{
			get
			{
				return this.ipAssignmentMode;
			}
			set
			{
				// A change raises notifications for this property and its dependent flag, then
				// persists all three TAP settings together.
				if (value != this.ipAssignmentMode)
				{
					this.ipAssignmentMode = value;
					this.RaisePropertyChanged(StringResources.inz(-2001966875));
					this.RaisePropertyChanged(StringResources.inz(-2001963449));
					this.SaveTapSettings();
				}
			}
		}

		[DllImport("ControlCenter0.dll", EntryPoint = "CheckRouteEntryExistence", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool CheckRouteEntryExistence(int routeIndex);

		public abstract void ConnectProfile(ProfileInfo profile);

		public abstract void DisconnectProfile(ProfileInfo profile);

		public abstract string GetLastError();

		public abstract void SetVpnActive(bool active);

		public abstract void ConnectToServer();

		public abstract bool TryExecute(MessageType type, object parameter);

		/// <summary>
		/// Assigning vpnStatus here raises notifications before any handler can be attached, and it
		/// leaves another client's ActiveInstance untouched because that reference can never be
		/// this new object.
		/// </summary>
		public VpnClientBase(DeviceInfo deviceInfo, ServiceContext context)
		{
			this.Device = deviceInfo;
			this.Context = context;
			this.vpnStatus = VpnClientBase.VpnState.Disconnected;
			IList<IpAssignmentEntry> list = new List<IpAssignmentEntry>();
			list.Add(new IpAssignmentEntry(ExecutionContext.Runtime, StringResources.inz(-2001966732)));
			list.Add(new IpAssignmentEntry(ExecutionContext.User, StringResources.inz(-2001966930)));
			this.ipAssignmentEntries = list;
			this.LoadTapSettings();
		}

		public void AddStateChangedHandler(VpnClientBase.StateChangedHandler handler)
		{
			VpnClientBase.StateChangedHandler original;
			VpnClientBase.StateChangedHandler combined;
			do
			{
				// Lock-free add: if another thread changed the delegate between this read and the
				// CompareExchange, the loop rereads it and combines again, so no concurrent
				// subscription is lost.
				original = this.stateChanged;
				combined = (VpnClientBase.StateChangedHandler)Delegate.Combine(original, handler);
			}
			while (Interlocked.CompareExchange<VpnClientBase.StateChangedHandler>(ref this.stateChanged, combined, original) != original);
		}

		public void RemoveStateChangedHandler(VpnClientBase.StateChangedHandler handler)
		{
			VpnClientBase.StateChangedHandler original;
			VpnClientBase.StateChangedHandler remaining;
			do
			{
				original = this.stateChanged;
				remaining = (VpnClientBase.StateChangedHandler)Delegate.Remove(original, handler);
			}
			while (Interlocked.CompareExchange<VpnClientBase.StateChangedHandler>(ref this.stateChanged, remaining, original) != original);
		}

		protected void RaiseStateChanged()
		{
			// Invokes a local copy of the delegate, so a handler removed concurrently cannot turn
			// the field null between the check and the call.
			VpnClientBase.StateChangedHandler handler = this.stateChanged;
			if (handler != null)
			{
				handler(this);
			}
		}

		public string ConnectCommandDisplay
		{
			get
			{
				VpnClientBase.VpnState current = this.vpnStatus;
				// Connecting is grouped with Connected, so the label matches what ToggleConnection
				// will do: stop rather than start.
				if (current == VpnClientBase.VpnState.Connecting || current == VpnClientBase.VpnState.Connected)
				{
					return StringResources.inz(-2001916644);
				}
				return StringResources.inz(-2001916629);
			}
		}

		public IList<IpAssignmentEntry> IPAssignmentEntries
		{
			get
			{
				return this.ipAssignmentEntries;
			}
		}

		protected void LoadRoutes(List<RouteEntry> tapIpAndMasks)
		{
			// A null list leaves existing rules in place; an empty list clears them, and the apply
			// step still runs on the empty set.
			if (tapIpAndMasks == null)
			{
				return;
			}
			this.routingRules.Clear();
			foreach (RouteEntry entry in tapIpAndMasks)
			{
				// An entry with no ghs value is skipped, as is any entry missing ght or ghu;
				// entries are passed in the order gateway = ghs, network = ght, mask = ghu.
				if (string.IsNullOrEmpty(entry.ghs))
				{
					continue;
				}
				if (!string.IsNullOrEmpty(entry.ght) && !string.IsNullOrEmpty(entry.ghu))
				{
					this.AddRoutingRule(entry.ghs, entry.ght, entry.ghu);
				}
			}
			this.ApplyRoutingRulesNow();
		}

		public ObservableCollection<Tuple<string, string>> AddedRoutingRulesList
		{
			get
			{
				// Builds a new collection on each read, pairing gateway and network joined by a
				// separator with the mask, so later list changes do not appear in a copy already
				// handed out.
				ObservableCollection<Tuple<string, string>> observableCollection = new ObservableCollection<Tuple<string, string>>();
				foreach (RoutingRule rule in this.routingRules)
				{
					observableCollection.Add(new Tuple<string, string>(rule.gab + StringResources.inz(-2001963435) + rule.gac, rule.gad));
				}
				return observableCollection;
			}
		}

		protected void AddRoutingRule(string gatewayIP, string networkIP, string networkMask)
		{
			this.routingRules.Add(new RoutingRule
			{
				gab = gatewayIP,
				gac = networkIP,
				gad = networkMask
			});
		}

		protected void ApplyRoutingRulesNow()
		{
			// The && short-circuits, so dhf is called only when CollectionHelper.bou accepts the
			// list; the result goes through the property setter, which notifies only on change.
			this.RoutingRulesApplied = (CollectionHelper.bou<RoutingRule>(this.routingRules) && ServiceLocator2.dgv().dhf(this.routingRules));
			if (this.RoutingRulesApplied)
			{
				foreach (RoutingRule rule in this.routingRules)
				{
					ErrorReporter.hna(StringResources.inz(-2001963429) + rule.gab + StringResources.inz(-2001963648) + rule.gac + StringResources.inz(-2001963631) + rule.gad);
				}
			}
		}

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
				this.RaisePropertyChanged(StringResources.inz(-2001963601));
				this.RaisePropertyChanged(StringResources.inz(-2001963579));
			}
		}

		protected void ClearRoutingRules()
		{
			// dhg is called only when rules exist, and the flag is reset either way; the rules
			// stay in the list, so AddedRoutingRulesList still shows them afterwards.
			if (this.routingRules.Count > 0)
			{
				ServiceLocator2.dgv().dhg(this.routingRules);
			}
			this.RoutingRulesApplied = false;
		}

		protected ConnectResult StartConnection(string tapInterface, bool useStaticRoutes, string staticNetworkIP, string staticNetworkMask)
		{
			ConnectResult result;
			try
			{
				// A failure in dgz is the only step that stops the connection; failures in dha or
				// dhb are reported, and AllOperationsSuccess is still returned.
				if (!ServiceLocator2.dgv().dgz(tapInterface, useStaticRoutes, staticNetworkIP, staticNetworkMask))
				{
					return ConnectResult.AssignWinRoutesFailure;
				}
				if (!ServiceLocator2.dgv().dha(tapInterface))
				{
					ErrorReporter.hnb(StringResources.inz(-2001963559));
				}
				if (!ServiceLocator2.dgv().dhb(tapInterface))
				{
					ErrorReporter.hnb(StringResources.inz(-2001963759));
				}
				result = ConnectResult.AllOperationsSuccess;
			}
			catch
			{
				// Any exception from the three calls is turned into NativeCommandFailure instead
				// of propagating to the caller.
				result = ConnectResult.NativeCommandFailure;
			}
			return result;
		}

		private void DisconnectOnDispose()
		{
			this.SetVpnActive(false);
		}

		public void Dispose()
		{
			this.Dispose2(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose2(bool disposing)
		{
			if (!this.disposed)
			{
				// The disposed flag makes repeated Dispose calls deactivate only once; with
				// disposing false nothing is deactivated, but the object is still marked disposed.
				if (disposing)
				{
					this.DisconnectOnDispose();
				}
			}
			this.disposed = true;
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Same lock-free CompareExchange retry as AddStateChangedHandler, but it feeds the
				// value returned by the exchange into the next pass instead of reading the field
				// again.
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			if (this.propertyChanged != null)
			{
				this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void ToggleConnection(object param)
		{
			// Connecting counts as active, so a second press during connection setup cancels
			// through SetVpnActive(false) rather than starting another connection.
			if (this.vpnStatus == VpnClientBase.VpnState.Connected || this.vpnStatus == VpnClientBase.VpnState.Connecting)
			{
				this.SetVpnActive(false);
				return;
			}
			this.ConnectToServer();
		}

		internal delegate void StateChangedHandler(object sender);

		public enum TransportKind
		{
			None,
			DirectUdp,
			DirectLocal,
			RelayTcp,
			RelayUdp
		}

		public enum VpnState
		{
			Disconnected,
			Connecting,
			Connected
		}
	}
}
