using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// What the protocol client calls on the server hub (App.Firewall.ServerManager): every received message
/// goes to its dispatcher, a failed connection attempt to its error text, and a dropped connection to its
/// disconnect handling.
/// </summary>
internal interface IServerSession
{
    void HandleMessage(object sender, MessageReceivedArgs args);

    void SetLastServerError(string errorMessage);

    void ScheduleDisconnectCheck();
}

/// <summary>
/// What the protocol client calls on the hub for the device sessions: a Connect reply that set a session up
/// asks it for the session (the tree's device with the reply's id, with its window); null when there is none.
/// </summary>
internal interface IRemoteSessionHost
{
    ChatDevice GetDirectoryItem(DeviceInfo info);
}

/// <summary>The proxy the protocol client connects through (ServerManager.LoadProxySettings fills it from the settings).</summary>
internal sealed class ProxySettings
{
    public ProxyKind Type { get; set; }

    public string Address { get; private set; }

    public int Port { get; private set; }

    public string UserName { get; private set; }

    public string Password { get; private set; }

    public void SetProxyAddress(string address)
    {
        Address = address;
    }

    public void SetProxyPort(int port)
    {
        Port = port;
    }

    public void SetProxyUserName(string userName)
    {
        UserName = userName;
    }

    public void SetProxyPassword(string password)
    {
        Password = password;
    }
}

/// <summary>
/// The hub's connection to the central server. It connects to the configured server address
/// (ServerAddress, then ServerAddress2) at the port chosen in the proxy settings (else the "server_port"
/// setting, 443 when unset), through the SOCKS5 or HTTP proxy when one is set, signs in, and hands every
/// message the server sends to the hub's dispatcher.
///
/// On the wire each message is the SDK's CipherEnvelope (its PayloadHeader carries the kind and the length
/// of the body, the body is the record serialized by Serializer), framed by SerializationHelper as a
/// MessagePacket whose MessageId is the kind and whose payload is the serialized header followed by the
/// body. The envelope goes unencrypted.
/// </summary>
internal sealed class ProtocolClient : INotifyPropertyChanged
{
    /// <summary>How long a connect may take before it counts as failed.</summary>
    private const int ConnectTimeout = 15000;

    private const int EnvelopeMagic = 636490665;

    private readonly IServerSession session;
    private readonly IRemoteSessionHost host;
    private readonly object sync = new object();
    private readonly object sendLock = new object();
    private readonly List<ChatDevice> devices = new List<ChatDevice>();
    private Socket socket;
    private ConnectionStatus connectionStatus;
    private bool isCreatingDomain;
    private bool isSendingMessagesBeforeLogin;

