using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using ControlCenter;
using Microsoft.Win32;

namespace App.Views
{
	internal sealed partial class FirewallViewModel : INotifyPropertyChanged, IStateNotifier, IDeviceCollection
	{
		public RelayCommand ImportCACommand
		{
			get
			{
				if (importCommand == null)
				{
					// The enabled check always returns true, so the command is never disabled by
					// the UI; it is built once on first read and the same instance is returned
					// afterwards.
					importCommand = new RelayCommand(OnResetClick, parameter =>
					{
						return true;
					}
					);
				}
				return importCommand;
			}
		}

		/// <summary>
		/// Nothing happens if the dialog is cancelled; otherwise the chosen file is checked,
		/// imported into the cache folder, and the outcome is reported to the user in a message
		/// box.
		/// </summary>
		void ImportFromFileDialog()
		{
			string targetPath = null;
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.DefaultExt = StringTable.Get(-1248950586);
			dialog.Filter = StringTable.Get(-1248955655);
			dialog.Multiselect = false;
			dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
			if (dialog.ShowDialog().GetValueOrDefault(false))
			{
				try
				{
					// Path.GetExtension keeps the leading dot, and != is an ordinal,
					// case-sensitive comparison, so an extension that differs from the expected
					// one only in letter case is rejected here.
					if (Path.GetExtension(dialog.FileName) != StringTable.Get(-1248955685))
					{
						AppHost.Current.ShowMessage(StringTable.Get(-1248955696), MessageBoxImage.Hand);
						return;
					}
					// The import target is always the same fixed file name inside the cache
					// folder, so each import writes to that one path.
					string cachePath = Path.Combine(AppDataManager.GetInstance().GetCacheFolder(), StringTable.Get(-1248950520));
					targetPath = cachePath;
					if (ConfigImporter.GetInstance().Import(dialog.FileName, targetPath))
					{
						// The data manager is refreshed only after a successful import; a failed
						// import shows an error and leaves the loaded data as it was.
						AppDataManager.GetInstance().Refresh();
						AppHost.Current.ShowMessage(StringTable.Get(-1248955761), MessageBoxImage.Asterisk);
					}
					else
					{
						AppHost.Current.ShowMessage(StringTable.Get(-1248955876), MessageBoxImage.Hand);
					}
				}
				catch (FileNotFoundException ex)
				{
					// A missing file shows the exception's own message, while any other failure
					// below shows a generic text; both are logged with the same prefix. This catch
					// must stay above the general one to be reached.
					AppLog.Error(StringTable.Get(-1248955995) + ex.Message);
					AppHost.Current.ShowMessage(ex.Message, MessageBoxImage.Hand);
				}
				catch (Exception ex)
				{
					AppLog.Error(StringTable.Get(-1248955995) + ex.Message);
					AppHost.Current.ShowMessage(StringTable.Get(-1248956042), MessageBoxImage.Hand);
				}
			}
		}

		public Dictionary<FirewallViewModel.P2POption, string> P2PConnectionOptions
		{
			get
			{
				// The label map is built once on first read and cached, so later reads return the
				// same dictionary.
				if (keyLabels == null)
				{
					keyLabels = new Dictionary<FirewallViewModel.P2POption, string>();
					keyLabels.Add(FirewallViewModel.P2POption.NoOverride, StringTable.Get(-1248955579));
					keyLabels.Add(FirewallViewModel.P2POption.ForceEnable, StringTable.Get(-1248956096));
				}
				return keyLabels;
			}
		}

		public FirewallViewModel.P2POption SelectedP2PConnectionOption
		{
			get
			{
				// The getter reads the store on every call with a default of 0, and casts the
				// stored int with no check, unlike ReadSavedTransportProtocol; the setter saves at
				// once but raises no change notification.
				return (FirewallViewModel.P2POption)SettingsStore.GetInstance().GetInt(StringTable.Get(-1248956111), 0);
			}
			set
			{
				SettingsStore.GetInstance().Set(StringTable.Get(-1248956111), ((int)value).ToString());
				SettingsStore.GetInstance().Save();
			}
		}

