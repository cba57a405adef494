using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using aa.Properies;
using Microsoft.Win32;

namespace App.Views
{
	internal sealed class SerialPortConfig : SerialPortBase
	{
		private IList<DataPortItem> encapsulationTypes;

		private bool nagleAlgorithm;

		private bool strictedBaudRate;

		private Parity parity;

		private FlowControlMode flowControl;

		private bool hasConfigProblem;

		private PortRegistry portRegistry;

		private object stateLock = new object();

		private object cleanListLock = new object();

		private StateBase currentState;

		private bool disposed = false;

		private EncapsulationMode encapsulation = EncapsulationMode.DataOnly;

		private bool telnet;

		private int baudRate = 57600;

		private int dataBits = 8;

		private StopBits stopBits = StopBits.One;

		/// <summary>
		/// The base takes the session's device, the driver's library is opened here (the members that add
		/// and remove the virtual port use it), and the machine starts in ConfirmState, the idle state that
		/// connects on Start, which must be made with the machine.
		/// </summary>
		public SerialPortConfig(DeviceModel device)
			: base(device)
		{
			portRegistry = new PortRegistry();
			currentState = new ConfirmState(this);
			device.ControlMessageReceived += OnControlMessageReceived;
		}

		/// <summary>
		/// The device's answer to the settings sent as a request (SendPhysicalConfig), a PortConfigAnswer
		/// under the request's kind, tagged as the request's answer (the device's report of its port, under
		/// the same kind, is not): accepted, the bridge goes on to make the virtual port (OnPause);
		/// refused, it falls back to idle (OnResume). Under stateLock, as every state change.
		/// </summary>
		private void OnControlMessageReceived(object sender, ControlMessageReceivedEventArgs e)
		{
			if (e.ControlMessage.MessageHeader.MessageType != RequestKind.SerialPortConfig)
			{
				return;
			}
			PortConfigAnswer answer = Serializer.Deserialize<PortConfigAnswer>(e.ControlMessage.Body);
			if (answer.Kind != AccountInfo.Request)
			{
				return;
			}
			lock (stateLock)
			{
				if (answer.Accepted)
				{
					CurrentState.OnPause();
				}
				else
				{
					CurrentState.OnResume();
				}
			}
		}

		public IList<DataPortItem> EncapsulationTypes
		{
			get
			{
				// Loaded lazily on first access and cached for the object's lifetime.
				if (encapsulationTypes == null)
				{
					encapsulationTypes = DataPortMapper.GetDataPorts(Device.cex);
				}
				return encapsulationTypes;
			}
		}

		public EncapsulationMode EncapsulationResult
		{
			get
			{
				return DataPortMapper.GetEncapsulation(Device.cex, this);
			}
			set
			{
				DataPortMapper.SetEncapsulation(Device.cex, this, value);
				OnPropertyChanged("EncapsulationResult");
				OnPropertyChanged("IsPortConfigEnabled");
			}
		}

		public EncapsulationMode Encapsulation
		{
			get
			{
				return encapsulation;
			}
			set
			{
				if (encapsulation != value)
				{
					encapsulation = value;
					NotifyClientConfigChanged();
				}
			}
		}

		public bool Telnet
		{
			get
			{
				return telnet;
			}
			set
			{
				if (telnet != value)
				{
					telnet = value;
					NotifyClientConfigChanged();
				}
			}
		}

		private void NotifyClientConfigChanged()
		{
			OnPropertyChanged("ClientConfigString");
			OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
			// Any client-side change made while not online marks the configuration as not yet
			// applied. The flag is cleared only when CurrentState moves into an online state.
			if (SerialStatus != SerialState.Online && !hasConfigProblem)
			{
				HasConfigProblem = true;
				OnPropertyChanged("HasConfigProblem");
				OnPropertyChanged("ConfigProblemDisplay");
			}
		}

		public bool NagleAlgorithm
		{
			get
			{
				return nagleAlgorithm;
			}
			set
			{
				if (nagleAlgorithm != value)
				{
					nagleAlgorithm = value;
					OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
					if (SerialStatus != SerialState.Online && !hasConfigProblem)
					{
						HasConfigProblem = true;
						OnPropertyChanged("HasConfigProblem");
						OnPropertyChanged("ConfigProblemDisplay");
					}
				}
			}
		}

		public bool StrictedBaudRate
		{
			get
			{
				return strictedBaudRate;
			}
			set
			{
				if (strictedBaudRate != value)
				{
					strictedBaudRate = value;
					OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
					if (SerialStatus != SerialState.Online && !hasConfigProblem)
					{
						HasConfigProblem = true;
						OnPropertyChanged("HasConfigProblem");
						OnPropertyChanged("ConfigProblemDisplay");
					}
				}
			}
		}

