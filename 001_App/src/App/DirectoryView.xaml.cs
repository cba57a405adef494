using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MapLocation = Microsoft.Maps.MapControl.WPF.Location;

namespace App
{
    /// <summary>
    /// Interaction logic for DirectoryView.xaml
    /// </summary>
    internal sealed partial class DirectoryView : ViewBase, INotifyPropertyChanged
    {
        private ManagedItemBase.FilterFlags filterFlags;
        private bool zoomOnNextCenter = true;
        public DirectoryView(ServerMessageHandler DataContext, MapViewModel GeoViewModel)
        {
            this.DataContext = DataContext;
            InitializeComponent();
            TreeHostGrid.DataContext = GeoViewModel;
            this.GeoViewModel = GeoViewModel;
            GeoViewModel.PropertyChanged += new PropertyChangedEventHandler(delegate (object sender, PropertyChangedEventArgs e)
            {
                string tmpPropName = e.PropertyName;
                if (tmpPropName == "DeviceInfo")
                {
                    if (GeoViewModel.GeolocationDataUpdatedOnce)
                        UpdateGetLocation();
                }
                else if (tmpPropName == "GeolocationDataUpdatedOnce")
                {
                    if (DefaultRadio.IsChecked.GetValueOrDefault(false))
                        zoomOnNextCenter = true;
                }
            });
            SetKeyBindings();
            RestoreExpanderState();
        }
        public void CheckDefaultRadio()
        {
            DefaultRadio.IsChecked = true;
        }
        public void EnsureLocationChecked()
        {
            if (!LocationRadio.IsChecked.GetValueOrDefault(false))
            {
                LocationRadio.IsChecked = true;
                UpdateGetLocation();
            }
        }
        private void txtFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrWhiteSpace(ItemSearchBox.Text) && filterFlags == 0)
                    ResetSearch();
                else
                    FilterChanged(ItemSearchBox.Text, filterFlags);
            }
        }
        private void FilterChanged(string pFilterText, ManagedItemBase.FilterFlags pFilterType)
        {
            if (string.IsNullOrWhiteSpace(pFilterText) && pFilterType == 0)
                ResetSearch();
            else
            {
                if (ControlCenterApp.Manager.DirectoryViewModel.Count > 0)
                {
                    ManagedItemBase tmpSelected = ObjectTree.SelectedItem as ManagedItemBase;
                    if (tmpSelected != null)
                        tmpSelected.IsSelected = false;
                    ControlCenterApp.Manager.DirectoryViewModel[0].iai(pFilterText, pFilterType);
                }
                if (ControlCenterApp.Manager.DirectoryViewModel.Count > 0)
                    ControlCenterApp.Manager.DirectoryViewModel[0].ian();
            }
        }
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            ItemSearchBox.Text = string.Empty;
            ResetSearch();
        }
        public void ResetSearch()
        {
            if (ControlCenterApp.Manager.DirectoryViewModel.Count > 0)
            {
                ManagedItemBase tmpSelected = ObjectTree.SelectedItem as ManagedItemBase;
                if (tmpSelected != null)
                    tmpSelected.IsSelected = false;
                ControlCenterApp.Manager.DirectoryViewModel[0].iaj();
                filterFlags = 0;
                if (FirewallFilterToggle.IsChecked.HasValue)
                {
                    if (FirewallFilterToggle.IsChecked.Value)
                        FirewallFilterToggle.IsChecked = false;
                }
                if (PermissionFilterToggle.IsChecked.HasValue)
                {
                    if (PermissionFilterToggle.IsChecked.Value)
                        PermissionFilterToggle.IsChecked = false;
                }
                ItemSearchBox.Text = string.Empty;
            }
        }
        private void btnClearFilter_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ItemSearchBox.Text) && ControlCenterApp.Manager.DirectoryViewModel.Count > 0
                && ControlCenterApp.Manager.DirectoryViewModel[0].iak())
                ResetSearch();
        }
        private void FirewallFilterToggle_Click(object sender, RoutedEventArgs e)
        {
            if (FirewallFilterToggle.IsChecked.HasValue && FirewallFilterToggle.IsChecked.Value)
                filterFlags |= ManagedItemBase.FilterFlags.Firewall;
            else
                filterFlags ^= ManagedItemBase.FilterFlags.Firewall;
            FilterChanged(ItemSearchBox.Text, filterFlags);
        }
        private void FirewallFilterToggle_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (FirewallFilterToggle.IsChecked.HasValue && FirewallFilterToggle.IsChecked.Value)
            {
                if ((sender as ToggleButton).Visibility == Visibility.Collapsed)
                {
                    FirewallFilterToggle.IsChecked = false;
                    filterFlags ^= ManagedItemBase.FilterFlags.Firewall;
                    FilterChanged(ItemSearchBox.Text, filterFlags);
                }
            }
        }
        private void PermissionFilterToggle_Click(object sender, RoutedEventArgs e)
        {
            if (PermissionFilterToggle.IsChecked.HasValue && PermissionFilterToggle.IsChecked.Value)
                filterFlags |= ManagedItemBase.FilterFlags.Permission;
            else
                filterFlags ^= ManagedItemBase.FilterFlags.Permission;
            FilterChanged(ItemSearchBox.Text, filterFlags);
        }
        private void LocationRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (!GeoViewModel.GeolocationDataUpdatedOnce)
            {
                ControlCenterApp.Manager.loq();
                return;
            }
            UpdateGetLocation();
        }
        private static DependencyObject FindAncestor<T>(DependencyObject current)
        {
            while (current != null && current.GetType() != typeof(T))
                current = VisualTreeHelper.GetParent(current);
            return current;
        }
        private void treeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = true;
                e.Handled = true;
            }
        }
        private void ObjectTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ServerMessageHandler tmpManager = ControlCenterApp.Manager;
            TreeView tmpTree = sender as TreeView;
            ManagedItemBase tmpItem = tmpTree.SelectedItem as ManagedItemBase;
            tmpManager.SelectedItem = tmpItem;
            if (tmpItem == null || !ReferenceEquals(tmpItem.ial(), tmpItem))
                return;
            TreeViewItem tmpContainer = tmpTree.ItemContainerGenerator.ContainerFromItem(tmpItem) as TreeViewItem;
            FocusManager.SetFocusedElement(tmpTree, tmpContainer);
        }
        private void pickCompGroup_Click(object sender, RoutedEventArgs e)
        {
            dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd tmpSelectedItem = ObjectTree.SelectedItem as dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd;
            if (tmpSelectedItem == null)
                return;
            ControlCenterApp.Manager.lpc(tmpSelectedItem.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.Folder);
        }
        private void pickUserGroup_Click(object sender, RoutedEventArgs e)
        {
            dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd tmpSelectedItem = ObjectTree.SelectedItem as dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd;
            if (tmpSelectedItem == null)
                return;
            ControlCenterApp.Manager.lpc(tmpSelectedItem.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.User);
        }
        private void pickGroup_Click(object sender, RoutedEventArgs e)
        {
            dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd tmpSelectedItem = ObjectTree.SelectedItem as dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd;
            if (tmpSelectedItem == null)
                return;
            ControlCenterApp.Manager.lpc(tmpSelectedItem.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.Group);
        }
        private void pickFirewallPolicyThen_Click(object sender, RoutedEventArgs e)
        {
            DeviceNode tmpSelectedItem = ObjectTree.SelectedItem as DeviceNode;
            if (tmpSelectedItem == null)
                return;
            ControlCenterApp.Manager.lpc(tmpSelectedItem.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.FirewallPolicy);
        }
        private void SetKeyBindings()
        {
            InputBindingCollection tmpInputBindingCollection = ObjectTree.InputBindings;
            tmpInputBindingCollection.Add(new KeyBinding(new RelayCommand(delegate (object param)
                {
                    object tmpObj = ObjectTree.SelectedItem;
                    if (tmpObj is ManagedItemBase tmpNodeItem)
                    {
                        if (tmpNodeItem.DeleteCommand != null)
                            tmpNodeItem.DeleteCommand.Execute(tmpNodeItem.ID);
                    }
                }, param => true), new KeyGesture(Key.Delete)));
            tmpInputBindingCollection.Add(new KeyBinding(new RelayCommand(delegate (object param)
                {
                    object tmpObj = ObjectTree.SelectedItem;
                    if (tmpObj is ManagedItemBase tmpNodeItem)
                    {
                        if (tmpNodeItem.RefreshCommand != null)
                            tmpNodeItem.RefreshCommand.Execute(tmpNodeItem.ID);
                    }
                }, param => true), new KeyGesture(Key.F5)));
            tmpInputBindingCollection.Add(new KeyBinding(new RelayCommand(delegate (object param)
                {
                    object tmpObj = ObjectTree.SelectedItem;
                    if (tmpObj is ManagedItemBase)
                    {
                        ManagedItemBase tmpNodeItem = tmpObj as ManagedItemBase;
                        if (tmpNodeItem.RenameCommand != null)
                            tmpNodeItem.RenameCommand.Execute(tmpNodeItem.ID);
                    }
                }, param => true), new KeyGesture(Key.F2)));
            tmpInputBindingCollection.Add(new KeyBinding(new RelayCommand(delegate (object param)
                {
                    object tmpObj = ObjectTree.SelectedItem;
                    if (tmpObj is dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd)
                    {
                        (tmpObj as dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd).BestConnectCommand.Execute(null);
                    }
                }, param => true), new KeyGesture(Key.Enter)));
            ObjectTree.InputBindings.Add(new KeyBinding(new RelayCommand(delegate (object param)
            {
                object tmpObj = ObjectTree.SelectedItem;
                if (tmpObj is DeviceNode)
                {
                    (tmpObj as DeviceNode).CopyCommand.Execute(null);
                }
            }, param => true), new KeyGesture(Key.C, ModifierKeys.Control)));
            ObjectTree.InputBindings.Add(new KeyBinding(new RelayCommand(delegate (object param)
            {
                object tmpObj = ObjectTree.SelectedItem;
                if (tmpObj is dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd)
                {
                    (tmpObj as dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd).PasteCommand.Execute(null);
                }
            }, param => true), new KeyGesture(Key.V, ModifierKeys.Control)));
        }
        public MapViewModel GeoViewModel { get; private set; }
        private void btnPushpin_Click(object sender, RoutedEventArgs e)
        {
            if (GeoViewModel.ChangePushpinGeolocationCommand.CanExecute(null))
                GeoViewModel.ChangePushpinGeolocationCommand.Execute(null);

        }
        private void map_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GeoViewModel.OnMapClick.CanExecute(null))
                GeoViewModel.OnMapClick.Execute(null);
        }
        private void GeoMap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Map tmpMap = sender as Map;
            if (tmpMap != null)
                tmpMap.Focus();
        }
        private void Pushpin_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement tmpElement = sender as FrameworkElement;
            MapLayer.SetPosition(PushpinInfoPanel, MapLayer.GetPosition(tmpElement));
            MapLayer.SetPositionOffset(PushpinInfoPanel, new Point(20, -20));
            Pushpin tmpInfo = (Pushpin)tmpElement.Tag;
            InfoNameText.Text = tmpInfo.Name;
            InfoIspText.Text = "ISP: " + tmpInfo.ISP;
            PushpinInfoPanel.Visibility = Visibility.Visible;
        }
        private void Pushpin_MouseLeave(object sender, MouseEventArgs e)
        {
            PushpinInfoPanel.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Centers the map on the selected device, or on the user's own location when no device is selected
        /// </summary>
        private void UpdateGetLocation()
        {
            if (GeoViewModel.SelectedItem == null)
            {
                System.Device.Location.GeoCoordinateWatcher watcher;
                watcher = new System.Device.Location.GeoCoordinateWatcher(System.Device.Location.GeoPositionAccuracy.Default);
                watcher.Start();

                watcher.PositionChanged += (sender, args) =>
                {
                    if (watcher.Position.Location.IsUnknown
                        == false)
                    {
                        GeoMap.SetView(new MapLocation(watcher.Position.Location.Latitude, watcher.Position.Location.Longitude), 8);
                        watcher.Stop();
                    }
                };
                return;
            }
            GeoLocation tmpGeoCoordinate = GeoViewModel.SelectedItem.DeviceInfo.DevLocation;
            if (tmpGeoCoordinate != null)
            {
                if (tmpGeoCoordinate.glt() != 0 || tmpGeoCoordinate.glv() != 0)
                {
                    GeoMap.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        GeoMap.Center = new MapLocation(tmpGeoCoordinate.glt(), tmpGeoCoordinate.glv());
                        if (zoomOnNextCenter)
                        {
                            GeoMap.ZoomLevel = (double)8;
                            zoomOnNextCenter = false;
                        }
                    }));
                }
            }
        }
        public void SaveExpanderState()
        {
            string tmpPolicy = "Folder Permissions";
            if (IsFolderPermissionExpanderExpanded)
                tmpPolicy = "Folder Permissions";
            else if (IsFolderFirewallExpanderExpanded)
                tmpPolicy = "Folder Firewall";
            AppSettings.biu().bjf("LastExpandedPolicy", tmpPolicy);
            string tmpDevPolicy = "Device Permissions";
            if (IsDeviceRemoteDesktopExpanderExpanded)
                tmpDevPolicy = "Device Permissions";
            else if (IsDevicePermissionExpanderExpanded)
                tmpDevPolicy = "Device Remote Desktop";
            else if (IsDeviceFirewallExpanderExpanded)
                tmpDevPolicy = "Device Firewall";
            else if (IsDeviceRoutingRulesExpanderExpanded)
                tmpDevPolicy = "Device Routing Rules";
            AppSettings.biu().bjf("LastExpandedDevicePolicy", tmpDevPolicy);
        }
        public void RestoreExpanderState()
        {
            try
            {
                string tmpPolicy = AppSettings.biu().bje("LastExpandedPolicy", "Folder Permissions");
                if (tmpPolicy == "Folder Permissions")
                    IsFolderPermissionExpanderExpanded = true;
                else if (tmpPolicy == "Folder Firewall")
                    IsFolderFirewallExpanderExpanded = true;
            }
            catch { }
            try
            {
                string tmpPolicy = AppSettings.biu().bje("LastExpandedDevicePolicy", "Device Permissions");
                if (tmpPolicy == "Device Permissions")
                    IsDeviceRemoteDesktopExpanderExpanded = true;
                else if (tmpPolicy == "Device Remote Desktop")
                    IsDevicePermissionExpanderExpanded = true;
                else if (tmpPolicy == "Device Firewall")
                    IsDeviceFirewallExpanderExpanded = true;
                else if (tmpPolicy == "Device Routing Rules")
                    IsDeviceRoutingRulesExpanderExpanded = true;
            }
            catch { }
        }
        private void AddFolderDeviceQueryFromSelectedFolder(dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd pFolder,
            out List<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd> pDeviceQueryList, out List<dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd> pFolderQueryList)
        {
            pDeviceQueryList = new List<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd>();
            pFolderQueryList = new List<dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd>();
            while (pFolder != null)
            {
                foreach (DirectoryChild tmpNodeNode in pFolder.mjn.Children)
                {
                    if (tmpNodeNode is dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd)
                        pDeviceQueryList.Add(tmpNodeNode as dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd);
                }
                foreach (DirectoryChild tmpNodeNode in pFolder.mjo.Children)
                {
                    if (tmpNodeNode is dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd)
                        pFolderQueryList.Add(tmpNodeNode as dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd);
                }
                pFolder = pFolder.ParentFolder;
            }
        }
        private List<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd> AddDeviceQueryFromSelectedFolder(dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd pFoId)
        {
            List<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd> tmpDeviceQueryList = new List<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd>();
            while (pFoId != null)
            {
                foreach (DirectoryChild tmpNodeNode in pFoId.mjn.Children)
                {
                    if (tmpNodeNode is dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd)
                        tmpDeviceQueryList.Add(tmpNodeNode as dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd);
                }
                pFoId = pFoId.ParentFolder;
            }
            return tmpDeviceQueryList;
        }
        private void AddPermissionUsingFolder_Click(object sender, RoutedEventArgs e)
        {
            object tmpObj = ObjectTree.SelectedItem;
            dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd tmpDevice = null;
            dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd tmpFolder;
            if (tmpObj is dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd)
            {
                tmpFolder = tmpObj as dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd;
            }
            else if (tmpObj is dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd)
            {
                tmpDevice = tmpObj as dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd;
                tmpFolder = tmpDevice.ParentFolder;
            }
            else return;
            tmpFolder = ControlCenterApp.Manager.DirectoryViewModel[0].hcj<dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd>(tmpFolder.ID);
            if (tmpFolder == null)
                return;
            List<dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd> tmpGroupList = null;
            List<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd> tmpUserList = null;
            AddFolderDeviceQueryFromSelectedFolder(tmpFolder, out tmpUserList, out tmpGroupList);
            IOrderedEnumerable<TreeNodeView> tmpGroupNodes = tmpGroupList.Select(tmpGroup =>
            {
                TreeNodeView tmpNode = new TreeNodeView();
                tmpNode.Name = tmpGroup.Name;
                tmpNode.fnb(tmpGroup.ID);
                tmpNode.fmz(0);
                return tmpNode;
            }).OrderBy(tmpNode => tmpNode.Name);
            IOrderedEnumerable<TreeNodeView> tmpUserNodes = tmpUserList.Select(tmpUser =>
            {
                TreeNodeView tmpNode = new TreeNodeView();
                tmpNode.Name = tmpUser.Name;
                tmpNode.fnb(0);
                tmpNode.fmz(tmpUser.ID);
                return tmpNode;
            }).Where(tmpNode => tmpNode.Name != ControlCenterApp.Manager.UserName).OrderBy(tmpNode => tmpNode.Name);
            List<TreeNodeView> tmpSelectList = tmpGroupNodes.Union(tmpUserNodes).ToList();
            SelectionDialog tmpDlgSelectDevice = new SelectionDialog();
            tmpDlgSelectDevice.Title = "Select Computer";
            tmpDlgSelectDevice.jxl.ItemsSource = tmpSelectList;
            tmpDlgSelectDevice.jxl.ItemTemplate = Application.Current.Resources["SelectDeviceTemplate"] as DataTemplate;
            tmpDlgSelectDevice.ShowDialog();
            if (tmpDlgSelectDevice.FinalResult.GetValueOrDefault(false))
            {
                if (tmpDevice != null)
                {
                    tmpDevice.AddPermissionCommand.Execute(tmpDlgSelectDevice.jxl.SelectedItem);
                    return;
                }
                if (tmpFolder != null)
                    tmpFolder.AddPermissionCommand.Execute(tmpDlgSelectDevice.jxl.SelectedItem);
            }
        }
        private void AddUserToGroup_Click(object sender, RoutedEventArgs e)
        {
            object tmpObj = ObjectTree.SelectedItem;
            if (tmpObj is dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd)
            {
                dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd tmpGroup = tmpObj as dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd;
                List<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd> tmpUserList = AddDeviceQueryFromSelectedFolder(tmpGroup.ParentFolder);
                SelectionDialog tmpDlgSelectUser = new SelectionDialog();
                tmpDlgSelectUser.Title = "Select User";
                tmpDlgSelectUser.jxl.ItemsSource = tmpUserList.OrderBy(tmpUser => tmpUser.Name);
                tmpDlgSelectUser.jxl.DisplayMemberPath = "Name";
                tmpDlgSelectUser.ShowDialog();
                if (tmpDlgSelectUser.FinalResult.GetValueOrDefault(false))
                {
                    dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd tmpUser = tmpDlgSelectUser.jxl.SelectedItem as dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd;
                    if (tmpUser != null)
                        tmpGroup.AddUserCommand.Execute(tmpUser.ID);
                }
            }
        }
        private void tvItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null) return;
            dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd tmpTreeNode = treeViewItem.DataContext as dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd;
            if (tmpTreeNode == null) return;
            tmpTreeNode.BestConnectCommand.Execute(null);
            e.Handled = true;
        }
        private void ReloadSelected_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectTree.SelectedItem is ManagedItemBase tmpNodeContainer)
            {
                tmpNodeContainer.__nb68725556ac5b54b771f4867();
                return;
            }
            ControlCenterApp.Manager.lop(0);
        }
        private void BindExpander(object sender, string pPropertyName)
        {
            Expander tmpExpander = (Expander)sender;
            Binding tmpBinding = new Binding(pPropertyName);
            tmpBinding.Source = this;
            tmpExpander.SetBinding(Expander.IsExpandedProperty, tmpBinding);
        }
        private void DevicePermissionExpander_Initialized(object sender, EventArgs e)
        {
            BindExpander(sender, "IsDevicePermissionExpanderExpanded");
        }
        private void DeviceFirewallExpander_Initialized(object sender, EventArgs e)
        {
            BindExpander(sender, "IsDeviceFirewallExpanderExpanded");
        }
        private void DeviceRoutingRulesExpander_Initialized(object sender, EventArgs e)
        {
            BindExpander(sender, "IsDeviceRoutingRulesExpanderExpanded");
        }
        private void DeviceRemoteDesktopExpander_Initialized(object sender, EventArgs e)
        {
            BindExpander(sender, "IsDeviceRemoteDesktopExpanderExpanded");
        }
        private void FolderPermissionExpander_Initialized(object sender, EventArgs e)
        {
            BindExpander(sender, "IsFolderPermissionExpanderExpanded");
        }
        private void FolderFirewallExpander_Initialized(object sender, EventArgs e)
        {
            BindExpander(sender, "IsFolderFirewallExpanderExpanded");
        }
        private bool isDevicePermissionExpanded = false;
        public bool IsDevicePermissionExpanderExpanded
        {
            get { return isDevicePermissionExpanded; }
            set
            {
                if (value != isDevicePermissionExpanded)
                {
                    isDevicePermissionExpanded = value;
                    RaisePropertyChanged("IsDevicePermissionExpanderExpanded");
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
        private bool isDeviceRemoteDesktopExpanded = false;
        public bool IsDeviceRemoteDesktopExpanderExpanded
        {
            get { return isDeviceRemoteDesktopExpanded; }
            set
            {
                if (value != isDeviceRemoteDesktopExpanded)
                {
                    isDeviceRemoteDesktopExpanded = value;
                    RaisePropertyChanged("IsDeviceRemoteDesktopExpanderExpanded");
                    if (value)
                    {
                        IsDevicePermissionExpanderExpanded = false;
                        IsDeviceFirewallExpanderExpanded = false;
                        IsDeviceRoutingRulesExpanderExpanded = false;
                    }
                }
            }
        }
        private bool isDeviceFirewallExpanded = false;
        public bool IsDeviceFirewallExpanderExpanded
        {
            get { return isDeviceFirewallExpanded; }
            set
            {
                if (value != isDeviceFirewallExpanded)
                {
                    isDeviceFirewallExpanded = value;
                    RaisePropertyChanged("IsDeviceFirewallExpanderExpanded");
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
        private bool isDeviceRoutingRulesExpanded = false;
        public bool IsDeviceRoutingRulesExpanderExpanded
        {
            get { return isDeviceRoutingRulesExpanded; }
            set
            {
                if (value != isDeviceRoutingRulesExpanded)
                {
                    isDeviceRoutingRulesExpanded = value;
                    RaisePropertyChanged("IsDeviceRoutingRulesExpanderExpanded");
                    if (value)
                    {
                        IsDevicePermissionExpanderExpanded = false;
                        IsDeviceFirewallExpanderExpanded = false;
                        IsDeviceRemoteDesktopExpanderExpanded = false;
                    }
                }
            }
        }
        private bool isFolderPermissionExpanded = false;
        public bool IsFolderPermissionExpanderExpanded
        {
            get { return isFolderPermissionExpanded; }
            set
            {
                if (isFolderPermissionExpanded != value)
                {
                    isFolderPermissionExpanded = value;
                    RaisePropertyChanged("IsFolderPermissionExpanderExpanded");
                    if (value)
                    {
                        IsDevicePermissionExpanderExpanded = true;
                        IsFolderFirewallExpanderExpanded = false;
                    }
                }
            }
        }
        private bool isFolderFirewallExpanded = false;
        public bool IsFolderFirewallExpanderExpanded
        {
            get { return isFolderFirewallExpanded; }
            set
            {
                if (isFolderFirewallExpanded != value)
                {
                    isFolderFirewallExpanded = value;
                    RaisePropertyChanged("IsFolderFirewallExpanderExpanded");
                    if (value)
                    {
                        IsDeviceFirewallExpanderExpanded = true;
                        IsFolderPermissionExpanderExpanded = false;
                    }
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string pPropName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(pPropName));
            }
        }
        private void SelectFolderInTree_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectTree.SelectedItem is dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd tmpSelectedItem)
            {
                ControlCenterApp.ActiveMainView.ler.nac();
                ItemListView tmpCtl = ControlCenterApp.ActiveMainView.ler.mzs;
                tmpCtl.SelectedItem = tmpSelectedItem;
                tmpCtl.ScrollIntoView(tmpSelectedItem);
                ControlCenterApp.ActiveMainView.NavigateTo(MainWindow.NavigationTarget.ItemList);
            }
        }
        private void SelectFolderOnTree_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectTree.SelectedItem is dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd tmpSelectedItem)
            {
                ControlCenterApp.Manager.SelectedItem = tmpSelectedItem;
                LocationRadio.IsChecked = true;
            }
        }
        private void DetectDeviceSecurity_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectTree.SelectedItem is dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd tmpSelectedItem)
                ControlCenterApp.Manager.lpc(tmpSelectedItem.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.Machine);
        }
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            ManagedItemBase tmpObj = ObjectTree.SelectedItem as ManagedItemBase;
            if (tmpObj is dje_qXP29ET4FUXSEN8R97XVY2ZTRY656A9UHKP9CNLYUHEFLA2A9J8Q4Y6PZHDBJB9RDS7GDQXSW3HLE5_ejd)
            {
                ControlCenterApp.Manager.lpc(tmpObj.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.Machine);
            }
            else if (tmpObj is dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd)
            {
                ControlCenterApp.Manager.lpc(tmpObj.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.Folder);
            }
            else if (tmpObj is dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd)
            {
                ControlCenterApp.Manager.lpc(tmpObj.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.User);
            }
            else if (tmpObj is dje_q86MKG7R8YS7C3XCS25SREMQA7AGDYVRLK2PA4Y847P7XGU9SUTA5KV7A8LMGUYEMYAZESKDEZZBRA_ejd)
            {
                ControlCenterApp.Manager.lpc(tmpObj.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.Group);
            }
            else if (tmpObj is DeviceNode)
            {
                ControlCenterApp.Manager.lpc(tmpObj.ID, dje_q7SDKBGWR8P8HUFF75H5Y97B5VD3N8RATETRBG3X5LF3HMAJEM96GUG5KM8T8WKPG6LY2SCGAJ62PT5P2LBFQ2VHX83EVXM238H6MQFA_ejd.FirewallPolicy);
            }
        }
    }
}