		public IList<ProtocolEntry> VPNTransportProtocolEntries
		{
			get
			{
				if (protocolEntries == null)
				{
					protocolEntries = new List<ProtocolEntry>();
					protocolEntries.Add(new ProtocolEntry(VPNTransportProtocolEnum.TCP, StringTable.Get(-1248956128)));
					protocolEntries.Add(new ProtocolEntry(VPNTransportProtocolEnum.UDP, StringTable.Get(-1248982192)));
				}
				return protocolEntries;
			}
		}

		public VPNTransportProtocolEnum SelectedVPNTransportProtocol
		{
			get
			{
				return selectedVpnProtocol;
			}
			set
			{
				// The store and the in-memory field are checked separately: a stored value that
				// differs is rewritten even when the field already equals the new value, and the
				// notification fires only when the field itself changes.
				if (SettingsStore.GetInstance().GetInt(StringTable.Get(-1248956140), 0) != (int)value)
				{
					// The stored text is chosen by a two-way test, so UDP gets one string and
					// every other value gets the other.
					SettingsStore.GetInstance().Set(StringTable.Get(-1248956140), value == VPNTransportProtocolEnum.UDP ? StringTable.Get(-1248943557) : StringTable.Get(-1248943595));
					SettingsStore.GetInstance().Save();
				}
				if (selectedVpnProtocol != value)
				{
					selectedVpnProtocol = value;
					NotifyPropertyChanged(StringTable.Get(-1248956175));
				}
			}
		}

		VPNTransportProtocolEnum ReadSavedTransportProtocol()
		{
			try
			{
				// A stored number that is not a defined enum value, or any exception while
				// reading, falls back to TCP.
				int savedValue = SettingsStore.GetInstance().GetInt(StringTable.Get(-1248956140), 0);
				if (Enum.IsDefined(typeof(VPNTransportProtocolEnum), savedValue))
				{
					return (VPNTransportProtocolEnum)savedValue;
				}
			}
			catch
			{
			}
			return VPNTransportProtocolEnum.TCP;
		}

		public void AddStatusListener(ServiceMessageHandler handler)
		{
			// Lock-free add: the combined delegate is written only if the field still holds the
			// value that was read; if another thread changed it in between, CompareExchange
			// returns that newer value and the loop retries with it. Combining with a null field
			// yields just the handler.
			ServiceMessageHandler current = accessServerChecker;
			ServiceMessageHandler original;
			do
			{
				original = current;
				ServiceMessageHandler combined = (ServiceMessageHandler)Delegate.Combine(original, handler);
				current = Interlocked.CompareExchange(ref accessServerChecker, combined, original);
			}
			while (current != original);
		}

		public void RemoveStatusListener(ServiceMessageHandler handler)
		{
			// Same retry loop as AddStatusListener; removing a handler that is not in the list
			// leaves the delegate unchanged, so the loop ends after one pass.
			ServiceMessageHandler current = accessServerChecker;
			ServiceMessageHandler original;
			do
			{
				original = current;
				ServiceMessageHandler remaining = (ServiceMessageHandler)Delegate.Remove(original, handler);
				current = Interlocked.CompareExchange(ref accessServerChecker, remaining, original);
			}
			while (current != original);
		}

		public IServerProtocol ServerProtocol
		{
			get
			{
				return accessServerClient;
			}
			set
			{
				accessServerClient = value;
			}
		}

		public string LocalIP
		{
			get
			{
				// The string is rebuilt on each read; with no adapters it stays empty. The
				// separator goes only between addresses, so two adapters A and B give A,
				// separator, B, with none before A.
				string result = string.Empty;
				foreach (NetworkInfo.NetworkAdapterInfo adapter in NetworkInfo.GetAdapters())
				{
					string previous = result;
					result = previous + ((result == string.Empty) ? string.Empty : StringTable.Get(-1248941570)) + adapter.IpAddress;
				}
				return result;
			}
		}

		public ObservableCollection<ConnectionInfo> ConnectionList
		{
			get
			{
				return connectionItems;
			}
			set
			{
				connectionItems = value;
				NotifyPropertyChanged(StringTable.Get(-1248956202));
			}
		}

		public string LoggedUser
		{
			get
			{
				return serverAddressText;
			}
			set
			{
				if (serverAddressText == value)
				{
					return;
				}
				serverAddressText = value;
				NotifyPropertyChanged(StringTable.Get(-1248956231));
			}
		}

