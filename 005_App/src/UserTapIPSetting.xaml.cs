using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using App;

/// <summary>
/// Keeps the device's semicolon-separated UserTapIP and UserTapMask strings and the UserTapIPs list
/// in step; entry i of the list pairs item i of each string.
/// </summary>
sealed class TapAddressViewModel : INotifyPropertyChanged
{
    private Device _device;
    private UserTapEntry _selectedUserTapIP;
    private ObservableCollection<UserTapEntry> _userTapIPs = new ObservableCollection<UserTapEntry>();

    private string _currentUserTapIP = string.Empty;
    private string _currentUserTapMask = string.Empty;
    private RelayCommand _addUserTapIPCommand;
    private RelayCommand _removeUserTapIPCommand;

    public TapAddressViewModel(Device device)
    {
        this._device = device;
        // The list is rebuilt from the device strings whenever either one changes, so the add and
        // remove commands only write the strings and never touch the list directly.
        this._device.vpnInitiator.PropertyChanged += OnDevicePropertyChanged;
        UpdateUserTapIPs();
    }

    private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Device.vpnInitiator.UserTapIP) || e.PropertyName == nameof(Device.vpnInitiator.UserTapMask))
        {
            UpdateUserTapIPs();
        }
    }

    private void UpdateUserTapIPs()
    {
        // A null string leaves the list as it stands instead of clearing it.
        if (Device.vpnInitiator.UserTapIP == null || Device.vpnInitiator.UserTapMask == null)
        {
            return;
        }

        var userTapIPs = Device.vpnInitiator.UserTapIP.Split(';');
        var userTapMasks = Device.vpnInitiator.UserTapMask.Split(';');

        // Mismatched counts, such as "a;b" with "m", leave the list unchanged because the items
        // could not be paired by index.
        if (userTapIPs.Length != userTapMasks.Length)
        {
            return;
        }

        UserTapIPs.Clear();
        OnPropertyChanged("UserTapIPMaskPairs");

        // Split on an empty string gives one empty item, so this check stops that from becoming a
        // blank entry; the list is already cleared at this point.
        if (string.IsNullOrWhiteSpace(Device.vpnInitiator.UserTapIP) ||
            string.IsNullOrWhiteSpace(Device.vpnInitiator.UserTapMask))
        {
            return;
        }

        for (int i = 0; i < userTapIPs.Length; i++)
        {
            UserTapIPs.Add(new UserTapEntry(userTapIPs[i], userTapMasks[i]));
        }
        OnPropertyChanged("UserTapIPMaskPairs");
    }

    public Device Device => _device;

    public ObservableCollection<UserTapEntry> UserTapIPs => _userTapIPs;

    // 当前选中的 UserTapIP
    public UserTapEntry SelectedUserTapIP
    {
        get => _selectedUserTapIP;
        set
        {
            if (_selectedUserTapIP != value)
            {
                _selectedUserTapIP = value;
                OnPropertyChanged(nameof(SelectedUserTapIP));
            }
        }
    }

    // 添加 UserTapIP 命令
    public ICommand AddUserTapIPCommand => _addUserTapIPCommand ?? (_addUserTapIPCommand = new RelayCommand(_ =>
    {
        if (!IsCurrentUserTapIPMaskPairValid) return;
        // With TAP equal to 1, at most one address is allowed.
        if (Device.TAP == 1 && UserTapIPs.Count > 0)
        {
            MessageBoxes.ShowWithIcon(Resource.MessageBox_AddSuccess, ShellApplication.AppTitle, MessageBoxImage.Hand, false);
            return;
        }
        if (!SupportMultipleUserTapIPs && UserTapIPs.Count > 0)
        {
            MessageBoxes.ShowWithIcon(Resource.MessageBox_AddUserTapIPTooMuch, ShellApplication.AppTitle, MessageBoxImage.Hand, false);
            return;
        }
        // Both strings are appended in the same step so that their indexes stay aligned; each
        // assignment can trigger a rebuild through OnDevicePropertyChanged.
        Device.vpnInitiator.UserTapIP = StringListHelpers.AppendItem(Device.vpnInitiator.UserTapIP, CurrentUserTapIP);
        Device.vpnInitiator.UserTapMask = StringListHelpers.AppendItem(Device.vpnInitiator.UserTapMask, CurrentUserTapMask);
        CurrentUserTapIP = string.Empty;
        CurrentUserTapMask = string.Empty;
    }, _ => true));

    // 删除 UserTapIP 命令
    public ICommand RemoveUserTapIPCommand => _removeUserTapIPCommand ?? (_removeUserTapIPCommand = new RelayCommand(_ =>
    {
        if (SelectedUserTapIP == null) return;
        // The index in the list equals the item's position in both strings, because the list is
        // built by splitting them in order.
        int index = UserTapIPs.IndexOf(SelectedUserTapIP);
        if (index < 0)
        {
            return;
        }
        Device.vpnInitiator.UserTapIP = StringListHelpers.RemoveItemAt(Device.vpnInitiator.UserTapIP, index);
        Device.vpnInitiator.UserTapMask = StringListHelpers.RemoveItemAt(Device.vpnInitiator.UserTapMask, index);
    }, _ => true));

    // 当前的 UserTapIP 和 UserTapMask
    public string CurrentUserTapIP
    {
        get => _currentUserTapIP;
        set
        {
            if (_currentUserTapIP != value)
            {
                _currentUserTapIP = value;
                OnPropertyChanged(nameof(CurrentUserTapIP));
                // The validity flag depends on both inputs, so it is raised again whenever either
                // one changes.
                OnPropertyChanged(nameof(IsCurrentUserTapIPMaskPairValid));
            }
        }
    }

    public string CurrentUserTapMask
    {
        get => _currentUserTapMask;
        set
        {
            if (_currentUserTapMask != value)
            {
                _currentUserTapMask = value;
                OnPropertyChanged(nameof(CurrentUserTapMask));
                OnPropertyChanged(nameof(IsCurrentUserTapIPMaskPairValid));
            }
        }
    }

    /// <summary>
    /// 当前的 UserTapIP 和 UserTapMask 是否有效
    /// </summary>
    public bool IsCurrentUserTapIPMaskPairValid
    {
        get
        {
            if (!AddressMatcher.IsValidIPAddress(CurrentUserTapIP))
            {
                return false;
            }
            // The mask goes through the same IP address check as the address, so any valid address
            // text passes as a mask.
            if (!AddressMatcher.IsValidIPAddress(CurrentUserTapMask))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary> 是否支持设置多个 UserTap 地址 </summary>
    public bool SupportMultipleUserTapIPs =>
        Device == null ? false : Device.SupportMultipleUserTapIPs;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public sealed class UserTapEntry
    {
        private string _userTapIP;
        private string _userTapMask;

        /// <summary>
        /// Holds one address and mask pair; it cannot change after it is built.
        /// </summary>
        public UserTapEntry(string userTapIP, string userTapMask)
        {
            SetIp(userTapIP);
            SetMask(userTapMask);
        }

        public string GetIp() => _userTapIP;

        private void SetIp(string value) => _userTapIP = value;

        public string GetMask() => _userTapMask;

        private void SetMask(string value) => _userTapMask = value;

        public string Display => $"{_userTapIP}/{_userTapMask}";
    }
}