    public ProtocolClient(IServerSession session, IRemoteSessionHost host)
    {
        this.session = session;
        this.host = host;
        ProxySettings = new ProxySettings();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string ServerAddress { get; set; }

    public string ServerAddress2 { get; set; }

    public ProxySettings ProxySettings { get; private set; }

    /// <summary>The encoding the next remote-desktop request asks for.</summary>
    public uint RemoteDesktopEncoding { get; set; }

    public ConnectionStatus ConnectionStatus
    {
        get { return connectionStatus; }
        private set
        {
            if (connectionStatus == value)
            {
                return;
            }
            connectionStatus = value;
            OnPropertyChanged("ConnectionStatus");
            OnPropertyChanged("IsConnected");
        }
    }

    /// <summary>Signed in (the server accepted the credentials), or connected to create a domain.</summary>
    public bool IsConnected
    {
        get { return connectionStatus == ConnectionStatus.Connected; }
    }

    /// <summary>No connection and none being made (the domain pages clear their data then).</summary>
    public bool IsDisconnected
    {
        get { return connectionStatus == ConnectionStatus.Disconnected; }
    }

    /// <summary>The public address the server saw this client at when it signed in (a device at the same
    /// address is behind the same LAN).</summary>
    public string PublicIP { get; private set; }

    /// <summary>The keep-alive time and response timeout of a peer-to-peer link, as the sign-in gave them.</summary>
    public int PeerToPeerKeepAliveTime { get; private set; }

    public int PeerResponseTimeout { get; private set; }

    /// <summary>Connected to create a domain (CreateAccount) rather than to sign in.</summary>
    public bool IsCreatingDomain
    {
        get { return isCreatingDomain; }
        private set
        {
            if (isCreatingDomain != value)
            {
                isCreatingDomain = value;
                OnPropertyChanged("IsCreatingDomain");
            }
        }
    }

    /// <summary>Sending on a connection that has not signed in (domain creation).</summary>
    public bool IsSendingMessagesBeforeLogin
    {
        get { return isSendingMessagesBeforeLogin; }
        private set
        {
            if (isSendingMessagesBeforeLogin != value)
            {
                isSendingMessagesBeforeLogin = value;
                OnPropertyChanged("IsSendingMessagesBeforeLogin");
            }
        }
    }

    public bool IsLastConnectionInteractive { get; private set; }

    public bool IsLastDisconnectionInteractive { get; private set; }

    /// <summary>
    /// Connects and signs in on a background thread. Does nothing while a connection exists or is
    /// being made; the hub disconnects first when it means to reconnect.
    /// </summary>
    public void Connect(string domain, string userName, string password, bool interactive)
    {
        SignInRequest request = new SignInRequest { Domain = domain, UserName = userName, Password = password };
        Open(interactive, false, delegate { Send(null, MessageType.SignIn, request, RequestFlags.None); });
    }

    public void dlc(string domain, string userName, string password, bool interactive) => Connect(domain, userName, password, interactive);

    /// <summary>
    /// Closes the connection. The hub hears of it (ScheduleDisconnectCheck) when a connection existed;
    /// interactive tells it whether the user asked for it.
    /// </summary>
    public void Disconnect(bool interactive)
    {
        IsLastDisconnectionInteractive = interactive;
        if (Close())
        {
            session.ScheduleDisconnectCheck();
        }
    }

    /// <summary>
    /// Set while the user is logged out: the connection is closed as the user asked, and the hub does not
    /// reconnect on its own until the mark is cleared (the hub clears it before it connects with the
    /// stored credentials).
    /// </summary>
    public bool IsLoggedOut { get; private set; }

    public void SetLoggedOut(bool loggedOut)
    {
        IsLoggedOut = loggedOut;
        if (loggedOut)
        {
            Disconnect(true);
        }
    }

    public void dld(bool loggedOut) => SetLoggedOut(loggedOut);

    /// <summary>Logs off on shutdown: the connection closes without telling the hub, which is going away too.</summary>
    public void LogOff()
    {
        IsLoggedOut = true;
        IsLastDisconnectionInteractive = true;
        Close();
    }

    public void dlm() => LogOff();

    /// <summary>Ends every device session (its window closes) and forgets it.</summary>
    public void gua()
    {
        List<ChatDevice> ended;
        lock (devices)
        {
            ended = new List<ChatDevice>(devices);
            devices.Clear();
        }
        foreach (ChatDevice device in ended)
        {
            device.EndSession();
        }
    }

    /// <summary>
    /// Sends a record: header, when given, goes in front of the serialized record. Returns the number of
    /// bytes written, or -1 when there is no connection or the write failed (the connection is then
    /// dropped).
    /// </summary>
    public int Send(byte[] header, MessageType kind, object payload, RequestFlags options)
    {
        return SendFrame(Frame(kind, Concat(header, payload == null ? null : Serializer.Serialize(payload, false))));
    }

    private int SendFrame(byte[] frame)
    {
        Socket current = socket;
        if (current == null)
        {
            return -1;
        }
        try
        {
            lock (sendLock)
            {
                return current.Send(frame);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex.Message);
            Lost(current);
            return -1;
        }
    }

    public int dne(byte[] header, MessageType kind, object payload, RequestFlags options) => Send(header, kind, payload, options);

    /// <summary>Sends again what the hub hands back (ServerManager.OnConnectionChanged).</summary>
    public void Resend(MessageType kind, object data)
    {
        Send(null, kind, data, RequestFlags.None);
    }

    /// <summary>
    /// Creates a domain: connects without signing in when no connection exists, then sends the domain,
    /// its administrator and the company details. The reply (MessageKind.CreateDomain) reaches the hub,
    /// which disconnects once the domain is made.
    /// </summary>
    public void CreateAccount(string domain, string adminUserName, string adminPassword, string adminEmail, string adminFirstName, string adminLastName, string adminPhone, DomainProperties properties)
    {
        DomainCreationRequest request = new DomainCreationRequest
        {
            Domain = domain,
            AdminUserName = adminUserName,
            AdminPassword = adminPassword,
            AdminEmail = adminEmail,
            AdminFirstName = adminFirstName,
            AdminLastName = adminLastName,
            AdminPhone = adminPhone,
            CompanyName = properties.CompanyName,
            Address = properties.Address,
            City = properties.City,
            State = properties.State,
            Zip = properties.Zip,
            Country = properties.Country
        };
        if (socket != null)
        {
            Send(null, MessageType.CreateDomain, request, RequestFlags.None);
            return;
        }
        Open(true, true, delegate { Send(null, MessageType.CreateDomain, request, RequestFlags.None); });
    }

    /// <summary>
    /// Asks the access server for the web API's address (MessageType.WebApiUrl, no record): over the
    /// connection when there is one, else, as CreateAccount does, on a connection made without signing in.
    /// Where the request cannot go out (a connection is still being made, none can be made, or the send
    /// fails), the web API client is answered with no address, so that it does not wait for one.
    /// </summary>
    public void RequestWebApiUrl()
    {
        if (socket != null)
        {
            SendWebApiUrlRequest();
            return;
        }
        if (!Open(false, true, SendWebApiUrlRequest, NoWebApiUrl))
        {
            NoWebApiUrl();
        }
    }

    private void SendWebApiUrlRequest()
    {
        if (Send(null, MessageType.WebApiUrl, null, RequestFlags.None) < 0)
        {
            NoWebApiUrl();
        }
    }

    /// <summary>The empty answer the web API client takes as "no address" (as the dispatcher hands it the address).</summary>
    private static void NoWebApiUrl()
    {
        UrlReceiver client = MainApplication.GetConfiguration();
        if (client != null)
        {
            client.OnUrlReceived(null);
        }
    }

    public void CreateOrModifyDomain(DomainContact contact)
    {
        Send(null, MessageType.UpdateDomain, contact, RequestFlags.None);
    }

    public void ModifyDomainPolicies(DomainOptions options)
    {
        Send(null, MessageType.DomainOptions, options, RequestFlags.None);
    }

    public void AddConnectionLogEntry(int connectionId, string comment, int result, string supervisorPublicIp, DateTime connectionTime, DateTime disconnectionTime)
    {
        ConnectionLogEntry entry = new ConnectionLogEntry
        {
            ConnectionId = connectionId,
            Comment = comment,
            Result = result,
            SupervisorPublicIp = supervisorPublicIp,
            ConnectionTime = connectionTime,
            DisconnectionTime = disconnectionTime
        };
        Send(null, MessageType.SaveComment, entry, RequestFlags.None);
    }

    public void LogoutDevice(int deviceId)
    {
        Send(null, MessageType.Logout, new DeviceRequest { DeviceId = deviceId }, RequestFlags.None);
    }

    /// <summary>
    /// Creates a firewall policy under the name the hub's prompt returned in the folder deviceId, as a pasted
    /// one is made (dmb); the reply (MessageKind.SaveRuleSet, RuleSetHandler) adds its node to the folder.
    /// </summary>
    public void AssignDeviceGroup(string value, int deviceId)
    {
        dmb(value, deviceId);
    }

    /// <summary>Sends the text the hub's device prompt returned for a device.</summary>
    public void SelectDevice(int deviceId, string value)
    {
        Send(null, MessageType.SelectDevice, new DeviceValueRequest { DeviceId = deviceId, Value = value }, RequestFlags.None);
    }

    public void SendSupervisorPassword(byte[] sessionId, int attemptId, string password)
    {
        Send(null, MessageType.DeviceCredentials, new SupervisorPassword { SessionId = sessionId, AttemptId = attemptId, Password = password }, RequestFlags.None);
    }

    /// <summary>
    /// Creates a rule set under the name and kind of the one copied (ClipboardItemViewModel); the reply
    /// (MessageKind.SaveRuleSet, RuleSetResponse) names the new set.
    /// </summary>
    public void dmb(string name, int itemType)
    {
        Send(null, MessageType.SaveRuleSet, new RuleSetRequest { Name = name, ItemType = itemType }, RequestFlags.None);
    }

    /// <summary>
    /// Adds one packet-filter rule, every part of it set, to a rule set (a firewall policy's add-rule
    /// dialog; ClipboardItemViewModel pastes the copied rules so, as dmc).
    /// </summary>
    public void AddFirewallRule(int ruleSetId, byte[] macAddress, EthernetProtocol etherType, uint address1, uint address2, IpAddressKind addressKind, ProtocolKind protocol, ushort port1, ushort port2)
    {
        EthernetFramePayload rule = new EthernetFramePayload
        {
            ila = ruleSetId,
            ilb = true,
            ilc = macAddress,
            ild = true,
            ile = etherType,
            ilf = true,
            ilg = address1,
            ilh = true,
            ili = address2,
            ilj = true,
            ilk = addressKind,
            ill = true,
            ilm = protocol,
            iln = true,
            ilo = port1,
            ilp = true,
            ilq = port2
        };
        Send(null, MessageType.AddFirewallRule, rule, RequestFlags.None);
    }

    public void dmc(int ruleSetId, byte[] macAddress, EthernetProtocol etherType, uint address1, uint address2, IpAddressKind addressKind, ProtocolKind protocol, ushort port1, ushort port2) => AddFirewallRule(ruleSetId, macAddress, etherType, address1, address2, addressKind, protocol, port1, port2);

    /// <summary>
    /// Renames a device (a blank name keeps it) and changes its firewall inheritance and default action
    /// where their flags say so. The reply (MessageKind.RenameDevice) updates the tree's device.
    /// </summary>
    public void Device_Rename(byte[] deviceGuid, string name, bool inheritanceChanged, bool dontInherit, bool defaultActionChanged, PolicyAction defaultAction)
    {
        DeviceSettingsRequest request = new DeviceSettingsRequest
        {
            DeviceGuid = deviceGuid,
            DeviceName = name,
            InheritanceChanged = inheritanceChanged,
            DontInherit = dontInherit,
            DefaultActionChanged = defaultActionChanged,
            DefaultAction = defaultAction
        };
        Send(null, MessageType.RenameDevice, request, RequestFlags.None);
    }

    /// <summary>Sets whether a remote session with the device needs its user's consent.</summary>
    public void Device_RuntimeRequireUserAuthorization_Edit(byte[] deviceGuid, bool requireUserAuthorization)
    {
        DeviceSettingsRequest request = new DeviceSettingsRequest
        {
            DeviceGuid = deviceGuid,
            UserAuthorizationChanged = true,
            RequireUserAuthorization = requireUserAuthorization
        };
        Send(null, MessageType.RenameDevice, request, RequestFlags.None);
    }

    /// <summary>
    /// Sets whether the device may ask for assistance and until when; no date goes as the empty date,
    /// which the reply's reader turns back into none.
    /// </summary>
    public void Device_CanRequestAssistance_Edit(byte[] deviceGuid, bool canRequestAssistance, DateTime? expiration)
    {
        DeviceSettingsRequest request = new DeviceSettingsRequest
        {
            DeviceGuid = deviceGuid,
            AssistanceChanged = true,
            CanRequestAssistance = canRequestAssistance,
            AssistanceExpiration = expiration ?? MessageParser.EmptyTime
        };
        Send(null, MessageType.RenameDevice, request, RequestFlags.None);
    }

    /// <summary>Asks for a device's details again; the reply (MessageKind.LoadComputerDetails) updates the device.</summary>
    public void Device_Sync(int deviceId)
    {
        Send(null, MessageType.LoadComputerDetails, new ObjectRequest { Id = deviceId }, RequestFlags.None);
    }

    /// <summary>
    /// Asks for the permissions of a folder or a device (the other id is 0); the reply
    /// (MessageKind.SetComputerPolicy) names the folder or device the same way.
    /// </summary>
    public void SharedResources_DevicePermissions_Group(int folderId, int deviceId)
    {
        Send(null, MessageType.SetComputerPolicy, new FolderDeviceRequest { FolderId = folderId, DeviceId = deviceId }, RequestFlags.None);
    }

    /// <summary>
    /// Asks for the tree a user's account reaches; the user node's picker waits for it.
    /// </summary>
    public void ResetClientDeviceId(int userId)
    {
        Send(null, MessageType.ResetClientDeviceId, new ObjectRequest { Id = userId }, RequestFlags.None);
    }

    /// <summary>Asks the server for a remote-desktop session with a device, in the encoding set last.</summary>
    public void RequestRemoteDesktop(byte[] sessionId, string machineName, string userName, bool isInteractive)
    {
        RemoteDesktopRequest request = new RemoteDesktopRequest
        {
            SessionId = sessionId,
            MachineName = machineName,
            UserName = userName,
            Interactive = isInteractive,
            Encoding = RemoteDesktopEncoding
        };
        Send(null, MessageType.Connect, request, RequestFlags.None);
    }

    /// <summary>
    /// Sends a device session's package: each control message it has queued goes out under its kind,
    /// behind the device's GUID. The session is held from its Connect reply (OpenSession) until its window
    /// closes; what a closed session still sends (its tools closing) does not hold it again.
    /// </summary>
    public void SendDevicePackage(ChatDevice device)
    {
        ControlMessage message;
        while (device.TryTakeControlMessage(out message))
        {
            SendFrame(Frame(message.MessageHeader.MessageType, Concat(device.DeviceInfo.GUID, message.Body)));
        }
    }

    /// <summary>Forgets a device session whose window closed.</summary>
    public void RemoveDevice(ChatDevice device)
    {
        lock (devices)
        {
            devices.Remove(device);
        }
    }

    public ChatDevice GetDevice(int deviceId)
    {
        return Find(device => device.DeviceInfo.ID == deviceId);
    }

    public ChatDevice FindDevice(byte[] guid)
    {
        ByteArrayComparer comparer = new ByteArrayComparer();
        return Find(device => comparer.Equals(device.DeviceInfo.GUID, guid));
    }

    /// <summary>The device session whose window a session id names (the device's GUID).</summary>
    public ChatDevice GetDeviceWindow(byte[] sessionId)
    {
        return FindDevice(sessionId);
    }

    public ChatDevice GetDeviceWindow(string machineName, string userName)
    {
        return Find(device => device.DeviceName == machineName && device.UserName == userName);
    }

    private ChatDevice Find(Predicate<ChatDevice> match)
    {
        lock (devices)
        {
            return devices.Find(match);
        }
    }

    /// <summary>
    /// Starts a connection on a background thread: connect, then run the first send, then read until
    /// the connection ends. beforeLogin marks a connection that sends without signing in. False when a
    /// connection exists or is being made; failed runs when the connection cannot be made.
    /// </summary>
    private bool Open(bool interactive, bool beforeLogin, Action first, Action failed = null)
    {
        lock (sync)
        {
            if (connectionStatus != ConnectionStatus.Disconnected)
            {
                return false;
            }
            IsLoggedOut = false;
            IsLastConnectionInteractive = interactive;
            IsCreatingDomain = beforeLogin;
            IsSendingMessagesBeforeLogin = beforeLogin;
            ConnectionStatus = ConnectionStatus.Connecting;
        }
        Thread thread = new Thread(() => Run(first, failed));
        thread.IsBackground = true;
        thread.Start();
        return true;
    }

    private void Run(Action first, Action failed)
    {
        Socket current;
        try
        {
            current = OpenSocket();
        }
        catch (Exception ex)
        {
            lock (sync)
            {
                ConnectionStatus = ConnectionStatus.Disconnected;
                IsCreatingDomain = false;
                IsSendingMessagesBeforeLogin = false;
            }
            session.SetLastServerError(ex.Message);
            failed?.Invoke();
            return;
        }
        lock (sync)
        {
            // A Disconnect while connecting wins: the new socket is dropped.
            if (connectionStatus != ConnectionStatus.Connecting)
            {
                current.Close();
                failed?.Invoke();
                return;
            }
            socket = current;
            ConnectionStatus = isSendingMessagesBeforeLogin ? ConnectionStatus.Connected : ConnectionStatus.SigningIn;
        }
        first();
        Read(current);
    }

    /// <summary>
    /// Tries the first server address, then the second, at the port chosen in the proxy settings
    /// ("CloudConnectionPorts", the port itself, or 0 for Auto, which is the "server_port" setting).
    /// </summary>
    private Socket OpenSocket()
    {
        int port = AppConfig.GetInstance().GetInt("CloudConnectionPorts", 0);
        if (port == 0)
        {
            port = AppConfig.GetInstance().GetInt("server_port", 443);
        }
        try
        {
            return OpenSocket(ServerAddress, port);
        }
        catch (Exception) when (!string.IsNullOrEmpty(ServerAddress2) && ServerAddress2 != ServerAddress)
        {
            return OpenSocket(ServerAddress2, port);
        }
    }

    private Socket OpenSocket(string address, int port)
    {
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            // The SDK's SOCKS5 client offers no authentication, so a proxy user and password are not sent.
            if (ProxySettings.Type == ProxyKind.SOCKS5 && !string.IsNullOrEmpty(ProxySettings.Address))
            {
                return Socks5Client.ConnectThroughSocks5(socket, ProxySettings.Address, ProxySettings.Port, address, port);
            }
            bool http = ProxySettings.Type == ProxyKind.HTTP && !string.IsNullOrEmpty(ProxySettings.Address);
            IPEndPoint endPoint = http ? new IPEndPoint(Resolve(ProxySettings.Address), ProxySettings.Port) : new IPEndPoint(Resolve(address), port);
            new SocketConnector(socket, endPoint, ConnectTimeout).Connect();
            if (!socket.Connected)
            {
                throw new SocketException((int)SocketError.TimedOut);
            }
            if (http)
            {
                ConnectThroughHttpProxy(socket, address, port);
            }
            return socket;
        }
        catch
        {
            socket.Close();
            throw;
        }
    }