		public bool SignedIn
		{
			get
			{
				return isDomainSet;
			}
			set
			{
				if (isDomainSet == value)
				{
					return;
				}
				isDomainSet = value;
				NotifyPropertyChanged(StringTable.Get(-1248956248));
				NotifyPropertyChanged(StringTable.Get(-1248955483));
			}
		}

		public string SignInDisplay
		{
			get
			{
				// Three outcomes: not signed in gives one text; signed in gives a second text, or
				// a third when ConnectionIssue is true. This property has no setter, so it never
				// raises its own change notification.
				if (SignedIn)
				{
					if (ConnectionIssue)
					{
						return StringTable.Get(-1248956277);
					}
					return StringTable.Get(-1248956291);
				}
				return StringTable.Get(-1248956263);
			}
		}

		public bool IsAdministratorInRootFolder
		{
			get
			{
				DirectoryItem rootFolder;
				// Only the first item in the directory tree is inspected; an empty tree or a first
				// item that is not a DirectoryItem gives false.
				if (DirectoryViewModel.Count == 0)
				{
					return false;
				}
				DirectoryItem firstItem = DirectoryViewModel[0] as DirectoryItem;
				rootFolder = firstItem;
				if (rootFolder == null)
				{
					return false;
				}
				return rootFolder.IsAdministratorWriteUsers;
			}
		}

		public bool IsAdministratorViewDomainOperationLogs
		{
			get
			{
				DirectoryItem rootFolder;
				// Same first-item rule as IsAdministratorInRootFolder, but this reads
				// IsAdministratorViewStatistics instead.
				if (DirectoryViewModel.Count == 0)
				{
					return false;
				}
				DirectoryItem firstItem = DirectoryViewModel[0] as DirectoryItem;
				rootFolder = firstItem;
				if (rootFolder == null)
				{
					return false;
				}
				return rootFolder.IsAdministratorViewStatistics;
			}
		}

		public bool CanUserReceiveAssistanceRequest
		{
			get
			{
				return assistanceAllowed;
			}
			set
			{
				if (assistanceAllowed != value)
				{
					assistanceAllowed = value;
					NotifyPropertyChanged(StringTable.Get(-1248956306));
				}
			}
		}

		public ObservableCollection<TreeItem> DirectoryViewModel
		{
			get
			{
				return directoryItems;
			}
			set
			{
				directoryItems = value;
				NotifyPropertyChanged(StringTable.Get(-1248956352));
			}
		}

		public DeviceCollection<OrganizationItem> DeviceViewModel
		{
			get
			{
				return deviceItems;
			}
			set
			{
				deviceItems = value;
				NotifyPropertyChanged(StringTable.Get(-1248956369));
			}
		}

		public TreeItem SelectedItem
		{
			get
			{
				return selectedDirectoryItem;
			}
			set
			{
				// Reference comparison, so assigning the same item again returns early without any
				// notifications.
				if ((object)selectedDirectoryItem == (object)value)
				{
					return;
				}
				if (selectedDirectoryItem != null)
				{
					selectedDirectoryItem.IsSelected = false;
				}
				// SelectedDevice is assigned before selectedDirectoryItem changes, so anything
				// reacting to its notification still sees the previous SelectedItem; non-device
				// tree items clear the device selection.
				if (value is OrganizationItem)
				{
					SelectedDevice = value as OrganizationItem;
				}
				else
				{
					SelectedDevice = null;
				}
				selectedDirectoryItem = value;
				if (selectedDirectoryItem != null)
				{
					selectedDirectoryItem.IsSelected = true;
				}
				NotifyPropertyChanged(StringTable.Get(-1248925009));
				NotifyPropertyChanged(StringTable.Get(-1248956399));
			}
		}

