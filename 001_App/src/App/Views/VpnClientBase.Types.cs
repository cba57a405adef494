// The host a VPN client runs in (VpnClientBase's Host) is the server hub, which holds the device tree with
// the device's routing rules and the VPN transport setting; the progress listener the client's pair
// OnEventReceived/OnEventProcessed adds and removes (ConnectionEvent2) is told each ConnectionProgress.
global using ClientHost = App.Firewall.ServerManager;
global using ConnectionEvent2 = System.IProgress<int>;
// How the VPN adapter gets its address (at run time, or the one the user entered), stored as its number in
// the device's settings: 005's App.SettingsScope.
global using IpAssignmentMode = App.SettingsScope;

using System;
using System.Collections.Generic;

namespace App.Views
{
    abstract partial class VpnClientBase
    {
        /// <summary>
        /// Raised when the client's state changes (the USB page unmounts its devices when a VPN
        /// starts); the same handlers as AddStatusChangedHandler.
        /// </summary>
        public event StatusChangedHandler VpnStarted
        {
            add { AddStatusChangedHandler(value); }
            remove { RemoveStatusChangedHandler(value); }
        }

        /// <summary>
        /// The VPN's transport: direct over UDP, direct on the local network, relayed over TCP where UDP
        /// has a problem, relayed over UDP. IsDirect, IsUDPConnected and HasUDPProblem test it.
        /// </summary>
        public enum TransportKind
        {
            DirectUDP = 1,
            Direct = 2,
            UDPProblem = 3,
            UDP = 4,
        }
    }

    /// <summary>
    /// The result of configuring the VPN adapter (VpnClientBase.ConfigureAdapter).
    /// </summary>
    internal enum ConnectionType
    {
        Unknown,
        Success,
        ErrorWhileApplyingRule,
        UnexpectedError,
    }

    /// <summary>
    /// A routing rule the VPN client applies (VpnClientBase.ApplyRoutingRules); a rule needs all three
    /// parts.
    /// </summary>
    internal sealed class RoutingRuleInput
    {
        public string gze;
        public string gzf;
        public string gzg;
    }
}