		/// <summary>
		/// Serial framing can only be edited when the device-side encapsulation is DataOnly.
		/// </summary>
		public bool IsPortConfigEnabled
		{
			get
			{
				if (EncapsulationResult == EncapsulationMode.DataOnly)
				{
					return true;
				}
				return false;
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
				if (baudRate != value)
				{
					baudRate = value;
					OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
					if (SerialStatus != SerialState.Online && !hasConfigProblem)
					{
						HasConfigProblem = true;
						OnPropertyChanged("HasConfigProblem");
						OnPropertyChanged("ConfigProblemDisplay");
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
				if (dataBits != value)
				{
					dataBits = value;
					OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
					if (SerialStatus != SerialState.Online && !hasConfigProblem)
					{
						HasConfigProblem = true;
						OnPropertyChanged("HasConfigProblem");
						OnPropertyChanged("ConfigProblemDisplay");
					}
				}
			}
		}

		/// <summary>
		/// Unlike the integer and bool setters, this setter has no equality check, so assigning the
		/// same value still raises notifications.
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
				OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
				if (SerialStatus != SerialState.Online && !hasConfigProblem)
				{
					HasConfigProblem = true;
					OnPropertyChanged("HasConfigProblem");
					OnPropertyChanged("ConfigProblemDisplay");
				}
			}
		}

		public StopBits StopBits
		{
			get
			{
				return stopBits;
			}
			set
			{
				stopBits = value;
				OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
				if (SerialStatus != SerialState.Online && !hasConfigProblem)
				{
					HasConfigProblem = true;
					OnPropertyChanged("HasConfigProblem");
					OnPropertyChanged("ConfigProblemDisplay");
				}
			}
		}

