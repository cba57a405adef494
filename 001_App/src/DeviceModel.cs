using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using App.Views;

/// <summary>
/// A chat line from the device: the sender's name and the text.
/// </summary>
internal delegate void MessageReceivedHandler(string DeviceName, string szString);

/// <summary>
/// The view models and pages the device window builds over one device session.
/// </summary>
internal interface IDeviceView
{
    DeviceModel Device { get; }
}

/// <summary>
/// One device session as the device window sees it: the device's record (DeviceInfo), the state of its
/// two links (to the device through the server, Status, and peer to peer, ConnectionState), the session's
/// tools (remote display, VPN client, serial port, PHMI pages, data logger) and the control messages the
/// window sends to the device. The hub fills the state; the window's pages read it and send through
/// SendControlMessage, which queues the message and hands the device to the hub (SendPackage) for its
/// protocol client. The device's own messages come back through ReceiveControlMessage.
/// </summary>
internal sealed partial class DeviceModel : INotifyPropertyChanged, IDisposable
{
    private readonly DeviceManager manager;
    private readonly ConcurrentQueue<ControlMessage> outbox = new ConcurrentQueue<ControlMessage>();
    private string deviceName;
    private App.ConnectionState status = App.ConnectionState.Disconnected;
    private App.ConnectionState connectionState = App.ConnectionState.Disconnected;
    private long roundTripTime;
    private VpnMode mode;
    private bool enableMemoryPolling;
    private string busyMessage;

