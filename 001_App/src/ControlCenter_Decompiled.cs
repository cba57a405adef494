using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32.SafeHandles;
using App.Views;

internal sealed class ModemProfile : INotifyPropertyChanged
{
	private RouterConfigurationViewModel routerConfig;

	private string pin;

	private bool automaticApnConfiguration;

	private string username;

	private string password;

	private string domain;

	private string phoneNumber;

	private string apn;

	private bool dataRoaming;

	private bool useServiceCenter;

	private string serviceCenter;

	/// <summary>
	/// A USB connection always counts as supported; otherwise the selected router must carry the
	/// modem flag, and with no router selected the answer is false.
	/// </summary>
	public bool IsSupported
	{
		get
		{
			if (routerConfig.IsUSB)
			{
				return true;
			}
			if (routerConfig.SelectedRouter == null)
			{
				return false;
			}
			return (routerConfig.SelectedRouter.dhj() & DeviceFlags.ModemSupported) == DeviceFlags.ModemSupported;
		}
	}

	public string PIN
	{
		get
		{
			return pin;
		}
		set
		{
			if (!(pin == value))
			{
				pin = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739899877));
			}
		}
	}

	public string Username
	{
		get
		{
			return username;
		}
		set
		{
			if (!(username == value))
			{
				username = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739823740));
			}
		}
	}

	public string Password
	{
		get
		{
			return password;
		}
		set
		{
			if (!(password == value))
			{
				password = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739823643));
			}
		}
	}

	public string Domain
	{
		get
		{
			return domain;
		}
		set
		{
			if (!(domain == value))
			{
				domain = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739819821));
			}
		}
	}

	public string PhoneNumber
	{
		get
		{
			return phoneNumber;
		}
		set
		{
			if (!(phoneNumber == value))
			{
				phoneNumber = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739899795));
			}
		}
	}

	public bool AutomaticAPNConfiguration
	{
		get
		{
			return automaticApnConfiguration;
		}
		set
		{
			if (automaticApnConfiguration != value)
			{
				automaticApnConfiguration = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739899777));
			}
		}
	}

	public string APN
	{
		get
		{
			return apn;
		}
		set
		{
			if (!(apn == value))
			{
				apn = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739899809));
			}
		}
	}

	public bool DataRoaming
	{
		get
		{
			return dataRoaming;
		}
		set
		{
			if (dataRoaming != value)
			{
				dataRoaming = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739899823));
			}
		}
	}

	public bool UseServiceCenter
	{
		get
		{
			return useServiceCenter;
		}
		set
		{
			if (useServiceCenter != value)
			{
				useServiceCenter = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739899741));
			}
		}
	}

	public string ServiceCenter
	{
		get
		{
			return serviceCenter;
		}
		set
		{
			if (!(serviceCenter == value))
			{
				serviceCenter = value;
				routerConfig.ApplyModem = true;
				RaisePropertyChanged(ResourceStrings.blv(739899764));
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Subscribes to the router view model and never unsubscribes, so this profile stays reachable
	/// for as long as that view model lives.
	/// </summary>
	public ModemProfile(RouterConfigurationViewModel routerConfiguration)
	{
		routerConfig = routerConfiguration;
		routerConfig.PropertyChanged += OnRouterPropertyChanged;
		ResetDefaults();
	}

	public void ResetDefaults()
	{
		PIN = string.Empty;
		AutomaticAPNConfiguration = false;
		Username = string.Empty;
		Password = string.Empty;
		Domain = string.Empty;
		PhoneNumber = string.Empty;
		APN = string.Empty;
		// Set after the reset to empty on the line above, so this default is the value PhoneNumber
		// keeps; swapping the order would leave PhoneNumber empty.
		PhoneNumber = ResourceStrings.blv(739899752);
		DataRoaming = true;
		UseServiceCenter = false;
		ServiceCenter = string.Empty;
		// Cleared last because every setter called above marks the modem settings as changed; a
		// freshly defaulted profile must not count as pending changes.
		routerConfig.ApplyModem = false;
	}

	/// <summary>
	/// Only two router property names re-raise a single property of this profile, so bindings on it
	/// are re-read when the router selection or kind changes.
	/// </summary>
	private void OnRouterPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == ResourceStrings.blv(739885509) || e.PropertyName == ResourceStrings.blv(739885553))
		{
			RaisePropertyChanged(ResourceStrings.blv(739885546));
		}
	}

	protected void RaisePropertyChanged(string propertyName)
	{
		PropertyChangedEventHandler propertyChangedEventHandler = PropertyChanged;
		if (propertyChangedEventHandler != null)
		{
			propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
internal sealed class AsyncResultSource<T>
{
	private readonly object syncRoot = new object();

	private TaskCompletionSource<T> completionSource;

	private readonly TaskCreationOptions creationOptions;

	private Task<T> task;

	public AsyncResultSource(TaskCreationOptions options = TaskCreationOptions.None)
	{
		creationOptions = options;
	}

	/// <summary>
	/// Throws until TryCreateSource has run once; after a reset it still returns the last task, so
	/// callers can await a result that is already completed.
	/// </summary>
	public Task<T> GetTask()
	{
		if (task == null)
		{
			throw new InvalidOperationException(ResourceStrings.blv(739803144));
		}
		return task;
	}

	private void SetTask(Task<T> value)
	{
		task = value;
	}

	/// <summary>
	/// Only one completion source exists at a time; returns false while one is still pending, and
	/// it is cleared again once any result, cancellation or exception is set.
	/// </summary>
	public bool TryCreateSource()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (completionSource != null)
			{
				return false;
			}
			completionSource = new TaskCompletionSource<T>(creationOptions);
			SetTask(completionSource.Task);
			return true;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void EnsureCreated()
	{
		if (!TryCreateSource())
		{
			throw new InvalidOperationException(ResourceStrings.blv(739803176));
		}
	}

	/// <summary>
	/// The non-Try setters throw when no source is pending, and the source's own Set methods throw
	/// if it is already completed; the Try variants do nothing when none is pending.
	/// </summary>
	public void SetResult2(T result)
	{
		GetActiveSource().SetResult(result);
		Reset();
	}

	/// <summary>
	/// The source is read once into a local so that a concurrent Reset cannot turn it null between
	/// the check and the call.
	/// </summary>
	public void TrySetResult(T result)
	{
		TaskCompletionSource<T> taskCompletionSource = completionSource;
		if (taskCompletionSource != null)
		{
			taskCompletionSource.TrySetResult(result);
			Reset();
		}
	}

	public void SetCanceled2()
	{
		GetActiveSource().SetCanceled();
		Reset();
	}

	public void TrySetCanceled()
	{
		TaskCompletionSource<T> taskCompletionSource = completionSource;
		if (taskCompletionSource != null)
		{
			taskCompletionSource.TrySetCanceled();
			Reset();
		}
	}

	public void SetException3(Exception exception)
	{
		GetActiveSource().SetException(exception);
		Reset();
	}

	public void SetException2(IEnumerable<Exception> exceptions)
	{
		GetActiveSource().SetException(exceptions);
		Reset();
	}

	public void TrySetException3(Exception exception)
	{
		if (completionSource != null)
		{
			completionSource?.TrySetException(exception);
			Reset();
		}
	}

	public void TrySetException2(IEnumerable<Exception> exceptions)
	{
		if (completionSource != null)
		{
			completionSource?.TrySetException(exceptions);
			Reset();
		}
	}

	public bool IsActive()
	{
		return completionSource != null;
	}

	private TaskCompletionSource<T> GetActiveSource()
	{
		TaskCompletionSource<T> taskCompletionSource = completionSource;
		if (taskCompletionSource == null)
		{
			throw new InvalidOperationException(ResourceStrings.blv(739804155));
		}
		return taskCompletionSource;
	}

	/// <summary>
	/// Only the field is cleared under the lock; the completion calls above run outside it, so two
	/// completers racing may both reach a source before either resets.
	/// </summary>
	private void Reset()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			completionSource = null;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}
}