    /// <summary>
    /// Asks the HTTP proxy the socket is connected to for a tunnel to the server (CONNECT), with basic
    /// credentials when a user is set. The answer's head is read byte by byte, so nothing the server sends
    /// through the tunnel is taken; any status but 2xx refuses the connection.
    /// </summary>
    private void ConnectThroughHttpProxy(Socket socket, string address, int port)
    {
        string target = address + ":" + port;
        string request = "CONNECT " + target + " HTTP/1.1\r\nHost: " + target + "\r\n";
        if (!string.IsNullOrEmpty(ProxySettings.UserName))
        {
            request += "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ProxySettings.UserName + ":" + ProxySettings.Password)) + "\r\n";
        }
        socket.Send(Encoding.ASCII.GetBytes(request + "\r\n"));
        StringBuilder answer = new StringBuilder();
        byte[] one = new byte[1];
        while (!answer.ToString().EndsWith("\r\n\r\n") && socket.Receive(one) == 1)
        {
            answer.Append((char)one[0]);
        }
        string[] status = answer.ToString().Split(' ');
        if (status.Length < 2 || !status[1].StartsWith("2"))
        {
            throw new ProxyException("The proxy server refused the connection: " + answer.ToString().Split('\r')[0]);
        }
    }

    private static IPAddress Resolve(string address)
    {
        IPAddress ip;
        if (IPAddress.TryParse(address, out ip))
        {
            return ip;
        }
        foreach (IPAddress candidate in DnsHelper.ResolveHost(address).AddressList)
        {
            if (candidate.AddressFamily == AddressFamily.InterNetwork)
            {
                return candidate;
            }
        }
        throw new SocketException((int)SocketError.HostNotFound);
    }

