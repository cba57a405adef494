/*
 * Models a virtual serial port linked to a physical port through the session, with the line
 * settings held as properties that raise change notifications. If a setting changes while
 * SerialStatus is not Disconnected, HasConfigProblem is set, and it stays set until CurrentState
 * moves to a state that maps to Disconnected. Connect, Disconnect and the setup result are all
 * passed to the current state object under stateLock, and each state change recomputes
 * SerialStatus in UpdateSerialStatus. SetupVirtualPort runs on a thread-pool thread: it checks the
 * port name, creates the port through the connector with the bridge address, waits for Windows to
 * list it, records it in a persisted port list, and then reports success or failure to the state.
 * CleanupRegisteredPorts removes every port still in that list.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

using _ = StringDecoder;
#pragma warning disable CS0109
#pragma warning disable CS8175
#pragma warning disable CS8625

internal sealed class VirtualSerialPort : SerialConnectionBase
{
    /// <summary>
    /// Filled on the first read only, so the cached list does not follow later changes to
    /// Session.gbq.
    /// </summary>
    public new IList<LabeledValue> EncapsulationTypes
    {
        get
        {
            bool flag = encapsulationTypes == null;
            if (flag)
            {
                encapsulationTypes = EncapsulationModes.GetModeOptions(Session.gbq);
            }
            return encapsulationTypes;
        }
    }

    /// <summary>
    /// Has no backing field; reads and writes go through EncapsulationModes with Session.gbq, so
    /// the value depends on that session setting as well as on this port.
    /// </summary>
    public new DataFlowMode EncapsulationResult
    {
        get
        {
            return EncapsulationModes.GetEncapsulation(Session.gbq, this);
        }
        set
        {
            EncapsulationModes.SetEncapsulation(Session.gbq, this, value);
            OnPropertyChanged(_.DecodeString(1400925220));
            OnPropertyChanged(_.DecodeString(1400925215));
        }
    }

    /// <summary>
    /// Notifies only when the value actually changes, so assigning the same mode flags no
    /// configuration problem.
    /// </summary>
    public new DataFlowMode Encapsulation
    {
        get
        {
            return encapsulation;
        }
        set
        {
            bool flag = encapsulation != value;
            if (flag)
            {
                encapsulation = value;
                NotifyEncapsulationChanged();
            }
        }
    }

    public new bool Telnet
    {
        get
        {
            return telnet;
        }
        set
        {
            bool flag = telnet != value;
            if (flag)
            {
                telnet = value;
                NotifyEncapsulationChanged();
            }
        }
    }

    /// <summary>
    /// Shared by Encapsulation and Telnet. The HasConfigProblem setter already raises the same two
    /// notifications, so on a live connection they are raised twice, which is harmless for
    /// listeners.
    /// </summary>
    private void NotifyEncapsulationChanged()
    {
        OnPropertyChanged(_.DecodeString(1400925306));
        OnPropertyChanged(_.DecodeString(1400925264));
        bool flag = SerialStatus != ConnectionStatus.Disconnected && !hasConfigProblem;
        if (flag)
        {
            HasConfigProblem = true;
            OnPropertyChanged(_.DecodeString(1400925220));
            OnPropertyChanged(_.DecodeString(1400925215));
        }
    }

    /// <summary>
    /// Same pattern as the other line settings: a real change notifies, and on a Connecting,
    /// Monitoring or Connected port it sets HasConfigProblem. The flag is set only once and stays
    /// set until CurrentState enters ClosedState.
    /// </summary>
    public new bool NagleAlgorithm
    {
        get
        {
            return nagleAlgorithm;
        }
        set
        {
            bool flag = nagleAlgorithm != value;
            if (flag)
            {
                nagleAlgorithm = value;
                OnPropertyChanged(_.DecodeString(1400925262));
                bool flag2 = SerialStatus != ConnectionStatus.Disconnected;
                if (flag2)
                {
                    // Checking the field rather than the property avoids raising the problem
                    // notifications again when the flag is already set.
                    bool flag3 = !hasConfigProblem;
                    if (flag3)
                    {
                        HasConfigProblem = true;
                        OnPropertyChanged(_.DecodeString(1400925220));
                        OnPropertyChanged(_.DecodeString(1400925215));
                    }
                }
            }
        }
    }

    public new bool StrictedBaudRate
    {
        get
        {
            return strictedBaudRate;
        }
        set
        {
            bool flag = strictedBaudRate != value;
            if (flag)
            {
                strictedBaudRate = value;
                OnPropertyChanged(_.DecodeString(1400926115));
                bool flag2 = SerialStatus != ConnectionStatus.Disconnected;
                if (flag2)
                {
                    bool flag3 = !hasConfigProblem;
                    if (flag3)
                    {
                        HasConfigProblem = true;
                        OnPropertyChanged(_.DecodeString(1400925220));
                        OnPropertyChanged(_.DecodeString(1400925215));
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only when the encapsulation resolves to DataOnly; any other mode gives false.
    /// </summary>
    public bool IsPortConfigEnabled
    {
        get
        {
            return EncapsulationResult == DataFlowMode.DataOnly;
        }
    }

    public int BaudRate
    {
        get
        {
            return baudRate;
        }
        set
        {
            bool flag = baudRate != value;
            if (flag)
            {
                baudRate = value;
                OnPropertyChanged(_.DecodeString(1400925432));
                bool flag2 = SerialStatus != ConnectionStatus.Disconnected;
                if (flag2)
                {
                    bool flag3 = !hasConfigProblem;
                    if (flag3)
                    {
                        HasConfigProblem = true;
                        OnPropertyChanged(_.DecodeString(1400925220));
                        OnPropertyChanged(_.DecodeString(1400925215));
                    }
                }
            }
        }
    }

    public int DataBits
    {
        get
        {
            return dataBits;
        }
        set
        {
            bool flag = dataBits != value;
            if (flag)
            {
                dataBits = value;
                OnPropertyChanged(_.DecodeString(1400925419));
                bool flag2 = SerialStatus != ConnectionStatus.Disconnected;
                if (flag2)
                {
                    bool flag3 = !hasConfigProblem;
                    if (flag3)
                    {
                        HasConfigProblem = true;
                        OnPropertyChanged(_.DecodeString(1400925220));
                        OnPropertyChanged(_.DecodeString(1400925215));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike BaudRate and DataBits there is no equality check here. Every assignment notifies, and
    /// on a live connection it flags a configuration problem even when the value is the same.
    /// </summary>
    public Parity Parity
    {
        get
        {
            return parity;
        }
        set
        {
            parity = value;
            OnPropertyChanged(_.DecodeString(1400925402));
            bool flag = SerialStatus != ConnectionStatus.Disconnected;
            if (flag)
            {
                bool flag2 = !hasConfigProblem;
                if (flag2)
                {
                    HasConfigProblem = true;
                    OnPropertyChanged(_.DecodeString(1400925220));
                    OnPropertyChanged(_.DecodeString(1400925215));
                }
            }
        }
    }

    /// <summary>
    /// No equality check, as with Parity.
    /// </summary>
    public StopBits StopBits
    {
        get
        {
            return stopBits;
        }
        set
        {
            stopBits = value;
            OnPropertyChanged(_.DecodeString(1400925383));
            bool flag = SerialStatus != ConnectionStatus.Disconnected;
            if (flag)
            {
                bool flag2 = !hasConfigProblem;
                if (flag2)
                {
                    HasConfigProblem = true;
                    OnPropertyChanged(_.DecodeString(1400925220));
                    OnPropertyChanged(_.DecodeString(1400925215));
                }
            }
        }
    }

    /// <summary>
    /// No equality check, as with Parity.
    /// </summary>
    public FlowControlMode FlowControl
    {
        get
        {
            return flowControl;
        }
        set
        {
            flowControl = value;
            OnPropertyChanged(_.DecodeString(1400925238));
            bool flag = SerialStatus != ConnectionStatus.Disconnected;
            if (flag)
            {
                bool flag2 = !hasConfigProblem;
                if (flag2)
                {
                    HasConfigProblem = true;
                    OnPropertyChanged(_.DecodeString(1400925220));
                    OnPropertyChanged(_.DecodeString(1400925215));
                }
            }
        }
    }

    public bool HasConfigProblem
    {
        get
        {
            return hasConfigProblem;
        }
        set
        {
            // The change check stops repeated notifications when the flag is set again to the same
            // value.
            bool flag = hasConfigProblem != value;
            if (flag)
            {
                hasConfigProblem = value;
                OnPropertyChanged(_.DecodeString(1400925220));
                OnPropertyChanged(_.DecodeString(1400925215));
            }
        }
    }

    public override string ConfigProblemDisplay
    {
        get
        {
            // Gives empty text when no problem is flagged, so a bound display shows nothing.
            bool hasConfigProblem = HasConfigProblem;
            return hasConfigProblem ? _.DecodeString(1400926106) : string.Empty;
        }
    }

    public StateBase CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            // This compares references, so assigning the same state instance has no effect.
            bool flag = currentState == value;
            if (!flag)
            {
                currentState = value;
                OnPropertyChanged(_.DecodeString(1400926146));
                // SerialStatus must be recomputed before the check below, so that entering
                // ClosedState clears the configuration problem at once.
                UpdateSerialStatus();
                bool flag2 = SerialStatus == ConnectionStatus.Disconnected;
                if (flag2)
                {
                    HasConfigProblem = false;
                    OnPropertyChanged(_.DecodeString(1400925220));
                    OnPropertyChanged(_.DecodeString(1400925215));
                }
            }
        }
    }

    /// <summary>
    /// Every call into the state object takes stateLock, so the user thread and the setup worker
    /// cannot drive state changes at the same time.
    /// </summary>
    public override void Connect()
    {
        lock (stateLock)
        {
            CurrentState.aof();
        }
    }

    public override void Disconnect(bool bStart)
    {
        // bStart true calls aoi on the state and false calls aog; ReleaseResources also uses aoi.
        if (bStart)
        {
            lock (stateLock)
            {
                CurrentState.aoi();
            }
        }
        else
        {
            lock (stateLock)
                CurrentState.aog();
        }
    }

    /// <summary>
    /// Removes every port in the persisted list through a fresh connector. If the loop fails
    /// partway, the finally block writes back only the ports not yet removed, so they are tried
    /// again next time. If it fails before other is built, JoinPorts(null) writes an empty string.
    /// </summary>
    public static void CleanupRegisteredPorts()
    {
        List<string> other = null;
        try
        {
            SerialDeviceConnector connector = new SerialDeviceConnector();
            List<string> list = SettingsStore.GetInstance().GetText(_.DecodeString(1400925778), string.Empty).Split(';').ToList<string>();
            // Splitting an empty setting gives one empty entry, so "" becomes an empty list.
            // Remove drops only the first empty entry.
            list.Remove(string.Empty);
            // A separate copy is changed while list is being enumerated, which avoids an
            // enumeration exception.
            other = new List<string>(list);
            foreach (string text in list)
            {
                Logger.cez(_.DecodeString(1400925766) + text);
                connector.RemoveConnection(text);
                // Each port is dropped from the copy only after RemoveConnection succeeds, so a
                // port whose removal throws stays in the saved list.
                other.Remove(text);
            }
        }
        catch
        {
            Logger.cfb(_.DecodeString(1400924585));
        }
        finally
        {
            SettingsStore.GetInstance().SetValue(_.DecodeString(1400925778), JoinPorts(other));
            SettingsStore.GetInstance().SaveSettings();
        }
    }

    public void SendPhysicalPortSettings()
    {
        Logger.cez(_.DecodeString(1400924641) + PhysicalPort + _.DecodeString(1400924620));
        // Boolean settings are sent as 1 or 0 and enums as their integer values; the record
        // differs from SendPhysicalPortStatus only in the SettingsField value.
        this.Session.ghn(MessageType.PortSettings, new PortSettingsRecord
        {
            gqk = SettingsField.PortSettings,
            gqm = (int)EncapsulationResult,
            gqn = NagleAlgorithm ? 1 : 0,
            gqo = StrictedBaudRate ? 1 : 0,
            gqp = BaudRate,
            gqq = DataBits,
            gqr = (int)Parity,
            gqs = (int)StopBits,
            gqt = (int)FlowControl,
            gql = PhysicalPort
        }, RequestFlags.None);
    }

    public void SendPhysicalPortStatus()
    {
        Logger.cez(_.DecodeString(1400924474) + PhysicalPort);
        this.Session.ghn(MessageType.PortSettings, new PortSettingsRecord
        {
            gqk = SettingsField.PortStatus,
            gqm = (int)EncapsulationResult,
            gqn = NagleAlgorithm ? 1 : 0,
            gqo = StrictedBaudRate ? 1 : 0,
            gqp = BaudRate,
            gqq = DataBits,
            gqr = (int)Parity,
            gqs = (int)StopBits,
            gqt = (int)FlowControl,
            gql = PhysicalPort
        }, RequestFlags.None);
    }

    public void StartVirtualPortSetup()
    {
        // Setup runs on a thread-pool thread because it can block: it may probe the port, create
        // it, and poll for up to about 500 ms.
        ThreadPool.QueueUserWorkItem(new WaitCallback(SetupVirtualPort));
    }

    public void TryRemoveVirtualPort()
    {
        try
        {
            // Only acts when Windows currently lists the port name; any exception is ignored.
            bool flag = SerialPort.GetPortNames().Contains(this.VirtualPort);
            if (flag)
            {
                Logger.cez(_.DecodeString(1400925766) + this.VirtualPort);
                // The port is dropped from the persisted list before RemoveConnection, so the list
                // no longer names it even if removal throws.
                this.RemoveRegisteredPort(this.VirtualPort);
                this.connector.RemoveConnection(this.VirtualPort);
            }
        }
        catch
        {
        }
    }

    private void UpdateSerialStatus()
    {
        // StateHandler, ActiveState2 and ActiveState map to Connected, ClosedState to Disconnected
        // and MonitoringState to Monitoring; any other state counts as Connecting.
        bool flag = CurrentState is ClosedState;
        if (flag)
        {
            SerialStatus = ConnectionStatus.Disconnected;
        }
        else
        {
            bool flag2 = CurrentState is MonitoringState;
            if (flag2)
            {
                SerialStatus = ConnectionStatus.Monitoring;
            }
            else
            {
                bool flag3 = CurrentState is StateHandler || CurrentState is ActiveState2 || CurrentState is ActiveState;
                if (flag3)
                {
                    SerialStatus = ConnectionStatus.Connected;
                }
                else
                {
                    SerialStatus = ConnectionStatus.Connecting;
                }
            }
        }
    }

    /// <summary>
    /// Tries to open the port and counts any failure as in use, not only access errors. The finally
    /// block closes the port when it opened, so a free port is released before false is returned.
    /// </summary>
    private bool IsPortInUse(string portName)
    {
        SerialPort serialPort = new SerialPort();
        serialPort.PortName = portName;
        try
        {
            serialPort.Open();
        }
        catch (Exception ex)
        {
            string text = _.DecodeString(1400924419) + ex.Message;
            Logger.cfb(text);
            return true;
        }
        finally
        {
            bool isOpen = serialPort.IsOpen;
            if (isOpen)
            {
                serialPort.Close();
            }
        }
        return false;
    }

    /// <summary>
    /// Uses PrivateBridgeIP, or TAPIP when that is empty, and keeps only the text before the first
    /// ';' and then before the first '|'. For example, "a|b;c" becomes "a|b" and then "a". A null
    /// or empty value is returned unchanged.
    /// </summary>
    private string GetBridgeAddress()
    {
        string text = this.Session.PrivateBridgeIP;
        bool flag = string.IsNullOrEmpty(text);
        if (flag)
        {
            text = this.Session.TAPIP;
        }
        bool flag2 = !string.IsNullOrEmpty(text);
        if (flag2)
        {
            text = text.Split(';')[0];
            text = text.Split('|')[0];
        }
        return text;
    }

    /// <summary>
    /// Under portListLock the list is read again from settings on each call, so an add and a remove
    /// on different instances cannot overwrite each other. Nothing is saved when the port is
    /// already listed.
    /// </summary>
    private void AddRegisteredPort(string port)
    {
        List<string> list;
        lock (this.portListLock)
        {
            list = SettingsStore.GetInstance().GetText(_.DecodeString(1400925778), string.Empty).Split(';').ToList<string>();
            list.Remove(string.Empty);
            bool flag2 = !list.Contains(port);
            if (flag2)
            {
                list.Add(port);
                SettingsStore.GetInstance().SetValue(_.DecodeString(1400925778), JoinPorts(list));
                SettingsStore.GetInstance().SaveSettings();
            }
        }
    }

    /// <summary>
    /// Same read-modify-write under portListLock as AddRegisteredPort; settings are saved only when
    /// the port was actually listed.
    /// </summary>
    private void RemoveRegisteredPort(string port)
    {
        List<string> list;
        lock (this.portListLock)
        {
            list = SettingsStore.GetInstance().GetText(_.DecodeString(1400925778), string.Empty).Split(';').ToList<string>();
            list.Remove(string.Empty);
            bool flag2 = list.Contains(port);
            if (flag2)
            {
                list.Remove(port);
                SettingsStore.GetInstance().SetValue(_.DecodeString(1400925778), JoinPorts(list));
                SettingsStore.GetInstance().SaveSettings();
            }
        }
    }

    /// <summary>
    /// Null gives an empty string. The separator is added only once text is non-empty, so it goes
    /// between entries and not before the first one.
    /// </summary>
    private static string JoinPorts(List<string> ports)
    {
        bool flag = ports == null;
        string result;
        if (flag)
        {
            result = string.Empty;
        }
        else
        {
            string text = string.Empty;
            foreach (string arg in ports)
            {
                bool flag2 = text != string.Empty;
                if (flag2)
                {
                    text += _.DecodeString(1400898164);
                }
                text += arg;
            }
            result = text;
        }
        return result;
    }

    /// <summary>
    /// Asks the state to close and then polls up to 100 times every 50 ms (about 5 seconds) for
    /// ClosedState. It returns after that even if the state never closes.
    /// </summary>
    protected override void ReleaseResources()
    {
        lock (this.stateLock)
        {
            this.CurrentState.aoi();
        }
        for (int num = 100; num > 0; num--)
        {
            bool flag = this.CurrentState is ClosedState;
            if (flag)
            {
                break;
            }
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Resources are released only on the first call with disposing true; the base class is called
    /// every time.
    /// </summary>
    protected override void Dispose2(bool disposing)
    {
        bool flag = !this.disposed;
        if (flag)
        {
            bool flag2 = disposing;
            if (flag2)
            {
                this.ReleaseResources();
            }
        }
        this.disposed = true;
        base.Dispose2(disposing);
    }

    private void SetupVirtualPort(object state)
    {
        Logger.cez(_.DecodeString(1400924521) + this.VirtualPort + _.DecodeString(1400924620));
        // An existing port name counts as a failure only if it cannot be opened. A free port with
        // that name passes the check and is set up again through the connector.
        bool flag = SerialPort.GetPortNames().Contains(this.VirtualPort);
        if (flag)
        {
            bool flag2 = this.IsPortInUse(this.VirtualPort);
            if (flag2)
            {
                Logger.cfb(_.DecodeString(1400924343) + this.VirtualPort + _.DecodeString(1400924297));
                this.ErrorState = ErrorKind.VirtualPortExistError;
                lock (this.stateLock)
                {
                    this.CurrentState.avb();
                }
                return;
            }
        }
        string text = this.GetBridgeAddress();
        bool flag3 = string.IsNullOrEmpty(text);
        // Without a bridge address no port is created, and the state is told setup failed.
        if (flag3)
        {
            Logger.cfb(_.DecodeString(1400924390));
            this.ErrorState = ErrorKind.PortBridgeError;
            lock (this.stateLock)
            {
                this.CurrentState.avb();
            }
        }
        else
        {
            try
            {
                this.connector.Connect(new SerialConfig
                {
                    Driver = ClientRole.Client,
                    gpu = this.VirtualPort,
                    Comment = text,
                    Timeout = 7777,
                    Options = this.EncapsulationResult,
                    BaudRate = (this.NagleAlgorithm ? 1 : 0),
                    DataBits = (this.StrictedBaudRate ? 1 : 0),
                    ReadBufferSize = this.BaudRate,
                    WriteBufferSize = this.DataBits,
                    ParityMode = this.Parity,
                    StopBitsMode = this.StopBits,
                    Framing = this.FlowControl,
                    RetryCount = SettingsStore.GetInstance().GetInt(_.DecodeString(1400924205), 0),
                    DelayMs = 0
                });
            }
            catch (Exception ex)
            {
                Logger.cfb(_.DecodeString(1400924160) + ex.ToString());
                this.ErrorState = ErrorKind.PortBridgeError;
                lock (this.stateLock)
                {
                    this.CurrentState.avb();
                }
                return;
            }
            // Polls up to 10 times every 50 ms, since the new port name may not be listed at once
            // after Connect returns.
            for (int num = 10; num > 0; num--)
            {
                bool flag4 = SerialPort.GetPortNames().Contains(this.VirtualPort);
                if (flag4)
                {
                    break;
                }
                Thread.Sleep(50);
            }
            bool flag5 = !SerialPort.GetPortNames().Contains(this.VirtualPort);
            if (flag5)
            {
                // A port the connector created that never shows up in the list is removed again
                // before failure is reported.
                this.connector.RemoveConnection(this.VirtualPort);
                Logger.cfb(_.DecodeString(1400924343) + this.VirtualPort + _.DecodeString(1400924241));
                this.ErrorState = ErrorKind.PortBridgeError;
                lock (this.stateLock)
                {
                    this.CurrentState.avb();
                }
            }
            else
            {
                Logger.cez(_.DecodeString(1400924230) + this.VirtualPort + _.DecodeString(1400925095));
                // Recorded so that CleanupRegisteredPorts can remove it later if
                // TryRemoveVirtualPort never runs.
                this.AddRegisteredPort(this.VirtualPort);
                lock (this.stateLock)
                {
                    this.CurrentState.ava();
                }
            }
        }
    }

    /// <summary>
    /// Cache for EncapsulationTypes; once filled it is not refreshed.
    /// </summary>
    private IList<LabeledValue> encapsulationTypes;

    private bool telnet = false;

    private bool nagleAlgorithm;

    private bool strictedBaudRate;

    private int baudRate;

    private int dataBits;

    private Parity parity;

    private StopBits stopBits;

    private FlowControlMode flowControl;

    /// <summary>
    /// Backing field for HasConfigProblem. Setters read it directly so that an already flagged
    /// problem is not raised again.
    /// </summary>
    private bool hasConfigProblem;

    private SerialDeviceConnector connector;

    /// <summary>
    /// Serializes every call into CurrentState from user calls, the setup worker and
    /// ReleaseResources.
    /// </summary>
    private object stateLock;

    /// <summary>
    /// Guards the read, change and save cycle on the persisted port list in AddRegisteredPort and
    /// RemoveRegisteredPort.
    /// </summary>
    private object portListLock;

    private StateBase currentState;

    private bool disposed;

    private DataFlowMode encapsulation;
}