		public FlowControlMode FlowControl
		{
			get
			{
				return flowControl;
			}
			set
			{
				flowControl = value;
				OnPropertyChanged("Table_VirtualPortSerialConfig_Value");
				if (SerialStatus != SerialState.Online && !hasConfigProblem)
				{
					HasConfigProblem = true;
					OnPropertyChanged("HasConfigProblem");
					OnPropertyChanged("ConfigProblemDisplay");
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
				if (hasConfigProblem != value)
				{
					hasConfigProblem = value;
					OnPropertyChanged("HasConfigProblem");
					OnPropertyChanged("ConfigProblemDisplay");
				}
			}
		}

		public override string ConfigProblemDisplay
		{
			get
			{
				if (!HasConfigProblem)
				{
					return string.Empty;
				}
				return aa.Properies.Resources.ResourcePortAssignStatusServerRunning;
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
				if (currentState == value)
				{
					return;
				}
				currentState = value;
				OnPropertyChanged("CurrentState");
				UpdateSerialStatus();
				// Reaching ConfirmState, which maps to Online, means the current settings are in
				// effect, so any pending config problem is cleared.
				if (SerialStatus == SerialState.Online)
				{
					HasConfigProblem = false;
					OnPropertyChanged("HasConfigProblem");
					OnPropertyChanged("ConfigProblemDisplay");
				}
			}
		}

		public override void Start()
		{
			lock (stateLock)
			{
				CurrentState.Advance();
			}
		}

		/// <summary>
		/// When forced, the current state is re-entered. Otherwise it is exited. Both run under
		/// stateLock so they don't interleave with Start or SetupVirtualPort.
		/// </summary>
		public override void Refresh(bool forceHappen)
		{
			if (forceHappen)
			{
				lock (stateLock)
				{
					CurrentState.OnEnter();
					return;
				}
			}
			lock (stateLock)
			{
				CurrentState.OnExit();
			}
		}

		public static void ClearVirtualPorts()
		{
			PortRegistry registry = null;
			List<string> list = null;
			try
			{
				registry = new PortRegistry();
				// The setting holds port names joined by ';'. Splitting an empty setting yields
				// one empty entry, which is dropped before iterating.
				List<string> list2 = AppSettings.GetInstance().GetString("CleaningClientOccupiedPrivatePorts", string.Empty).Split(new char[1] { ';' }).ToList();
				list2.Remove(string.Empty);
				// The list is copied so that names removed successfully drop out while the loop
				// walks the original. After an exception, the finally block saves only the ports
				// not yet removed.
				list = new List<string>(list2);
				foreach (string item in list2)
				{
					Logger.Info("CleaningClientOccupiedPrivatePorts: Removing port: " + item);
					registry.RemovePort(item);
					list.Remove(item);
				}
			}
			catch
			{
				Logger.Error("Failed to clean up ports.");
			}
			finally
			{
				// Runs even on failure, so the saved list always reflects what is still left to
				// clean.
				AppSettings.GetInstance().SetString("CleaningClientOccupiedPrivatePorts", JoinCleanList(list));
				AppSettings.GetInstance().Save();
			}
		}

		/// <summary>
		/// Sends the settings tagged as a request. ReapplyPhysicalConfig sends the same fields
		/// tagged as an answer.
		/// </summary>
		public void SendPhysicalConfig()
		{
			Logger.Info("SerialRequestHandler: Receive My Port " + PhysicalPort + " Request.");
			Device.SendRequest(RequestKind.SerialPortConfig, new PortConfigRecord
			{
				Kind = AccountInfo.Request,
				PortName = PhysicalPort,
				Encapsulation = (int)EncapsulationResult,
				Nagle = (NagleAlgorithm ? 1 : 0),
				StrictBaudRate = (StrictedBaudRate ? 1 : 0),
				BaudRate = BaudRate,
				DataBits = DataBits,
				Parity = (int)Parity,
				StopBits = (int)StopBits,
				FlowControl = (int)FlowControl
			}, CommandOptions.None);
		}

		public void ReapplyPhysicalConfig()
		{
			Logger.Info("SerialRequestHandler: Receive My Port " + PhysicalPort);
			Device.SendRequest(RequestKind.SerialPortConfig, new PortConfigRecord
			{
				Kind = AccountInfo.Answer,
				PortName = PhysicalPort,
				Encapsulation = (int)EncapsulationResult,
				Nagle = (NagleAlgorithm ? 1 : 0),
				StrictBaudRate = (StrictedBaudRate ? 1 : 0),
				BaudRate = BaudRate,
				DataBits = DataBits,
				Parity = (int)Parity,
				StopBits = (int)StopBits,
				FlowControl = (int)FlowControl
			}, CommandOptions.None);
		}

		/// <summary>
		/// Setup blocks on polling and sleeps, so it runs on a pool thread rather than the caller's
		/// thread.
		/// </summary>
		public void QueueVirtualPortSetup()
		{
			ThreadPool.QueueUserWorkItem(SetupVirtualPort, null);
		}

		public void RemoveVirtualPort()
		{
			try
			{
				Logger.Info("CleanExternalOccupiedPort: " + VirtualPort);
				RemoveFromCleanList(VirtualPort);
				portRegistry.RemovePort(VirtualPort);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Maps each state type to a status. ConfirmState is Online, OpenState is Offline,
		/// transitional, retry and fault states are Partial, and anything else is Failed.
		/// </summary>
		private void UpdateSerialStatus()
		{
			if (CurrentState is ConfirmState)
			{
				SerialStatus = SerialState.Online;
			}
			else if (CurrentState is OpenState)
			{
				SerialStatus = SerialState.Offline;
			}
			else if (CurrentState is StateTransitionHandler || CurrentState is RetryState || CurrentState is FaultState)
			{
				SerialStatus = SerialState.Partial;
			}
			else
			{
				SerialStatus = SerialState.Failed;
			}
		}

		/// <summary>
		/// The port is judged busy when Open throws for any reason, not only when another owner
		/// holds it.
		/// </summary>
		private bool IsPortInUse(string prefix)
		{
			SerialPort serialPort = new SerialPort();
			serialPort.PortName = prefix;
			bool result = false;
			try
			{
				serialPort.Open();
			}
			catch (Exception ex)
			{
				string text = "Request My VirtualPort: Port is exist. Detail: " + ex.Message;
				result = true;
				Logger.Error(text);
			}
			finally
			{
				if (serialPort.IsOpen)
				{
					serialPort.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Prefers the private bridge address and falls back to TAPIP. Only the first entry before
		/// any ';' and then before any '|' is used.
		/// </summary>
		private string GetTargetAddress()
		{
			string text = Device.PrivateBridgeIP;
			if (string.IsNullOrEmpty(text))
			{
				text = Device.TAPIP;
			}
			if (!string.IsNullOrEmpty(text))
			{
				text = text.Split(new char[1] { ';' })[0];
				text = text.Split(new char[1] { '|' })[0];
			}
			return text;
		}

		/// <summary>
		/// Each update rereads the persisted setting under cleanListLock, so concurrent adds and
		/// removes do not overwrite each other.
		/// </summary>
		private void AddToCleanList(string cleanPort)
		{
			lock (cleanListLock)
			{
				List<string> list = AppSettings.GetInstance().GetString("CleaningClientOccupiedPrivatePorts", string.Empty).Split(new char[1] { ';' })
					.ToList();
				list.Remove(string.Empty);
				if (!list.Contains(cleanPort))
				{
					list.Add(cleanPort);
					AppSettings.GetInstance().SetString("CleaningClientOccupiedPrivatePorts", JoinCleanList(list));
					AppSettings.GetInstance().Save();
				}
			}
		}

		private void RemoveFromCleanList(string cleanPort)
		{
			lock (cleanListLock)
			{
				List<string> list = AppSettings.GetInstance().GetString("CleaningClientOccupiedPrivatePorts", string.Empty).Split(new char[1] { ';' })
					.ToList();
				list.Remove(string.Empty);
				if (list.Contains(cleanPort))
				{
					list.Remove(cleanPort);
					AppSettings.GetInstance().SetString("CleaningClientOccupiedPrivatePorts", JoinCleanList(list));
					AppSettings.GetInstance().Save();
				}
			}
		}

		/// <summary>
		/// Produces ';'-separated names without a trailing separator. A null list gives an empty
		/// string, which is the case after an early failure in ClearVirtualPorts.
		/// </summary>
		private static string JoinCleanList(List<string> CleanList)
		{
			if (CleanList == null)
			{
				return string.Empty;
			}
			string text = string.Empty;
			foreach (string item in CleanList)
			{
				if (text != string.Empty)
				{
					text += ";";
				}
				text += item;
			}
			return text;
		}

		protected override void AwaitIdle()
		{
			lock (stateLock)
			{
				CurrentState.OnEnter();
			}
			// Waits up to 100 x 50 ms (about five seconds) for ConfirmState, then returns whether
			// or not it was reached.
			for (int num = 100; num > 0; num--)
			{
				if (CurrentState is ConfirmState)
				{
					break;
				}
				Thread.Sleep(50);
			}
		}

		protected override void Dispose(bool directClose)
		{
			// AwaitIdle runs at most once, and only for a direct close. Later calls only mark the
			// object disposed and pass on to the base class.
			if (!disposed && directClose)
			{
				AwaitIdle();
			}
			disposed = true;
			Device.ControlMessageReceived -= OnControlMessageReceived;
			base.Dispose(directClose);
		}

		private void SetupVirtualPort(object input)
		{
			Logger.Info("Serial virtual port " + VirtualPort + " request.");
			// A port name that already exists is rejected only when it cannot be opened; an
			// existing but free name is reused.
			if (SerialPort.GetPortNames().Contains(VirtualPort))
			{
				if (IsPortInUse(VirtualPort))
				{
					Logger.Error("Serial virtual port " + VirtualPort + " exists. Server stop.");
					StartupState = StartupStatus.Failed;
					lock (stateLock)
					{
						CurrentState.OnError();
						return;
					}
				}
			}
			string text = GetTargetAddress();
			if (string.IsNullOrEmpty(text))
			{
				Logger.Error("Failed to request. Target client address is not avilable.");
				StartupState = StartupStatus.Offline;
				lock (stateLock)
				{
					CurrentState.OnError();
					return;
				}
			}
			try
			{
				portRegistry.CreatePort(new VirtualPortRequest
				{
					Role = ConnectionRole.Client,
					PortName = VirtualPort,
					Host = text,
					Port = 7777,
					Encapsulation = EncapsulationResult,
					Nagle = (NagleAlgorithm ? 1 : 0),
					StrictBaudRate = (StrictedBaudRate ? 1 : 0),
					BaudRate = BaudRate,
					DataBits = DataBits,
					Parity = Parity,
					StopBits = StopBits,
					FlowControl = FlowControl,
					Timeout = AppSettings.GetInstance().GetInt("USBServerGUIRequestTimeout", 0),
					Flags = 0
				});
			}
			catch (Exception ex)
			{
				Logger.Error("Failed to request. Exception: " + ex);
				StartupState = StartupStatus.Offline;
				lock (stateLock)
				{
					CurrentState.OnError();
					return;
				}
			}
			// Polls for up to 10 x 50 ms (about half a second) for the driver to publish the new
			// port name before treating creation as failed.
			for (int num = 10; num > 0; num--)
			{
				if (SerialPort.GetPortNames().Contains(VirtualPort))
				{
					break;
				}
				Thread.Sleep(50);
			}
			// If the name never appeared, the registry entry is removed so nothing is left
			// half-created, and the state machine is driven to its error path.
			if (!SerialPort.GetPortNames().Contains(VirtualPort))
			{
				portRegistry.RemovePort(VirtualPort);
				Logger.Error("Serial virtual port " + VirtualPort + " is NOT created. Server stop.");
				StartupState = StartupStatus.Offline;
				lock (stateLock)
				{
					CurrentState.OnError();
					return;
				}
			}
			Logger.Info("Serial virtual port " + VirtualPort + " is created.");
			// Only a port that is confirmed created is recorded in the persisted clean list, so
			// ClearVirtualPorts can remove it after a restart.
			AddToCleanList(VirtualPort);
			lock (stateLock)
			{
				CurrentState.OnCancel();
			}
		}
	}
}