    /// <summary>Reads messages until the connection ends, and hands each to the hub.</summary>
    private void Read(Socket current)
    {
        try
        {
            MessageEnvelope envelope;
            while ((envelope = ReadEnvelope(current)) != null)
            {
                if (envelope.Header.Kind == MessageType.SignIn && connectionStatus == ConnectionStatus.SigningIn)
                {
                    SignInResponse response = Serializer.Deserialize<SignInResponse>(envelope.Body);
                    if (response.Result == ResultCode.SignedIn)
                    {
                        PublicIP = response.PublicIP;
                        PeerToPeerKeepAliveTime = response.PeerToPeerKeepAliveTime;
                        PeerResponseTimeout = response.PeerResponseTimeout;
                        ConnectionStatus = ConnectionStatus.Connected;
                    }
                }
                ReceiveForSessions(envelope);
                session.HandleMessage(this, new MessageReceivedArgs { Envelope = envelope });
            }
        }
        catch (Exception ex)
        {
            // A socket closed by Disconnect ends the read too; only a failure of a live connection is logged.
            if (socket == current)
            {
                Logger.LogError(ex.Message);
            }
        }
        Lost(current);
    }

    /// <summary>
    /// What a message read means for the device sessions, before the hub gets it: a Connect reply that set a
    /// session up opens it, and a device's message goes to its session. The device's messages carry its GUID
    /// before the body, as SendDevicePackage sends them; the header then names the device, so the hub's
    /// dispatcher does not pass them on as its own.
    /// </summary>
    internal void ReceiveForSessions(MessageEnvelope envelope)
    {
        switch (envelope.Header.Kind)
        {
            case MessageType.Connect:
                ConnectResponse reply = Serializer.Deserialize<ConnectResponse>(envelope.Body);
                if (reply.SessionId > 0)
                {
                    OpenSession(reply);
                }
                break;
            case RequestKind.ChatMessage:
            case RequestKind.SerialPortConfig:
            case RequestKind.USBPortListReply:
            case RequestKind.USBShareReply:
            case RequestKind.USBUnshareReply:
            case RequestKind.GetPHMIWebPagesListRequest:
            case RequestKind.GetPHMILogListRequest:
            case RequestKind.ExportPHMILogsRequest:
            case RequestKind.ProcessListReply:
            case RequestKind.FolderListReply:
            case RequestKind.FileDownloadReply:
            case RequestKind.MemoryInfoReply:
            case RequestKind.VpnTapAddress:
                ChatDevice device = Find(held => StartsWith(envelope.Body, held.DeviceID));
                if (device != null)
                {
                    envelope.Header.DeviceId = device.DeviceInfo.ID;
                    byte[] body = new byte[envelope.Body.Length - device.DeviceID.Length];
                    Buffer.BlockCopy(envelope.Body, device.DeviceID.Length, body, 0, body.Length);
                    device.ReceiveControlMessage(new ControlMessage
                    {
                        MessageHeader = new ControlMessageHeader { AgentID = device.DeviceID, MessageType = envelope.Header.Kind },
                        Body = body
                    });
                }
                break;
        }
    }

