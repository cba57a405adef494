using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using DeviceViewModel = App.Firewall.DeviceViewModel;
using DirectoryGroup = App.Firewall.DeviceLeaf;
using DirectoryUser = App.Views.AccountTreeItem;
using FirewallPolicyItem = App.Firewall.FirewallRulesFolder;
using ITreeNode = TreeNodeViewModel;
using PushpinData = App.Pushpin;

namespace App.Views
{
    internal sealed partial class MainView : PageBase, INotifyPropertyChanged
    {
        private DirectoryItem.DeviceFilterFlags filterCriteria;
        private bool zoomOnNextUpdate = true;
        private bool isDevicePermissionExpanderExpanded;
        private bool isDeviceRemoteDesktopExpanderExpanded;
        private bool isDeviceFirewallExpanderExpanded;
        private bool isDeviceRoutingRulesExpanderExpanded;
        private bool isFolderPermissionExpanderExpanded;
        private bool isFolderFirewallExpanderExpanded;

        public MainView(DomainManager manager, MapViewModel geoViewModel)
        {
            DataContext = manager;
            InitializeComponent();
            GeoPanelGrid.DataContext = geoViewModel;
            GeoViewModel = geoViewModel;
            GeoViewModel.PropertyChanged += OnGeoViewModelPropertyChanged;
            RegisterKeyBindings();
            LoadExpanderState();
        }

        public void SelectNoLocation()
        {
            NoLocationRadio.IsChecked = true;
        }

        /// <summary>
        /// The hub resets the view when the session ends: the map's selected pin is dropped
        /// (ClearSelection) and the map goes back to showing no device's location (ClearDevices); the
        /// location search's reset does the same before it shows the map (mkd).
        /// </summary>
        public void ClearSelection() => GeoViewModel.ClearSelection();

        public void ClearDevices() => SelectNoLocation();

        public void mkd() => SelectNoLocation();

        public void SelectCurrentLocation()
        {
            if (CurrentLocationRadio.IsChecked != true)
            {
                CurrentLocationRadio.IsChecked = true;
                UpdateMapCenter();
            }
        }

        private void dje_zQYRNS3SZK934SPKDD7T2R_ejd(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrWhiteSpace(SearchField.Text) && filterCriteria == DirectoryItem.DeviceFilterFlags.None)
                {
                    ResetSearch();
                    return;
                }

