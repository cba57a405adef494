using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using App.Views;

internal sealed class UserTapIpViewModel : INotifyPropertyChanged
{
	private DeviceModel device;

	private UserTapIpEntry selectedUserTapIp;

	private string currentUserTapIp = string.Empty;

	private string currentUserTapMask = string.Empty;

	private RelayCommand addUserTapIpCommand;

	private RelayCommand removeUserTapIpCommand;

	private ObservableCollection<UserTapIpEntry> userTapIps = new ObservableCollection<UserTapIpEntry>();

	public DeviceModel Device
	{
		get
		{
			return device;
		}
	}

	public ObservableCollection<UserTapIpEntry> UserTapIPs
	{
		get
		{
			return userTapIps;
		}
	}

	public UserTapIpEntry SelectedUserTapIP
	{
		get
		{
			return selectedUserTapIp;
		}
		set
		{
			if (selectedUserTapIp != value)
			{
				selectedUserTapIp = value;
				RaisePropertyChanged(ResourceStrings.blv(739835580));
			}
		}
	}

	public string CurrentUserTapIP
	{
		get
		{
			return currentUserTapIp;
		}
		set
		{
			// Each edit also raises the name of the pair-validity property, so anything bound to
			// it is re-evaluated as the user types.
			if (!(currentUserTapIp == value))
			{
				currentUserTapIp = value;
				RaisePropertyChanged(ResourceStrings.blv(739835476));
				RaisePropertyChanged(ResourceStrings.blv(739835471));
			}
		}
	}

	public string CurrentUserTapMask
	{
		get
		{
			return currentUserTapMask;
		}
		set
		{
			if (!(currentUserTapMask == value))
			{
				currentUserTapMask = value;
				RaisePropertyChanged(ResourceStrings.blv(739835409));
				RaisePropertyChanged(ResourceStrings.blv(739835471));
			}
		}
	}

	public bool IsCurrentUserTapIPMaskPairValid
	{
		get
		{
			if (!Clock.dve(CurrentUserTapIP))
			{
				return false;
			}
			if (!Clock.dve(CurrentUserTapMask))
			{
				return false;
			}
			return true;
		}
	}

	public bool SupportMultipleUserTapIPs
	{
		get
		{
			if (Device != null)
			{
				return Device.SupportMultipleUserTapIPs;
			}
			return false;
		}
	}

	public ICommand AddUserTapIPCommand
	{
		get
		{
			if (addUserTapIpCommand == null)
			{
				addUserTapIpCommand = new RelayCommand(AddUserTapIp, (object _) => true);
			}
			return addUserTapIpCommand;
		}
	}

	public ICommand RemoveUserTapIPCommand
	{
		get
		{
			if (removeUserTapIpCommand == null)
			{
				removeUserTapIpCommand = new RelayCommand(RemoveUserTapIp, (object _) => true);
			}
			return removeUserTapIpCommand;
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public UserTapIpViewModel(DeviceModel deviceModel)
	{
		device = deviceModel;
		device.vpnInitiator.PropertyChanged += OnVpnInitiatorPropertyChanged;
		LoadUserTapIps();
	}

	private void OnVpnInitiatorPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == ResourceStrings.blv(739835620) || e.PropertyName == ResourceStrings.blv(739835540))
		{
			LoadUserTapIps();
		}
	}

	/// <summary>
	/// Bails out without clearing the list when either value is null or the two semicolon-separated
	/// lists differ in length, so the grid keeps its last good contents. Example: "a;b" with "m"
	/// gives 2 against 1 entries and nothing changes.
	/// </summary>
	private void LoadUserTapIps()
	{
		if (Device.vpnInitiator.UserTapIP == null || Device.vpnInitiator.UserTapMask == null)
		{
			return;
		}
		string[] array = Device.vpnInitiator.UserTapIP.Split(new char[1] { ';' });
		string[] array2 = Device.vpnInitiator.UserTapMask.Split(new char[1] { ';' });
		if (array.Length != array2.Length)
		{
			return;
		}
		UserTapIPs.Clear();
		RaisePropertyChanged(ResourceStrings.blv(739835530));
		// Splitting an empty string yields one empty element, so this guard keeps a blank pair out
		// of the list after it has been cleared.
		if (!string.IsNullOrWhiteSpace(Device.vpnInitiator.UserTapIP) && !string.IsNullOrWhiteSpace(Device.vpnInitiator.UserTapMask))
		{
			for (int i = 0; i < array.Length; i++)
			{
				UserTapIPs.Add(new UserTapIpEntry(array[i], array2[i]));
			}
			RaisePropertyChanged(ResourceStrings.blv(739835530));
		}
	}

	protected void RaisePropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// The add goes through the initiator's strings, and the list is only rebuilt when the
	/// initiator raises its change event; the inputs are cleared only on success.
	/// </summary>
	private void AddUserTapIp(object parameter)
	{
		if (!IsCurrentUserTapIPMaskPairValid)
		{
			return;
		}
		// With a TAP value of 1 only one pair is allowed, whatever the device says about multiple
		// pairs; this check wins and shows its own message.
		if (Device.TAP == 1 && UserTapIPs.Count > 0)
		{
			MessageBoxes.boj(ResourceStrings.blv(739835406), ShellApplication.AppTitle, MessageBoxImage.Hand);
		}
		else if (!SupportMultipleUserTapIPs && UserTapIPs.Count > 0)
		{
			MessageBoxes.boj(ResourceStrings.blv(739828163), ShellApplication.AppTitle, MessageBoxImage.Hand);
		}
		else
		{
			Device.vpnInitiator.UserTapIP = StringListUtil.jis(Device.vpnInitiator.UserTapIP, CurrentUserTapIP);
			Device.vpnInitiator.UserTapMask = StringListUtil.jis(Device.vpnInitiator.UserTapMask, CurrentUserTapMask);
			CurrentUserTapIP = string.Empty;
			CurrentUserTapMask = string.Empty;
		}
	}

	/// <summary>
	/// The selected entry's position in the list is used as the index into both semicolon lists,
	/// which holds because LoadUserTapIps builds the list from them in order.
	/// </summary>
	private void RemoveUserTapIp(object parameter)
	{
		if (SelectedUserTapIP != null)
		{
			int num = UserTapIPs.IndexOf(SelectedUserTapIP);
			if (num >= 0)
			{
				Device.vpnInitiator.UserTapIP = StringListUtil.jir(Device.vpnInitiator.UserTapIP, num);
				Device.vpnInitiator.UserTapMask = StringListUtil.jir(Device.vpnInitiator.UserTapMask, num);
			}
		}
	}

	public sealed class UserTapIpEntry
	{
		private string ip;

		private string mask;

		public string DisplayText => string.Format(ResourceStrings.blv(739835636), GetIp(), GetMask());

		public UserTapIpEntry(string ip, string mask)
		{
			SetIp(ip);
			SetMask(mask);
		}

		public string GetIp()
		{
			return ip;
		}

		private void SetIp(string value)
		{
			ip = value;
		}

		public string GetMask()
		{
			return mask;
		}

		private void SetMask(string value)
		{
			mask = value;
		}
	}
}