    public DeviceModel(DeviceManager manager, DeviceDetails deviceInfo)
    {
        this.manager = manager;
        DeviceInfo = deviceInfo;
        deviceName = deviceInfo.Name;
        RemoteDisplay = new RemoteDisplay();
        InitPages();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Every control message the device sends (its replies), for the pages to pick theirs.
    /// </summary>
    public event EventHandler<ControlMessageReceivedEventArgs> ControlMessageReceived;

    /// <summary>
    /// The device's link to its VPN changed (the USB page unmounts every shared device then).
    /// </summary>
    public event Action VpnConnectionStateChanged;

    /// <summary>
    /// A chat line came from the device (ChatPanel).
    /// </summary>
    public event MessageReceivedHandler cdp;

    public DeviceDetails DeviceInfo { get; }

    /// <summary>
    /// The window showing this session; the window sets it when it is built and clears it when it is
    /// closed.
    /// </summary>
    public DeviceWindow DeviceWindow { get; set; }

    public byte[] DeviceID => DeviceInfo.GUID;

    public string DeviceName
    {
        get { return deviceName; }
        set
        {
            if (deviceName == value)
                return;
            deviceName = value;
            OnPropertyChanged(nameof(DeviceName));
        }
    }

    public bool IsRouter => DeviceInfo.IsRouter;

    /// <summary>
    /// The device belongs to this domain (the hub sets it when the device joins).
    /// </summary>
    public bool IsOwn
    {
        get { return DeviceInfo.IsOwn; }
        set { DeviceInfo.IsOwn = value; }
    }

    /// <summary>
    /// The licence the session runs under; the hub sets it back to Undefined when the licence is
    /// released.
    /// </summary>
    public LicenseKind LicenseType { get; set; }

    /// <summary>
    /// The page of the remote session the hub attached to this window (over a peer-to-peer link).
    /// </summary>
    public SessionKey SessionKey { get; set; }

    public bool SupportsVPN => DeviceInfo.SupportsVPN;

    public int TAP => DeviceInfo.TAP;

    public string PrivateBridgeIP => DeviceInfo.PrivateBridgeIP;

    /// <summary>
    /// The device's link through the server: Connected, Waiting (for the device to answer) or
    /// Disconnected.
    /// </summary>
    public App.ConnectionState Status
    {
        get { return status; }
        set
        {
            if (status == value)
                return;
            status = value;
            OnPropertyChanged(nameof(Status));
        }
    }

    /// <summary>
    /// The peer-to-peer link to the device.
    /// </summary>
    public App.ConnectionState ConnectionState
    {
        get { return connectionState; }
        set
        {
            if (connectionState == value)
                return;
            connectionState = value;
            OnPropertyChanged(nameof(ConnectionState));
        }
    }

    public bool IsDeviceConnected => Status == App.ConnectionState.Connected;

    public bool IsDeviceWaiting => Status == App.ConnectionState.Waiting;

    public bool IsDeviceDisconnected => Status == App.ConnectionState.Disconnected;

    public bool IsP2PConnected => ConnectionState == App.ConnectionState.Connected;

    /// <summary>
    /// The device is on this computer's network, so its replies need not name it.
    /// </summary>
    public bool IsLocalConnection { get; set; }

    /// <summary>
    /// The server's id of this connection, which the end-of-connection comment names.
    /// </summary>
    public int ConnectionID { get; set; }

    /// <summary>
    /// The domain asks for a comment when a connection ends.
    /// </summary>
    public bool ConnectionEndCommentEnabled => manager.CurrentDomainProperties.ConnectionCommentEnabled;

    /// <summary>
    /// The session was opened to set up the VPN: the window starts the VPN client once both links are up.
    /// </summary>
    public bool VPNSetupFlag { get; set; }

    /// <summary>
    /// The device's client version (1015 and later name the sender of a chat line; 1005 and later
    /// report UDP problems).
    /// </summary>
    public uint cey { get; set; }

    /// <summary>
    /// The device's firmware version, which decides whether the serial page asks for its status.
    /// </summary>
    public uint cex { get; set; }

    public bool IsPro { get; set; }

    public bool SupportsRemoteUSB { get; set; }

    public bool SupportMultipleUserTapIPs { get; set; }

    /// <summary>
    /// The round-trip time to the device in milliseconds.
    /// </summary>
    public long RoundTripTime
    {
        get { return roundTripTime; }
        set
        {
            if (roundTripTime == value)
                return;
            roundTripTime = value;
            OnPropertyChanged(nameof(RoundTripTime));
        }
    }

    public VpnMode vpnMode
    {
        get { return mode; }
        set
        {
            if (mode == value)
                return;
            mode = value;
            OnPropertyChanged(nameof(vpnMode));
        }
    }

    /// <summary>
    /// The system info page polls the device's memory only while it is shown.
    /// </summary>
    public bool EnableMemoryPolling
    {
        get { return enableMemoryPolling; }
        set
        {
            if (enableMemoryPolling == value)
                return;
            enableMemoryPolling = value;
            OnPropertyChanged(nameof(EnableMemoryPolling));
        }
    }

    /// <summary>
    /// The device's message while it is busy (the waiting page shows it).
    /// </summary>
    public string BusyMessage
    {
        get { return busyMessage; }
        private set
        {
            if (busyMessage == value)
                return;
            busyMessage = value;
            OnPropertyChanged(nameof(BusyMessage));
        }
    }

    public void OnShowDeviceBusyMessage(string text)
    {
        BusyMessage = text;
    }

    public RemoteDisplay RemoteDisplay { get; }

    public VpnClientBase vpnInitiator { get; set; }

    public SerialPortBase serialCtrl { get; set; }

    /// <summary>
    /// The device's VPN address as the serial bridge takes it when the device has no private bridge
    /// address (the VPN client's current TAP address text).
    /// </summary>
    public string TAPIP => vpnInitiator?.CurrentTapIP;

    /// <summary>The user the session runs for: the one signed in to the hub.</summary>
    public string UserName => manager.UserName;

    /// <summary>
    /// Asks the device for its serial port's status whenever the serial page is shown on firmware that
    /// supports it (DeviceView): the bridge sends the port's settings tagged as the status
    /// (ReapplyPhysicalConfig).
    /// </summary>
    public void cln()
    {
        (serialCtrl as SerialPortConfig)?.ReapplyPhysicalConfig();
    }

    public PhmiScreenViewModel PhmiPagesViewModel { get; set; }

    public LogExportViewModel DataloggerViewModel { get; set; }

    /// <summary>
    /// Queues a control message to the device and hands the session to the hub, whose protocol client
    /// sends what is queued. The payload is serialized here; a message without one has an empty body.
    /// </summary>
    public void SendControlMessage(RequestKind kind, object payload, CommandOptions options)
    {
        ControlMessage message = new ControlMessage
        {
            MessageHeader = new ControlMessageHeader { AgentID = DeviceID, MessageType = kind },
            Body = payload == null ? new byte[0] : Serializer.Serialize(payload, false),
            Options = options,
        };
        outbox.Enqueue(message);
        manager.SendPackage(this);
    }

    public void clh(RequestKind kind, object payload, CommandOptions options) => SendControlMessage(kind, payload, options);

    public void SendRequest(RequestKind kind, object payload, CommandOptions options) => SendControlMessage(kind, payload, options);

    public void WriteMessage(RequestKind kind, object payload, CommandOptions options) => SendControlMessage(kind, payload, options);

    /// <summary>
    /// The hub calls this as it makes the session, before the window is built on it: the flags the pages
    /// read come from the device's record, and the session's tools are made.
    /// </summary>
    public void CreateTools()
    {
        cey = DeviceInfo.ProtocolVersion;
        cex = (uint)(DeviceInfo.FirmwareVersion?.ToNumber() ?? 0);
        SupportsRemoteUSB = DeviceInfo.IsAvailableForRemoteUSB;
        IsPro = DeviceInfo.Licenses.Any(license => license.Type == LicenseEdition.Pro);
        // The VPN client (vpnInitiator) comes first: the PHMI view model watches it. That view model
        // serves the web pages' links, which only a device with web pages gets (DeviceWindow).
        vpnInitiator = new VpnInitiator(this, manager);
        serialCtrl = new SerialPortConfig(this);
        if (DeviceInfo.IsAvailableForWebpages)
            PhmiPagesViewModel = new PhmiScreenViewModel(this);
        DataloggerViewModel = new LogExportViewModel(this);
    }

    /// <summary>The window closed: the memory poll stops, the serial bridge closes, the VPN client disconnects and the PHMI screen stops.</summary>
    public void Dispose()
    {
        EnableMemoryPolling = false;
        serialCtrl?.Dispose();
        vpnInitiator?.Dispose();
        PhmiPagesViewModel?.phmiClient.Stop();
    }

    /// <summary>Both links are down: the server connection was lost, or the session ended.</summary>
    public void SetDisconnected()
    {
        Status = App.ConnectionState.Disconnected;
        ConnectionState = App.ConnectionState.Disconnected;
    }

    /// <summary>Ends the session: it is disconnected and its window closes.</summary>
    public void EndSession()
    {
        SetDisconnected();
        DeviceWindow window = DeviceWindow;
        window?.Dispatcher.Invoke(new Action(window.Close));
    }

    /// <summary>
    /// A control message the device sent, which the protocol client hands over: every page hears of it
    /// (ControlMessageReceived; the USB page and the serial bridge pick theirs), and the session applies
    /// the kinds its own tools answer. The view models leave their exceptions to the caller: a message
    /// that fails is logged, and the connection it came on goes on.
    /// </summary>
    public void ReceiveControlMessage(ControlMessage message)
    {
        try
        {
            ControlMessageReceived?.Invoke(this, new ControlMessageReceivedEventArgs(message));
            switch (message.MessageHeader.MessageType)
            {
                case RequestKind.ChatMessage:
                    cdp?.Invoke(DeviceName, Serializer.Deserialize<ChatPayload>(message.Body).hue);
                    break;
                case RequestKind.GetPHMIWebPagesListRequest:
                    PhmiPagesViewModel?.HandleDeviceListResult(Serializer.Deserialize<DeviceListResult>(message.Body));
                    break;
                case RequestKind.GetPHMILogListRequest:
                    DataloggerViewModel?.HandleLogListResponse(Serializer.Deserialize<PHMILogListResponse>(message.Body));
                    break;
                case RequestKind.ExportPHMILogsRequest:
                    DataloggerViewModel?.HandleExportResponse(Serializer.Deserialize<Checkpoint>(message.Body));
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex.Message);
        }
    }

    /// <summary>
    /// The next queued control message, for the protocol client that sends the session's package.
    /// </summary>
    public bool TryTakeControlMessage(out ControlMessage message)
    {
        return outbox.TryDequeue(out message);
    }

    /// <summary>The session's VPN client tells the pages that its link went up or down.</summary>
    public void RaiseVpnConnectionStateChanged()
    {
        VpnConnectionStateChanged?.Invoke();
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