                ApplyFilter(SearchField.Text, filterCriteria);
            }
        }

        private void ApplyFilter(string text, DirectoryItem.DeviceFilterFlags criteria)
        {
            if (string.IsNullOrWhiteSpace(text) && criteria == DirectoryItem.DeviceFilterFlags.None)
            {
                ResetSearch();
                return;
            }

            if (ShellApplication.Manager.DirectoryViewModel.Count > 0)
            {
                if (DirectoryTree.SelectedItem is DirectoryItem item)
                    item.IsSelected = false;
                ShellApplication.Manager.DirectoryViewModel[0].SetContent(text, criteria);
            }

            if (ShellApplication.Manager.DirectoryViewModel.Count > 0)
            {
                ShellApplication.Manager.DirectoryViewModel[0].ExpandAll();
            }
        }

        private void dje_zUNZD2K6DA93U75Z9Q7ATR_ejd(object sender, RoutedEventArgs e)
        {
            SearchField.Text = string.Empty;
            ResetSearch();
        }

        public void ResetSearch()
        {
            if (ShellApplication.Manager.DirectoryViewModel.Count > 0)
            {
                if (DirectoryTree.SelectedItem is DirectoryItem item)
                    item.IsSelected = false;
                ShellApplication.Manager.DirectoryViewModel[0].Clear();
                filterCriteria = DirectoryItem.DeviceFilterFlags.None;
                if (FilterTwoToggle.IsChecked.HasValue)
                {
                    if (FilterTwoToggle.IsChecked.Value)
                    {
                        FilterTwoToggle.IsChecked = false;
                    }
                }

                if (FilterOneToggle.IsChecked.HasValue)
                {
                    if (FilterOneToggle.IsChecked.Value)
                    {
                        FilterOneToggle.IsChecked = false;
                    }
                }

                SearchField.Text = string.Empty;
            }
        }

        private void dje_z8FTEQ978L63RDQGXP84H3_ejd(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SearchField.Text) && ShellApplication.Manager.DirectoryViewModel.Count > 0 && ShellApplication.Manager.DirectoryViewModel[0].HasContent())
            {
                ResetSearch();
            }
        }

        private static DependencyObject FindAncestor<T>(DependencyObject element)
        {
            while (element != null && element.GetType() != typeof(T))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return element;
        }

        private void OnTreePreviewRightMouseDown(object sender, MouseEventArgs e)
        {
            if (FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject) is TreeViewItem treeViewItem)
            {
                treeViewItem.IsSelected = true;
                e.Handled = true;
            }
        }

        private void OnShowStateClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DeviceViewModel device)
            {
                ShellApplication.shellWindow.statePanel.ShowDevices();
                Accounts.Passwords.SelectionAwareDataGrid grid = ShellApplication.shellWindow.statePanel.DevicesGrid;
                grid.SelectedItem = device;
                grid.ScrollIntoView(device);
                ShellApplication.shellWindow.NavigateTo(PageTarget.DeviceStatus);
            }
        }

        private void OnShowOnMapClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DeviceViewModel device)
            {
                ShellApplication.Manager.SelectedItem = device;
                CurrentLocationRadio.IsChecked = true;
            }
        }

        private void OnEditDeviceClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DeviceViewModel device)
            {
                ShellApplication.Manager.OpenEditor(device.ID, DirectoryObjectType.Machine);
            }
        }

        private void OnEditFolderClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is FirewallFolder folder)
            {
                ShellApplication.Manager.OpenEditor(folder.ID, DirectoryObjectType.Folder);
            }
        }

        private void OnEditUserClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DirectoryUser user)
            {
                ShellApplication.Manager.OpenEditor(user.ID, DirectoryObjectType.User);
            }
        }

        private void OnEditGroupClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DirectoryGroup group)
            {
                ShellApplication.Manager.OpenEditor(group.ID, DirectoryObjectType.Group);
            }
        }

        private void OnEditPolicyClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is FirewallPolicyItem policy)
            {
                ShellApplication.Manager.OpenEditor(policy.ID, DirectoryObjectType.FirewallPolicy);
            }
        }

        private void RegisterKeyBindings()
        {
            DirectoryTree.InputBindings.Add(new KeyBinding(new RelayCommand(DeleteSelected,
                    parameter => true
                ), new KeyGesture(Key.Delete))
            );
            DirectoryTree.InputBindings.Add(new KeyBinding(new RelayCommand(parameter =>
                    {
                        if (DirectoryTree.SelectedItem is DirectoryItem item)
                            item.RefreshCommand?.Execute(item.ID);
                    },
                    parameter => true
                ), new KeyGesture(Key.F5))
            );
            DirectoryTree.InputBindings.Add(new KeyBinding(new RelayCommand(RenameSelected,
                    parameter => true
                ), new KeyGesture(Key.F2))
            );
            DirectoryTree.InputBindings.Add(new KeyBinding(new RelayCommand(ConnectSelected,
                    parameter => true
                ), new KeyGesture(Key.Return))
            );
            DirectoryTree.InputBindings.Add(new KeyBinding(new RelayCommand(parameter =>
            {
                if (DirectoryTree.SelectedItem is FirewallPolicyItem policy)
                    policy.CopyCommand.Execute(null);
            },
                parameter => true
            ), new KeyGesture(Key.C, ModifierKeys.Control)));
            DirectoryTree.InputBindings.Add(new KeyBinding(new RelayCommand(PasteIntoSelected,
                parameter => true
            ), new KeyGesture(Key.V, ModifierKeys.Control)));
        }

        private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var treeView = sender as TreeView;
            var item = treeView.SelectedItem as DirectoryItem;
            ShellApplication.Manager.SelectedItem = item;
            if (item != null && item.Root() == item)
            {
                var container = treeView.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                FocusManager.SetFocusedElement(treeView, container);
            }
        }

        public MapViewModel GeoViewModel { get; private set; }

        private void OnPushpinMouseLeave(object sender, MouseEventArgs e)
        {
            PushpinInfoPanel.Visibility = Visibility.Collapsed;
        }

        private void OnChangePushpinLocationClick(object sender, RoutedEventArgs e)
        {
            if (GeoViewModel.ChangePushpinGeolocationCommand.CanExecute(null))
            {
                GeoViewModel.ChangePushpinGeolocationCommand.Execute(null);
            }
        }

        private void OnMapPanelRightClick(object sender, MouseButtonEventArgs e)
        {
            if (GeoViewModel.OnMapClick.CanExecute(null))
            {
                GeoViewModel.OnMapClick.Execute(null);
            }
        }

        private void UpdateMapCenter()
        {
            if (GeoViewModel.SelectedItem == null)
            {
                var watcher = new GeoCoordinateWatcher();
                watcher.Start();
                watcher.PositionChanged += (sender, e) =>
                {
                    if (!watcher.Position.Location.IsUnknown)
                    {
                        GeoMap.SetView(new Location(watcher.Position.Location.Latitude, watcher.Position.Location.Longitude), 8);
                        watcher.Stop();
                    }
                };
            }
            else
            {
                var loc = GeoViewModel.SelectedItem.DeviceInfo.DevLocation;
                if (loc != null && (loc.GetX() != 0 || loc.GetY() != 0))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GeoMap.Center = new Location(loc.GetX(), loc.GetY());
                        if (zoomOnNextUpdate)
                        {
                            GeoMap.ZoomLevel = 8;
                            zoomOnNextUpdate = false;
                        }
                    }));
                }
            }
        }

        public void SaveExpanderState()
        {
            var fElements = StringTable.GetString(739809767);
            if (IsFolderPermissionExpanderExpanded)
            {
                fElements = StringTable.GetString(739809767);
            }
            else if (IsFolderFirewallExpanderExpanded)
            {
                fElements = StringTable.GetString(739809775);
            }

            AppSettings.GetInstance().SetValue(StringTable.GetString(739827106), fElements);

            var dElements = StringTable.GetString(739809767);
            if (IsDeviceRemoteDesktopExpanderExpanded)
            {
                dElements = StringTable.GetString(739809767);
            }
            else if (IsDevicePermissionExpanderExpanded)
            {
                dElements = StringTable.GetString(739809775);
            }
            else if (IsDeviceFirewallExpanderExpanded)
            {
                dElements = StringTable.GetString(739827039);
            }
            else if (IsDeviceRoutingRulesExpanderExpanded)
            {
                dElements = StringTable.GetString(739827015);
            }

            AppSettings.GetInstance().SetValue(StringTable.GetString(739827023), dElements);
        }

        public void LoadExpanderState()
        {
            try
            {
                var fElements = AppSettings.GetInstance().GetValue(StringTable.GetString(739827106), StringTable.GetString(739809767));
                if (fElements == StringTable.GetString(739809767))
                {
                    IsFolderPermissionExpanderExpanded = true;
                }
                else if (fElements == StringTable.GetString(739809775))
                {
                    IsFolderFirewallExpanderExpanded = true;
                }
            }
            catch { }

            try
            {
                var dElements = AppSettings.GetInstance().GetValue(StringTable.GetString(739827023), StringTable.GetString(739809775));
                if (dElements == StringTable.GetString(739809767))
                {
                    IsDeviceRemoteDesktopExpanderExpanded = true;
                }
                else if (dElements == StringTable.GetString(739809775))
                {
                    IsDevicePermissionExpanderExpanded = true;
                }
                else if (dElements == StringTable.GetString(739827039))
                {
                    IsDeviceFirewallExpanderExpanded = true;
                }
                else if (dElements == StringTable.GetString(739827015))
                {
                    IsDeviceRoutingRulesExpanderExpanded = true;
                }
            }
            catch { }
        }

        private void CollectUsersAndGroups(FirewallFolder folder, out List<DirectoryUser> users, out List<DirectoryGroup> groups)
        {
            users = new List<DirectoryUser>();
            groups = new List<DirectoryGroup>();

            while (folder != null)
            {
                foreach (var node in folder.PolicyCategory.Children)
                {
                    if (node is DirectoryUser)
                    {
                        users.Add(node as DirectoryUser);
                    }
                }

                foreach (var node in folder.AssociationCategory.Children)
                {
                    if (node is DirectoryGroup)
                    {
                        groups.Add(node as DirectoryGroup);
                    }
                }

                folder = folder.ParentFolder;
            }
        }

        private List<DirectoryUser> CollectUsers(FirewallFolder folder)
        {
            var users = new List<DirectoryUser>();

            while (folder != null)
            {
                foreach (ITreeNode node in folder.PolicyCategory.Children)
                {
                    if (node is DirectoryUser)
                    {
                        users.Add(node as DirectoryUser);
                    }
                }

                folder = folder.ParentFolder;
            }

            return users;
        }

        private void OnFilterOneClick(object sender, RoutedEventArgs e)
        {
            if (FilterOneToggle.IsChecked.HasValue && FilterOneToggle.IsChecked.Value)
            {
                filterCriteria |= DirectoryItem.DeviceFilterFlags.Online;
            }
            else
            {
                filterCriteria ^= DirectoryItem.DeviceFilterFlags.Online;
            }

            ApplyFilter(SearchField.Text, filterCriteria);
        }

        private void OnFilterTwoClick(object sender, RoutedEventArgs e)
        {
            if (FilterTwoToggle.IsChecked.HasValue && FilterTwoToggle.IsChecked.Value)
            {
                filterCriteria |= DirectoryItem.DeviceFilterFlags.Unattended;
            }
            else
            {
                filterCriteria ^= DirectoryItem.DeviceFilterFlags.Unattended;
            }

            ApplyFilter(SearchField.Text, filterCriteria);
        }

        private void OnTreeItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((sender as TreeViewItem) is TreeViewItem treeViewItem)
            {
                if (treeViewItem.DataContext is DeviceViewModel device)
                {
                    device.BestConnectCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DirectoryItem item)
            {
                if (item is DeviceViewModel)
                {
                    ShellApplication.Manager.OpenEditor(item.ID, DirectoryObjectType.Machine);
                }
                else if (item is FirewallFolder)
                {
                    ShellApplication.Manager.OpenEditor(item.ID, DirectoryObjectType.Folder);
                }
                else if (item is DirectoryUser)
                {
                    ShellApplication.Manager.OpenEditor(item.ID, DirectoryObjectType.User);
                }
                else if (item is DirectoryGroup)
                {
                    ShellApplication.Manager.OpenEditor(item.ID, DirectoryObjectType.Group);
                }
                else if (item is FirewallPolicyItem)
                {
                    ShellApplication.Manager.OpenEditor(item.ID, DirectoryObjectType.FirewallPolicy);
                }
            }
        }

        private void OnRefreshClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DirectoryItem item)
            {
                item.OnRefresh();
            }
            else
            {
                ShellApplication.Manager.RefreshDirectory(0);
            }
        }

        private void OnAddUserClick(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DirectoryGroup group)
            {
                var users = CollectUsers(group.ParentFolder)
                    .Where(user => !user.IsAuthorizationManagedExternally)
                    .OrderBy(user => user.Name);

                var picker = new FolderPickerDialog();
                picker.Title = StringTable.GetString(739826904);
                picker.GetItemList().ItemsSource = users;
                picker.GetItemList().DisplayMemberPath = StringTable.GetString(739809185);
                picker.ShowDialog();

                if (picker.FinalResult == true)
                {
                    if (picker.GetItemList().SelectedItem is DirectoryUser user)
                    {
                        group.AddUserCommand.Execute(user.ID);
                    }
                }
            }

        }

        private void OnAddPermissionClick(object sender, RoutedEventArgs e)
        {
            DeviceViewModel device = null;
            FirewallFolder folder;
            if (DirectoryTree.SelectedItem is FirewallFolder selectedFolder)
            {
                folder = selectedFolder;
            }
            else if (DirectoryTree.SelectedItem is DeviceViewModel selectedDevice)
            {
                device = selectedDevice;
                folder = device.ParentFolder;
            }
            else
            {
                return;
            }

            folder = ShellApplication.Manager.DirectoryViewModel[0].FindDescendant<FirewallFolder>(folder.ID);
            if (folder == null)
            {
                return;
            }

            CollectUsersAndGroups(folder, out List<DirectoryUser> users, out List<DirectoryGroup> groups);
            var groupEntries = groups.Select(group => new App.Firewall.ViewItem { Name = group.Name, GroupID = group.ID, UserID = 0 })
                .OrderBy(entry => entry.Name);
            var userEntries = users.Select(user => new App.Firewall.ViewItem { Name = user.Name, GroupID = 0, UserID = user.ID })
                .Where(entry => entry.Name != ShellApplication.Manager.UserName)
                .OrderBy(entry => entry.Name);

            var picker = new FolderPickerDialog();
            picker.Title = "Select Computer";
            picker.GetItemList().ItemsSource = groupEntries.Union(userEntries).ToList();
            picker.GetItemList().DisplayMemberPath = StringTable.GetString(739809185);
            picker.ShowDialog();

            if (picker.FinalResult == true)
            {
                if (device != null)
                {
                    device.AddPermissionCommand.Execute(picker.GetItemList().SelectedItem);
                    return;
                }

                folder.AddPermissionCommand.Execute(picker.GetItemList().SelectedItem);
            }
        }

        private void OnMapMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Map map)
            {
                map.Focus();
            }
        }

        public bool IsDevicePermissionExpanderExpanded
        {
            get
            {
                return isDevicePermissionExpanderExpanded;
            }
            set
            {
                if (value != isDevicePermissionExpanderExpanded)
                {
                    isDevicePermissionExpanderExpanded = value;
                    RaisePropertyChanged(StringTable.GetString(739826891));
                    if (value)
                    {
                        IsFolderPermissionExpanderExpanded = true;
                        IsDeviceRemoteDesktopExpanderExpanded = false;
                        IsDeviceFirewallExpanderExpanded = false;
                        IsDeviceRoutingRulesExpanderExpanded = false;
                    }
                }
            }
        }

        public bool IsDeviceRemoteDesktopExpanderExpanded
        {
            get
            {
                return isDeviceRemoteDesktopExpanderExpanded;
            }
            set
            {
                if (value != isDeviceRemoteDesktopExpanderExpanded)
                {
                    isDeviceRemoteDesktopExpanderExpanded = value;
                    RaisePropertyChanged(StringTable.GetString(739826832));
                    if (value)
                    {
                        IsDevicePermissionExpanderExpanded = false;
                        IsDeviceFirewallExpanderExpanded = false;
                        IsDeviceRoutingRulesExpanderExpanded = false;
                    }
                }
            }
        }

        public bool IsDeviceFirewallExpanderExpanded
        {
            get
            {
                return isDeviceFirewallExpanderExpanded;
            }
            set
            {
                if (value != isDeviceFirewallExpanderExpanded)
                {
                    isDeviceFirewallExpanderExpanded = value;
                    RaisePropertyChanged(StringTable.GetString(739826876));
                    if (value)
                    {
                        IsFolderFirewallExpanderExpanded = true;
                        IsDevicePermissionExpanderExpanded = false;
                        IsDeviceRemoteDesktopExpanderExpanded = false;
                        IsDeviceRoutingRulesExpanderExpanded = false;
                    }
                }
            }
        }

        public bool IsDeviceRoutingRulesExpanderExpanded
        {
            get
            {
                return isDeviceRoutingRulesExpanderExpanded;
            }
            set
            {
                if (value != isDeviceRoutingRulesExpanderExpanded)
                {
                    isDeviceRoutingRulesExpanderExpanded = value;
                    RaisePropertyChanged(StringTable.GetString(739826759));
                    if (value)
                    {
                        IsDevicePermissionExpanderExpanded = false;
                        IsDeviceFirewallExpanderExpanded = false;
                        IsDeviceRemoteDesktopExpanderExpanded = false;
                    }
                }
            }
        }

        public bool IsFolderPermissionExpanderExpanded
        {
            get
            {
                return isFolderPermissionExpanderExpanded;
            }
            set
            {
                if (isFolderPermissionExpanderExpanded != value)
                {
                    isFolderPermissionExpanderExpanded = value;
                    RaisePropertyChanged(StringTable.GetString(739826706));
                    if (value)
                    {
                        IsDevicePermissionExpanderExpanded = true;
                        IsFolderFirewallExpanderExpanded = false;
                    }
                }
            }
        }

        public bool IsFolderFirewallExpanderExpanded
        {
            get
            {
                return isFolderFirewallExpanderExpanded;
            }
            set
            {
                if (isFolderFirewallExpanderExpanded != value)
                {
                    isFolderFirewallExpanderExpanded = value;
                    RaisePropertyChanged(StringTable.GetString(739826747));
                    if (value)
                    {
                        IsDeviceFirewallExpanderExpanded = true;
                        IsFolderPermissionExpanderExpanded = false;
                    }
                }
            }
        }

        private void OnDevicePermissionExpanderInitialized(object sender, EventArgs e)
        {
            var expander = (Expander)sender;
            var binding = new Binding(StringTable.GetString(739826891));
            binding.Source = this;
            expander.SetBinding(Expander.IsExpandedProperty, binding);
        }

        private void OnDeviceRoutingRulesExpanderInitialized(object sender, EventArgs e)
        {
            var expander = (Expander)sender;
            var binding = new Binding(StringTable.GetString(739826759));
            binding.Source = this;
            expander.SetBinding(Expander.IsExpandedProperty, binding);
        }

        private void OnFolderFirewallExpanderInitialized(object sender, EventArgs e)
        {
            var expander = (Expander)sender;
            var binding = new Binding(StringTable.GetString(739826747));
            binding.Source = this;
            expander.SetBinding(Expander.IsExpandedProperty, binding);
        }

        private void OnDeviceFirewallExpanderInitialized(object sender, EventArgs e)
        {
            var expander = (Expander)sender;
            var binding = new Binding(StringTable.GetString(739826876));
            binding.Source = this;
            expander.SetBinding(Expander.IsExpandedProperty, binding);
        }

        private void OnDeviceRemoteDesktopExpanderInitialized(object sender, EventArgs e)
        {
            var expander = (Expander)sender;
            var binding = new Binding(StringTable.GetString(739826832));
            binding.Source = this;
            expander.SetBinding(Expander.IsExpandedProperty, binding);
        }

        private void OnFolderPermissionExpanderInitialized(object sender, EventArgs e)
        {
            var expander = (Expander)sender;
            var binding = new Binding(StringTable.GetString(739826706));
            binding.Source = this;
            expander.SetBinding(Expander.IsExpandedProperty, binding);
        }

        private void OnCurrentLocationChecked(object sender, RoutedEventArgs e)
        {
            if (GeoViewModel.GeolocationDataUpdatedOnce)
            {
                UpdateMapCenter();
            }
            else
            {
                ShellApplication.Manager.UpdateGeolocation();
            }
        }

        private void OnPushpinMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                MapLayer.SetPosition(PushpinInfoPanel, MapLayer.GetPosition(element));
                MapLayer.SetPositionOffset(PushpinInfoPanel, new Point(20, -20));
                var device = (PushpinData)element.Tag;
                PushpinNameText.Text = device.Name;
                PushpinIspText.Text = StringTable.GetString(739827126) + device.ISP;
                PushpinInfoPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>The device's notes box: what was typed goes to the server when the box is left.</summary>
        private void OnNotesLostFocus(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DeviceViewModel device)
            {
                device.SaveNotes();
            }
        }

        private void OnAssistanceExpirationChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DeviceViewModel device)
            {
                device.RequestAssistanceExpirationDateCommand.Execute(null);
            }
        }

        /// <summary>The user's two password boxes (a password box has no binding): the second is the confirmation.</summary>
        private void OnUserPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DirectoryTree.SelectedItem is DirectoryUser user && sender is PasswordBox box)
            {
                if (box.Tag == null)
                    user.Password = box.Password;
                else
                    user.ConfirmPassword = box.Password;
            }
        }

        private void OnGeoViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == StringTable.GetString(739827650))
            {
                if (GeoViewModel.GeolocationDataUpdatedOnce)
                {
                    UpdateMapCenter();
                }
            }
            else if (propertyName == StringTable.GetString(739827683))
            {
                if (NoLocationRadio.IsChecked == true)
                    zoomOnNextUpdate = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnFilterTwoVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (FilterTwoToggle.IsChecked.HasValue)
            {
                if (FilterTwoToggle.IsChecked.Value)
                {
                    if ((sender as ToggleButton).Visibility == Visibility.Collapsed)
                    {
                        FilterTwoToggle.IsChecked = false;
                        filterCriteria ^= DirectoryItem.DeviceFilterFlags.Unattended;
                        ApplyFilter(SearchField.Text, filterCriteria);
                    }
                }
            }
        }

        private void DeleteSelected(object parameter)
        {
            if (DirectoryTree.SelectedItem is DirectoryItem item)
            {
                item.DeleteCommand?.Execute(item.ID);
            }
        }

        private void RenameSelected(object parameter)
        {
            if (DirectoryTree.SelectedItem is DirectoryItem item)
            {
                item.RenameCommand?.Execute(item.ID);
            }
        }

        private void ConnectSelected(object parameter)
        {
            if (DirectoryTree.SelectedItem is DeviceViewModel device)
            {
                device.BestConnectCommand.Execute(null);
            }
        }

        private void PasteIntoSelected(object parameter)
        {
            if (DirectoryTree.SelectedItem is FirewallFolder folder)
            {
                folder.PasteCommand.Execute(null);
            }
        }
    }
}