		public OrganizationItem SelectedDevice
		{
			get
			{
				return selectedDeviceItem;
			}
			set
			{
				selectedDeviceItem = value;
				// Both access flags are reset before every assignment, so a previous device's
				// rights never carry over to a new selection.
				DeviceAccessButtonEnabled = false;
				VpnAccessButtonEnabled = false;
				if (selectedDeviceItem != null)
				{
					// The access button flags are set only when DeviceInfo is present. For a null
					// device or null DeviceInfo they stay off.
					if (selectedDeviceItem.DeviceInfo != null)
					{
						DeviceAccessButtonEnabled = selectedDeviceItem.DeviceInfo.IsAvailableForDesktop;
						VpnAccessButtonEnabled = selectedDeviceItem.DeviceInfo.IsAvailableForVPN;
						selectedDeviceItem.IsExpanded = true;
						selectedDeviceItem.IsSelected = true;
					}
				}
				// The update button is re-evaluated after every device change, including a change
				// to null, which goes to DisableUpdateButton.
				RefreshUpdateButtons();
				NotifyPropertyChanged(StringTable.Get(-1248970883));
			}
		}

		public void RefreshUpdateButtons()
		{
			// Update actions need a selected device, its DeviceInfo, and
			// IsAvailableForUpdateActions all present; if any is missing, the button is turned
			// off.
			if (selectedDeviceItem != null && selectedDeviceItem.DeviceInfo != null && selectedDeviceItem.DeviceInfo.IsAvailableForUpdateActions)
			{
				ApplyUpdateStatus(selectedDeviceItem.DeviceInfo.UpdateStatus);
			}
			else
			{
				DisableUpdateButton();
			}
		}

		public void ApplyUpdateStatus(UpdateStatus status)
		{
			// The button stays enabled for every status except Scheduled. Example: Scheduled sets
			// the display text and enabled=false, while an unlisted status leaves the display text
			// as it was but still enables the button.
			bool enabled = true;
			switch (status)
			{
				default:
					break;
				case UpdateStatus.ProductUpdateInProgress:
					UpdateButtonDisplay = StringTable.Get(-1248974794);
					break;
				case UpdateStatus.ProductUpdateAvailable:
				case UpdateStatus.ConfigurationUpdateAvailable:
					UpdateButtonDisplay = StringTable.Get(-1248923797);
					break;
				case UpdateStatus.Scheduled:
					UpdateButtonDisplay = StringTable.Get(-1248974794);
					enabled = false;
					break;
				case UpdateStatus.UpdateComplete:
					UpdateButtonDisplay = StringTable.Get(-1248974794);
					break;
			}
			UpdateButtonEnabled = enabled;
		}

		public void DisableUpdateButton()
		{
			UpdateButtonEnabled = false;
			UpdateButtonDisplay = StringTable.Get(-1248974794);
		}

		public ListCollectionView DeviceCollectionView
		{
			get
			{
				return deviceView;
			}
			set
			{
				deviceView = value;
				NotifyPropertyChanged(StringTable.Get(-1248954388));
			}
		}

		public bool DeviceAccessButtonEnabled
		{
			get
			{
				return deviceAccessEnabled;
			}
			set
			{
				// Unlike the counter properties, this setter and the button setters below raise a
				// notification on every assignment, even when the value is unchanged.
				deviceAccessEnabled = value;
				NotifyPropertyChanged(StringTable.Get(-1248972678));
			}
		}

		public bool VpnAccessButtonEnabled
		{
			get
			{
				return isConnecting;
			}
			set
			{
				isConnecting = value;
				NotifyPropertyChanged(StringTable.Get(-1248972710));
			}
		}

		public bool UpdateButtonEnabled
		{
			get
			{
				return isDisconnecting;
			}
			set
			{
				isDisconnecting = value;
				NotifyPropertyChanged(StringTable.Get(-1248972644));
			}
		}

		public string UpdateButtonDisplay
		{
			get
			{
				return serverOptionDefault;
			}
			set
			{
				serverOptionDefault = value;
				NotifyPropertyChanged(StringTable.Get(-1248972618));
			}
		}

		public int OnlineDeviceCount
		{
			get
			{
				return lastPortValue;
			}
			set
			{
				if (lastPortValue != value)
				{
					lastPortValue = value;
					NotifyPropertyChanged(StringTable.Get(-1248972528));
				}
			}
		}

		public int OfflineDeviceCount
		{
			get
			{
				return offlineCount;
			}
			set
			{
				if (offlineCount != value)
				{
					offlineCount = value;
					NotifyPropertyChanged(StringTable.Get(-1248972552));
				}
			}
		}