    /// <summary>
    /// The hub makes the session of the device the reply names (its window too), which is kept (a device's
    /// session already held is taken again) and is connected under the reply's connection id.
    /// </summary>
    private void OpenSession(ConnectResponse reply)
    {
        ChatDevice device = GetDevice(reply.DeviceId) ?? host.GetDirectoryItem(new DeviceInfo { DeviceId = reply.DeviceId });
        if (device == null)
        {
            return;
        }
        lock (devices)
        {
            if (!devices.Contains(device))
            {
                devices.Add(device);
            }
        }
        device.ConnectionID = reply.SessionId;
        device.Status = App.ConnectionState.Connected;
        device.ConnectionState = App.ConnectionState.Connected;
    }

    private static bool StartsWith(byte[] data, byte[] prefix)
    {
        if (prefix == null || data.Length < prefix.Length)
        {
            return false;
        }
        for (int i = 0; i < prefix.Length; i++)
        {
            if (data[i] != prefix[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Reads one framed envelope; null when the server closed the connection.</summary>
    internal static MessageEnvelope ReadEnvelope(Socket current)
    {
        byte[] prefix = ReadExactly(current, SerializationHelper.PrefixLength);
        if (prefix == null)
        {
            return null;
        }
        MessageHeader frame = Serializer.Deserialize<MessageHeader>(prefix);
        byte[] payload = ReadExactly(current, frame.PayloadLength);
        if (payload == null)
        {
            return null;
        }
        PayloadHeader header = Serializer.Deserialize<PayloadHeader>(payload);
        if (header.magicNumber != EnvelopeMagic || header.nextPktLen < 0 || header.nextPktLen > payload.Length)
        {
            throw new InvalidOperationException("Not a message envelope: " + frame.MessageId);
        }
        byte[] body = new byte[header.nextPktLen];
        Buffer.BlockCopy(payload, payload.Length - body.Length, body, 0, body.Length);
        return new MessageEnvelope(header.aesKeyID, 0, body);
    }

    /// <summary>Frames a message: the envelope's serialized header and body, behind the packet header.</summary>
    internal static byte[] Frame(MessageType kind, byte[] body)
    {
        CipherEnvelope envelope = new CipherEnvelope(kind, body);
        byte[] payload = Concat(Serializer.Serialize(envelope.Header, false), envelope.Body);
        MessagePacket packet = new MessagePacket();
        packet.Header.MessageId = (int)kind;
        packet.Header.PayloadLength = payload.Length;
        packet.Payload = payload;
        return SerializationHelper.SerializeWithPayload(packet);
    }

    private static byte[] ReadExactly(Socket current, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int received = current.Receive(buffer, read, count - read, SocketFlags.None);
            if (received == 0)
            {
                return null;
            }
            read += received;
        }
        return buffer;
    }

    private static byte[] Concat(byte[] first, byte[] second)
    {
        if (first == null)
        {
            return second;
        }
        if (second == null)
        {
            return first;
        }
        byte[] result = new byte[first.Length + second.Length];
        Buffer.BlockCopy(first, 0, result, 0, first.Length);
        Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
        return result;
    }

    /// <summary>Closes the connection; true when there was one to close (or one being made).</summary>
    private bool Close()
    {
        Socket current;
        lock (sync)
        {
            if (connectionStatus == ConnectionStatus.Disconnected)
            {
                return false;
            }
            current = socket;
            socket = null;
            ConnectionStatus = ConnectionStatus.Disconnected;
            IsCreatingDomain = false;
            IsSendingMessagesBeforeLogin = false;
        }
        if (current != null)
        {
            current.Close();
        }
        // The device sessions ran through this connection: their windows show them ended.
        lock (devices)
        {
            devices.ForEach(device => device.SetDisconnected());
        }
        return true;
    }

    /// <summary>The connection ended without a Disconnect: the hub hears of it as a non-interactive disconnect.</summary>
    private void Lost(Socket current)
    {
        lock (sync)
        {
            if (socket != current)
            {
                return;
            }
        }
        Disconnect(false);
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
