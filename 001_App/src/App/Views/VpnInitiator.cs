using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace App.Views
{
    /// <summary>
    /// The device session's VPN client (DeviceModel.vpnInitiator).
    /// Connect configures the virtual adapter through the local helper service (AdapterCommandClient):
    /// with the user's addresses in user mode, by DHCP at run time, where the device reports the address
    /// the adapter took (HandleRequest). It then applies the routing rules of the device's node in the
    /// hub's tree and measures the round trip to the device while connected. Disconnect removes the rules.
    /// </summary>
    internal sealed class VpnInitiator : VpnClientBase
    {
        /// <summary>The time a round-trip probe waits, and the round trip recorded when it gets no answer.</summary>
        private const int PingTimeout = 1000;

        private readonly List<ConnectionEvent2> progressListeners = new List<ConnectionEvent2>();
        private int connectionProgress;
        private string runtimeAddress;
        private bool remoteUdpBlocked;
        private string message = string.Empty;
        private Timer roundTripTimer;

        public VpnInitiator(DeviceModel device, ClientHost host)
            : base(device, host)
        {
            displayLabel = Title;
            device.ControlMessageReceived += (sender, e) => HandleRequest(e.ControlMessage.MessageHeader.MessageType, e.ControlMessage.Body);
        }

        public override int ConnectionProgress
        {
            get { return connectionProgress; }
            set
            {
                connectionProgress = value;
                OnPropertyChanged(nameof(ConnectionProgress));
                List<ConnectionEvent2> listeners;
                lock (progressListeners)
                {
                    listeners = progressListeners.ToList();
                }
                listeners.ForEach(listener => listener.Report(value));
            }
        }

        /// <summary>This computer sends the VPN over TCP (the hub's VPN transport setting).</summary>
        public override bool HasLocalUDPProblem => Host != null && Host.SelectedVPNTransportProtocol == ControlCenter.VPNTransportProtocolEnum.TCP;

        /// <summary>The device reported that it cannot use UDP.</summary>
        public override bool HasRemoteUDPProblem => remoteUdpBlocked;

        public override void OnEventReceived(ConnectionEvent2 connectionEvent)
        {
            lock (progressListeners)
            {
                progressListeners.Add(connectionEvent);
            }
        }

        public override void OnEventProcessed(ConnectionEvent2 connectionEvent)
        {
            lock (progressListeners)
            {
                progressListeners.Remove(connectionEvent);
            }
        }

        public override string StatusDisplay => vpnStatus.ToString();

        /// <summary>Why the last connection attempt or disconnection failed; empty when it did not.</summary>
        public override string MessageDisplay => message;

        public override string GetStatusText()
        {
            return IsVPNConnected ? StatusDisplay + " " + CurrentTapIP + " (" + TransportType + ")" : StatusDisplay;
        }

        /// <summary>
        /// Starts connecting: the state becomes Connecting and the status change is raised (the USB page
        /// unmounts then). The device's routing rules are read here, on the caller's thread, which owns the
        /// tree; the adapter is configured on a worker, since the helper service may take 90 s to answer.
        /// </summary>
        public override void Connect()
        {
            if (IsVPNConnectingOrConnected)
                return;
            SetMessage(string.Empty);
            ConnectionProgress = 0;
            SetState(VpnState.Connecting);
            RaiseStatusChanged();
            List<RoutingRuleInput> rules = DeviceRoutingRules();
            Task.Factory.StartNew(() => ConnectAdapter(rules));
        }

        private void ConnectAdapter(List<RoutingRuleInput> rules)
        {
            try
            {
                bool user = IPAssignmentMode == IpAssignmentMode.User;
                if (user && (string.IsNullOrWhiteSpace(UserTapIP) || string.IsNullOrWhiteSpace(UserTapMask)))
                {
                    Fail("No VPN address is set.");
                    return;
                }
                ConnectionType result = user
                    ? ConfigureAdapter(displayLabel, false, Utilities.FirstAddress(UserTapIP), Utilities.FirstAddress(UserTapMask))
                    : ConfigureAdapter(displayLabel, true, string.Empty, string.Empty);
                // The user's further address pairs are added to the adapter after the first.
                List<string> addresses = user ? UserTapIP.Split(';').Skip(1).ToList() : new List<string>();
                if (result == ConnectionType.Success && addresses.Count > 0
                    && !AdapterCommandClient.Instance().AddIpAddressesToUea(addresses, UserTapMask.Split(';').Skip(1).ToList()))
                {
                    result = ConnectionType.ErrorWhileApplyingRule;
                }
                if (result != ConnectionType.Success)
                {
                    Fail("The VPN adapter could not be configured: " + result);
                    return;
                }
                ConnectionProgress = 50;
                CurrentTapIP = user ? UserTapIP : runtimeAddress;
                SetTransport();
                ApplyRoutingRules(rules);
                // A disconnection asked for while the adapter was configured wins.
                if (vpnStatus != VpnState.Connecting)
                {
                    RemoveRoutingRules();
                    return;
                }
                ConnectionProgress = 100;
                SetState(VpnState.Connected);
                StartRoundTrip();
            }
            catch (Exception ex)
            {
                Fail(ex.Message);
            }
        }

        public override void Disconnect(bool force)
        {
            if (!force && vpnStatus == VpnState.Disconnected)
                return;
            StopRoundTrip();
            try
            {
                RemoveRoutingRules();
            }
            catch (Exception ex)
            {
                SetMessage(ex.Message);
            }
            CurrentTapIP = null;
            ConnectionProgress = 0;
            SetState(VpnState.Disconnected);
        }

        /// <summary>
        /// The device's message with the address its VPN adapter took at run time (VpnTapAddress) and
        /// whether it can use UDP; other messages are not the client's.
        /// </summary>
        public override bool HandleRequest(RequestKind kind, object data)
        {
            if (kind != RequestKind.VpnTapAddress || !(data is byte[] body))
                return false;
            TapAddressRecord record = Serializer.Deserialize<TapAddressRecord>(body);
            runtimeAddress = record.Address;
            remoteUdpBlocked = record.UdpBlocked;
            if (IsVPNConnected)
            {
                if (IPAssignmentMode == IpAssignmentMode.Runtime)
                    CurrentTapIP = runtimeAddress;
                SetTransport();
            }
            return true;
        }

        /// <summary>
        /// Direct when the session has a peer-to-peer link (Direct on the local network), else relayed:
        /// over TCP when UDP cannot be used on either side, else over UDP. The session's VPN mode follows.
        /// </summary>
        private void SetTransport()
        {
            if (device.IsP2PConnected)
                TransportType = device.IsLocalConnection ? TransportKind.Direct : TransportKind.DirectUDP;
            else
                TransportType = HasLocalUDPProblem || HasRemoteUDPProblem ? TransportKind.UDPProblem : TransportKind.UDP;
            device.vpnMode = IsDirect ? VpnMode.Direct : VpnMode.Client;
        }

        /// <summary>The routing rules of the device's node in the hub's tree (subnet, mask, gateway).</summary>
        private List<RoutingRuleInput> DeviceRoutingRules()
        {
            App.Firewall.DeviceViewModel node = Host?.FindDevice(device.DeviceInfo.ID);
            if (node == null)
                return new List<RoutingRuleInput>();
            return node.RoutingRules.Select(rule => new RoutingRuleInput { gze = rule.SubnetIP, gzf = rule.SubnetMask, gzg = rule.GatewayIP }).ToList();
        }

        private void Fail(string text)
        {
            SetMessage(text);
            CurrentTapIP = null;
            ConnectionProgress = 0;
            SetState(VpnState.Disconnected);
        }

        private void SetMessage(string text)
        {
            message = text;
            OnPropertyChanged(nameof(MessageDisplay));
        }

        /// <summary>
        /// The state, its display, and the session's VPN link: the session tells its pages when the link
        /// is up or down.
        /// </summary>
        private void SetState(VpnState state)
        {
            vpnStatus = state;
            OnPropertyChanged(nameof(StatusDisplay));
            if (state != VpnState.Connecting)
                device.RaiseVpnConnectionStateChanged();
        }

        /// <summary>While connected, the round trip to the device's bridge address is measured every 5 s.</summary>
        private void StartRoundTrip()
        {
            string address = Utilities.FirstAddress(device.PrivateBridgeIP);
            if (address.Length > 0)
                roundTripTimer = new Timer(_ => MeasureRoundTrip(address), null, 0, 5000);
        }

        private void MeasureRoundTrip(string address)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply reply = ping.Send(address, PingTimeout);
                    device.RoundTripTime = reply.Status == IPStatus.Success ? reply.RoundtripTime : PingTimeout;
                }
            }
            catch (PingException)
            {
                device.RoundTripTime = PingTimeout;
            }
        }

        private void StopRoundTrip()
        {
            roundTripTimer?.Dispose();
            roundTripTimer = null;
        }
    }

    /// <summary>
    /// The device's VPN report (RequestKind.VpnTapAddress): the address its VPN adapter took at run time,
    /// and whether UDP is blocked on its side.
    /// </summary>
    [BinaryContract]
    internal struct TapAddressRecord
    {
        [FieldId(0)]
        public string Address;
        [FieldId(1)]
        public bool UdpBlocked;
    }
}