		public int TotalDeviceCount
		{
			get
			{
				return successPortValue;
			}
			set
			{
				if (successPortValue != value)
				{
					successPortValue = value;
					NotifyPropertyChanged(StringTable.Get(-1248972569));
				}
			}
		}

		public int LicensedDeviceCount
		{
			get
			{
				return forcePortValue;
			}
			set
			{
				if (forcePortValue != value)
				{
					forcePortValue = value;
					NotifyPropertyChanged(StringTable.Get(-1248972600));
				}
			}
		}

		public void RecountDevices()
		{
			int licensed = 0;
			int online = 0;
			int offline = 0;
			// Every item must have a non-null DeviceInfo, since each one is dereferenced. Example:
			// three devices, two online and one licensed, give online 2, offline 1, licensed 1,
			// total 3.
			foreach (OrganizationItem device in DeviceViewModel)
			{
				licensed += ((!device.DeviceInfo.HasSoftwareLicense) ? 0 : 1);
				online += ((!device.DeviceInfo.IsOnline) ? 0 : 1);
				offline += ((!device.DeviceInfo.IsOnline) ? 1 : 0);
			}
			LicensedDeviceCount = licensed;
			OnlineDeviceCount = online;
			OfflineDeviceCount = offline;
			// The total is read back through the properties just set, so it always equals the
			// number of devices; the licensed count is counted separately and is not part of it.
			TotalDeviceCount = OnlineDeviceCount + OfflineDeviceCount;
		}

		public DragHandler DirectoryDragHandler
		{
			get
			{
				if (dragHandler == null)
				{
					dragHandler = new DragHandler();
				}
				return dragHandler;
			}
		}

		public string UserName
		{
			get
			{
				return currentUserName;
			}
			set
			{
				if (currentUserName == value)
				{
					return;
				}
				currentUserName = value;
				// The value is put into the store but Save is not called here, so it reaches disk
				// only when something else saves the store.
				SettingsStore.GetInstance().Set(StringTable.Get(-1248932722), value);
				NotifyPropertyChanged(StringTable.Get(-1248932722));
			}
		}

		public string Domain
		{
			get
			{
				return domainName;
			}
			set
			{
				domainName = value;
				// Setting Domain also overwrites any pending text in DomainEdit; there is no
				// equality check, so every assignment writes the store and raises a notification.
				DomainEdit = value;
				SettingsStore.GetInstance().Set(StringTable.Get(-1248923687), value);
				NotifyPropertyChanged(StringTable.Get(-1248923687));
			}
		}

		public string DomainEdit
		{
			get
			{
				return domainEditText;
			}
			set
			{
				domainEditText = value;
				NotifyPropertyChanged(StringTable.Get(-1248954423));
			}
		}

		public string UserPassword
		{
			get
			{
				return passwordValue;
			}
			set
			{
				passwordValue = value;
				NotifyPropertyChanged(StringTable.Get(-1248954440));
			}
		}

		public int AccountID
		{
			get
			{
				return accountIdentifier;
			}
			set
			{
				// This setter raises no change notification, so bindings are not refreshed when
				// the value changes.
				accountIdentifier = value;
			}
		}

		public string ServerAddress
		{
			get
			{
				return serverAddressValue;
			}
			set
			{
				serverAddressValue = value;
				// Like Domain, this writes the store without calling Save and notifies on every
				// assignment.
				SettingsStore.GetInstance().Set(StringTable.Get(-1248942226), value);
				NotifyPropertyChanged(StringTable.Get(-1248942226));
			}
		}

		public string ServerAddress2
		{
			get
			{
				return secondaryServerAddress;
			}
			set
			{
				secondaryServerAddress = value;
				SettingsStore.GetInstance().Set(StringTable.Get(-1248942254), value);
				NotifyPropertyChanged(StringTable.Get(-1248942254));
			}
		}

		public string LastServerError
		{
			get
			{
				return serverErrorText;
			}
			set
			{
				serverErrorText = value;
				NotifyPropertyChanged(StringTable.Get(-1248954451));
			}
		}

		public string ServerConnectionStatusDisplay2
		{
			get
			{
				// A null error text is turned into an empty string, so the display never returns
				// null.
				if (!string.IsNullOrEmpty(LastServerError))
				{
					return LastServerError;
				}
				return string.Empty;
			}
		}
	}
}
