/*
 * Base view model for a serial-port connection: it exposes port choices, connection status and
 * error text to bindings, and a single Connect command that toggles between Start and
 * Refresh(false) depending on SerialStatus. Subclasses supply Start, Refresh and AwaitIdle and set
 * SerialStatus and StartupState, and the bindable setters raise PropertyChanged so bound displays
 * re-read the derived strings. Dispose waits for the subclass to go idle once.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

internal abstract partial class SerialDeviceBase : INotifyPropertyChanged, IDisposable
{
	/// <summary>
	/// Twenty preset port names; the first string id also seeds PhysicalPort's initial value.
	/// </summary>
	private ObservableCollection<string> remoteSerialPorts = new ObservableCollection<string>
	{
		StringResolver.fgm(1213807314), StringResolver.fgm(1213807303), StringResolver.fgm(1213807352), StringResolver.fgm(1213807341), StringResolver.fgm(1213807334), StringResolver.fgm(1213807131), StringResolver.fgm(1213807116), StringResolver.fgm(1213807105), StringResolver.fgm(1213807162), StringResolver.fgm(1213807151),
		StringResolver.fgm(1213807139), StringResolver.fgm(1213807191), StringResolver.fgm(1213807179), StringResolver.fgm(1213807231), StringResolver.fgm(1213807219), StringResolver.fgm(1213807207), StringResolver.fgm(1213807515), StringResolver.fgm(1213807503), StringResolver.fgm(1213807491), StringResolver.fgm(1213807543)
	};

	protected DeviceModel device;

	protected SerialErrorCode errorCode;

	protected DeviceModel Device => device;

	/// <summary>
	/// Write-only; it feeds errorCode, which GetErrorText and ErrorDisplay read, but raises no
	/// PropertyChanged itself.
	/// </summary>
	protected SerialErrorCode StartupState
	{
		set
		{
			errorCode = value;
		}
	}

	private string physicalPort = StringResolver.fgm(1213807314);

	private string virtualPort = StringResolver.fgm(1213807334);

	private SerialConnectionState serialStatus;

	private RelayCommand connectCommand;

	private bool disposed;

	private PropertyChangedEventHandler propertyChanged;

	public ObservableCollection<string> RemoteSerialPorts
	{
		get
		{
			// Recreated empty if it was set to null, so bindings never receive null.
			if (remoteSerialPorts == null)
			{
				remoteSerialPorts = new ObservableCollection<string>();
			}
			return remoteSerialPorts;
		}
		set
		{
			remoteSerialPorts = value;
			OnPropertyChanged(StringResolver.fgm(1213807561));
		}
	}

	public bool IsVersion2
	{
		get
		{
			// True only for the ExplorerController subclass.
			return this is ExplorerController;
		}
	}

	public string PhysicalPort
	{
		get
		{
			return physicalPort;
		}
		set
		{
			physicalPort = value;
			OnPropertyChanged(StringResolver.fgm(1213807601));
		}
	}

	public string VirtualPort
	{
		get
		{
			return virtualPort;
		}
		set
		{
			virtualPort = value;
			OnPropertyChanged(StringResolver.fgm(1213807586));
		}
	}

	public SerialConnectionState SerialStatus
	{
		get
		{
			return serialStatus;
		}
		// Each status change raises six property names; the read-only properties below that derive
		// from serialStatus raise no notifications of their own.
		set
		{
			serialStatus = value;
			OnPropertyChanged(StringResolver.fgm(1213807372));
			OnPropertyChanged(StringResolver.fgm(1213807417));
			OnPropertyChanged(StringResolver.fgm(1213795620));
			OnPropertyChanged(StringResolver.fgm(1213807404));
			OnPropertyChanged(StringResolver.fgm(1213807447));
			OnPropertyChanged(StringResolver.fgm(1213807424));
		}
	}

	public bool IsBusy
	{
		get
		{
			// Every state except Disconnected counts as busy, including Disconnecting.
			return serialStatus != SerialConnectionState.Disconnected;
		}
	}

	public string StatusDisplay
	{
		get
		{
			// There is no Disconnected case: a disconnected status with errorCode ConnectionFailed
			// shows GetErrorText's ConnectionFailed string.
			switch (serialStatus)
			{
			default:
				return GetErrorText();
			case SerialConnectionState.Connected:
				return StringResolver.fgm(1213807460);
			case SerialConnectionState.Connecting:
				return StringResolver.fgm(1213806721);
			case SerialConnectionState.Disconnecting:
				return StringResolver.fgm(1213806814);
			}
		}
	}

	public string StatusDisplayShort
	{
		get
		{
			// Unlike StatusDisplay, Disconnected has its own text; only values outside the four
			// states fall back to the error text.
			switch (serialStatus)
			{
			default:
				return GetErrorText();
			case SerialConnectionState.Connected:
				return StringResolver.fgm(1213839290);
			case SerialConnectionState.Connecting:
				return StringResolver.fgm(1213839274);
			case SerialConnectionState.Disconnecting:
				return StringResolver.fgm(1213806832);
			case SerialConnectionState.Disconnected:
				return StringResolver.fgm(1213839318);
			}
		}
	}

	public string ErrorDisplay
	{
		get
		{
			// None yields an empty string here, although GetErrorText has its own None text, which
			// StatusDisplay can show.
			if (errorCode == SerialErrorCode.None)
			{
				return string.Empty;
			}
			return GetErrorText();
		}
	}

	private string GetErrorText()
	{
		// Any value outside the seven listed falls to the default text.
		switch (errorCode)
		{
		case SerialErrorCode.None:
			return StringResolver.fgm(1213806617);
		case SerialErrorCode.ConnectionFailed:
			return StringResolver.fgm(1213806641);
		case SerialErrorCode.PortNotFound:
			return StringResolver.fgm(1213806709);
		case SerialErrorCode.PortInUse:
			return StringResolver.fgm(1213807032);
		case SerialErrorCode.ConfigurationError:
			return StringResolver.fgm(1213807101);
		case SerialErrorCode.Timeout:
			return StringResolver.fgm(1213806849);
		case SerialErrorCode.DeviceNotConnected:
			return StringResolver.fgm(1213806888);
		default:
			return StringResolver.fgm(1213840564);
		}
	}

	public virtual string ConfigProblemDisplay
	{
		get
		{
			return string.Empty;
		}
	}

	public string ConnectCommandDisplay
	{
		get
		{
			SerialConnectionState state = serialStatus;
			// Connecting and Connected share the first label, matching ExecuteConnect, which calls
			// Refresh(false) for both.
			if (state == SerialConnectionState.Connecting || state == SerialConnectionState.Connected)
			{
				return StringResolver.fgm(1213839253);
			}
			return StringResolver.fgm(1213839236);
		}
	}

	public ICommand ConnectCommand
	{
		get
		{
			// Created once on first read and reused; whether it can run depends on the device
			// being connected.
			if (connectCommand == null)
			{
				connectCommand = new RelayCommand(ExecuteConnect, CanExecuteConnect);
			}
			return connectCommand;
		}
	}

	public abstract void Refresh(bool connected);

	public abstract void Start();

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		// AwaitIdle runs only on the first explicit Dispose; the flag is set on every path, so
		// later calls do nothing.
		if (!disposed && disposing)
		{
			AwaitIdle();
		}
		disposed = true;
	}

	protected abstract void AwaitIdle();

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			// Lock-free subscribe: combine against a snapshot and retry until CompareExchange
			// confirms no other thread replaced the list in between.
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
		remove
		{
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
	}

	protected virtual void OnPropertyChanged(string propertyName)
	{
		if (this.propertyChanged != null)
		{
			this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	private void ExecuteConnect(object parameter)
	{
		if (serialStatus == SerialConnectionState.Connected || serialStatus == SerialConnectionState.Connecting)
		{
			Refresh(false);
		}
		else
		{
			Start();
		}
	}

	private bool CanExecuteConnect(object parameter)
	{
		return device.IsDeviceConnected;
	}

	public SerialDeviceBase(DeviceModel device)
	{
		this.device = device;
		// Loads the saved physical port from settings, falling back to the same string id as the
		// field initializer; PropertyChanged has no subscribers yet at this point.
		PhysicalPort = AudioDeviceSettings.got().gpd(StringResolver.fgm(1213807531), StringResolver.fgm(1213807314));
	}
}
