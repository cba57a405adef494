using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.Maps.MapControl.WPF;

namespace App
{
    internal sealed class MapViewModel : INotifyPropertyChanged
    {
        private ICommand _onPushpinClick;
        private ICommand _onMapClick;
        private ICommand _refreshDevicesGeolocationCommand;
        private ICommand _changePushpinGeolocalizationCommand;
        private bool _geolocationDataUpdatedOnce;
        private ObservableCollection<Pushpin> _pushpinCollection;
        private ApplicationIdCredentialsProvider _credential = new ApplicationIdCredentialsProvider();
        private Dictionary<MapModeKind, string> _mapModes = new Dictionary<MapModeKind, string>()
        {
            { MapModeKind.Aerial, ControlCenterResources.Properties.Strings.Aerial },
            { MapModeKind.Road, ControlCenterResources.Properties.Strings.Road }
        };

        public enum MapModeKind : int
        {
            Aerial = 0,
            Road = 1
        }

        private MapModeKind _selectedMapMode;
        private MapMode _geolocationMapMode;
        private IGeolocalizable _selectedItem;
        private Pushpin _selectedPushpin;
        private ServerMessageHandler _devicesVM;

        public event PropertyChangedEventHandler PropertyChanged;

        public MapViewModel(ServerMessageHandler devicesVM)
        {
            _devicesVM = devicesVM;
            _devicesVM.CurrentDomainProperties.PropertyChanged += OnVMPropertyChanged;
            _devicesVM.PropertyChanged += OnVMPropertyChanged;
            _devicesVM.ServerProtocol.PropertyChanged += OnVMPropertyChanged;

            _devicesVM.AddEventHandler(new MessageHandler(ServerNotificationReceived));

            PushpinCollection = new ObservableCollection<Pushpin>();
            SelectedMapMode = MapModeKind.Road;
        }

        public ICommand OnPushpinClick
        {
            get
            {
                return _onPushpinClick ?? (_onPushpinClick = new RelayCommand(OnPushpinClickCommand, (object p) => true));
            }
        }

        public ICommand OnMapClick
        {
            get
            {
                return _onMapClick ?? (_onMapClick = new RelayCommand(delegate
                {
                    SelectedPushpin = null;
                    EnableSelectedPushpin();
                }, (object p) => true));
            }
        }

        public ICommand RefreshDevicesGeolocationCommand
        {
            get
            {
                return _refreshDevicesGeolocationCommand ?? (_refreshDevicesGeolocationCommand = new RelayCommand(delegate
                {
                    ServerMessageHandler devicesVM = _devicesVM;
                    MessageType serverOperation = MessageType.QueryReceivedGeolocations;
                    devicesVM.DoServerOperation(serverOperation, null);
                }, (object p) => true));
            }
        }

        public ICommand ChangePushpinGeolocationCommand
        {
            get
            {
                return _changePushpinGeolocalizationCommand ?? (_changePushpinGeolocalizationCommand = new RelayCommand(ChangePushpinGeolocation, (object p) => true));
            }
        }

        private void SaveGeolocationTrackingInfo(IGeolocalizable item, GeoLocation loc)
        {
            if (loc != null)
            {
                if (!loc.Equals(item.DeviceInfo.DevLocation))
                {
                    item.DeviceInfo.DevLocation = loc;
                    item.SaveLocation();
                }
                string userName = ((SelectedPushpin == null) ? string.Empty : SelectedPushpin.ISP);
                CreatePushpinSetDevice(item, loc, userName);
            }
        }

        public bool ShowDomainLicenseWarningMessage => _devicesVM.CurrentDomainProperties.ShowDomainLicenseWarningMessage;

        public string DomainLicenseWarningMessage => _devicesVM.CurrentDomainProperties.DomainLicenseWarningMessage;

        public bool UbiquityExpired => _devicesVM.CurrentDomainProperties.UbiquityExpired;

        public bool UbiquityXLite => _devicesVM.CurrentDomainProperties.UbiquityXLite;

        public string MissingLicenseMessage => _devicesVM.CurrentDomainProperties.MissingLicenseMessage;

        public ControlCenter.ItemVisibilityId DomainLicenseWarningMessageID => _devicesVM.CurrentDomainProperties.DomainLicenseWarningMessageID;

        public RelayCommand DomainLicenseWarningMessageHideCommand => _devicesVM.HideItemCommand;

        public bool HasValidUbiquityDomainLicenseOrDemo => _devicesVM.CurrentDomainProperties.HasValidUbiquityDomainLicenseOrDemo;

        public bool IsConnected => _devicesVM.ServerProtocol.IsConnected;

        public bool GeolocationDataUpdatedOnce
        {
            get
            {
                return _geolocationDataUpdatedOnce;
            }
            private set
            {
                if (_geolocationDataUpdatedOnce != value)
                {
                    _geolocationDataUpdatedOnce = value;
                    RaisePropertyChanged("GeolocationDataUpdatedOnce");
                }
            }
        }

        public int OnlineDeviceCount => _devicesVM.OnlineDeviceCount;

        public int OfflineDeviceCount => _devicesVM.OfflineDeviceCount;

        public int TotalDeviceCount => _devicesVM.TotalDeviceCount;

        public int LicensedDeviceCount => _devicesVM.LicensedDeviceCount;

        public ObservableCollection<Pushpin> PushpinCollection
        {
            get
            {
                return _pushpinCollection;
            }
            set
            {
                _pushpinCollection = value;
            }
        }

        public string UpdateButtonDisplay => _devicesVM.UpdateButtonDisplay;

        public bool UpdateButtonEnabled => _devicesVM.UpdateButtonEnabled;

        public bool DeviceAccessButtonEnabled => _devicesVM.DeviceAccessButtonEnabled;

        public bool VpnAccessButtonEnabled => _devicesVM.VpnAccessButtonEnabled;

        public ServerConnection ServerProtocol => _devicesVM.ServerProtocol;

        public Dictionary<MapModeKind, string> MapModesDictionary
        {
            get
            {
                return _mapModes;
            }
            set
            {
                _mapModes = value;
                RaisePropertyChanged("MapModesDictionary");
            }
        }

        public MapModeKind SelectedMapMode
        {
            get
            {
                return _selectedMapMode;
            }
            set
            {
                _selectedMapMode = value;
                MapModeKind selectedMapMode = _selectedMapMode;
                if (selectedMapMode == MapModeKind.Aerial)
                {
                    GeolocationMapMode = new AerialMode(true);
                }
                else if (selectedMapMode == MapModeKind.Road)
                {
                    GeolocationMapMode = new RoadMode();
                }
                RaisePropertyChanged("SelectedMapMode");
            }
        }

        public MapMode GeolocationMapMode
        {
            get
            {
                return _geolocationMapMode;
            }
            set
            {
                _geolocationMapMode = value;
                RaisePropertyChanged("GeolocationMapMode");
            }
        }

        public IGeolocalizable SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (_selectedItem == value)
                {
                    return;
                }
                if (_selectedItem != null)
                {
                    _selectedItem.DeviceInfo.PropertyChanged -= OnDevicePropertyChanged;
                }
                _selectedItem = value;
                _devicesVM.SelectedItem = value as DirectoryItem;
                if (_selectedItem != null)
                {
                    _selectedItem.DeviceInfo.PropertyChanged += OnDevicePropertyChanged;
                }
                RaisePropertyChanged("SelectedItem");
            }
        }

        private void EnableSelectedPushpin()
        {
            if (SelectedPushpin != null)
            {
                _devicesVM.SelectedItem = SelectedPushpinVMs.First() as DirectoryItem;
                return;
            }
            _devicesVM.SelectedItem = null;
        }

        public Pushpin SelectedPushpin
        {
            get
            {
                return _selectedPushpin;
            }
            set
            {
                if (_selectedPushpin != null)
                {
                    _selectedPushpin.IsSelected = false;
                }
                _selectedPushpin = value;
                if (_selectedPushpin != null)
                {
                    _selectedPushpin.IsSelected = true;
                }
                RaisePropertyChanged("SelectedPushpin");
                RaisePropertyChanged("IsPushpinSelected");
                RaisePropertyChanged("DeviceAccessButtonEnabled");
                RaisePropertyChanged("SelectedItem");
            }
        }

        private void SelectItemInPushpin()
        {
            if (SelectedItem == null)
            {
                SelectedPushpin = null;
            }
            else
            {
                SelectedPushpin = PushpinCollection.Where((Pushpin x) => x.DirectoryDeviceVMs.Contains(SelectedItem)).FirstOrDefault();
            }
        }

        public ObservableCollection<IGeolocalizable> SelectedPushpinVMs
        {
            get
            {
                if (SelectedPushpin == null)
                {
                    return null;
                }
                ObservableCollection<IGeolocalizable> directoryDeviceVMs = SelectedPushpin.DirectoryDeviceVMs;
                return new ObservableCollection<IGeolocalizable>(directoryDeviceVMs.OrderBy((IGeolocalizable f) => f, new DeviceComparer()));
            }
        }

        public ApplicationIdCredentialsProvider Credential
        {
            get
            {
                return _credential;
            }
            set
            {
                _credential = value;
                RaisePropertyChanged("Credential");
            }
        }

        public void ClearSelection()
        {
            if (SelectedPushpin != null)
            {
                SelectedItem = null;
                SelectedPushpin = null;
            }
        }

        public bool IsPushpinSelected => SelectedPushpin != null;

        /// <summary>Clears the map's pins when the session ends (ResetPushpins).</summary>
        public void ClearLocations() => ResetPushpins();

        public void ResetPushpins()
        {
            GeolocationDataUpdatedOnce = false;
            ClearSelection();
            PushpinCollection.Clear();
        }

        private void ServerNotificationReceived(object sender, MessageEventArgs serverNotification)
        {
            MessageEnvelope lastServerNotification = serverNotification.LastServerNotification;
            if (lastServerNotification.Header.ServerRequest == MessageType.GUIEventMessage)
            {
                ProtocolMessage serverNotificationEventMessage = Serializer.Deserialize<ProtocolMessage>(lastServerNotification.Message);
                DoGuiEventMessage(serverNotificationEventMessage);
            }
        }

        private void DoGuiEventMessage(ProtocolMessage notificationEvent)
        {
            AppDispatcher.GetDispatcher().Invoke(new Action(() =>
            {
                UpdateDevices(notificationEvent.Devices);
                if (SelectedItem != null)
                {
                    SelectedPushpin = PushpinCollection.Where((Pushpin x) => x.DirectoryDeviceVMs.Contains(_selectedItem)).FirstOrDefault();
                }
                GeolocationDataUpdatedOnce = true;
                RaisePropertyChanged(StringResources.GetString(-2001889965));
            }), new object[0]);
        }

        private void UpdateDevices(List<DeviceRecord> cliques)
        {
            PushpinCollection.Clear();
            foreach (DeviceRecord cliqueId in cliques)
            {
                IGeolocalizable iGeolocalizable = _devicesVM.DeviceViewModel.FirstOrDefault((IGeolocalizable x) => new ByteArrayComparer().Equals(x.DeviceInfo.GUID, cliqueId.Guid));
                GeoLocation location = new GeoLocation(cliqueId.Latitude / 1e7, cliqueId.Longitude / 1e7, cliqueId.Accuracy);
                CreatePushpinSetDevice(iGeolocalizable, location, cliqueId.ISP);
            }
        }

        private void CreatePushpinSetDevice(IGeolocalizable setDevice, GeoLocation loc, string isp)
        {
            if (setDevice == null || setDevice.DeviceInfo.IsMobileRuntime)
            {
                return;
            }
            if (loc != null)
            {
                setDevice.DeviceInfo.DevLocation = loc;
            }
            if (loc.GetX() == 0.0 && loc.GetY() == 0.0)
            {
                return;
            }
            Pushpin pushpin = PushpinCollection.FirstOrDefault((Pushpin x) => x.Location.Longitude == loc.GetY() && x.Location.Latitude == loc.GetX());
            if (pushpin == null)
            {
                Pushpin pushpin2 = new Pushpin(setDevice, loc.GetX(), loc.GetY(), isp);
                PushpinCollection.Add(pushpin2);
            }
            else
            {
                pushpin.AddDeviceToPushpinVMs(setDevice);
            }
        }

        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName == "DevGeoLocation")
            {
                if (SelectedItem != null)
                {
                    GeoLocation devGeoLocation = (sender as DeviceDetails).DevLocation;
                    if (SelectedPushpin != null)
                    {
                        SelectedPushpin.RemoveDeviceFromPushpinVMs(SelectedItem);
                        if (SelectedPushpin.DirectoryDeviceVMs.Count == 0)
                        {
                            PushpinCollection.Remove(SelectedPushpin);
                        }
                    }
                    SaveGeolocationTrackingInfo(SelectedItem, devGeoLocation);
                    SelectItemInPushpin();
                    RaisePropertyChanged("DevGeoLocation");
                }
            }
        }

        private void OnVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Username":
                case "OverlayVisibility":
                case "ShowTerminalUbiquityExpiredWarning":
                case "DomainLicenseWarningMessageID":
                case "UbiquityXLite":
                case "ShowTerminalUbiquityWarning":
                case "UpdateButtonDisplay":
                case "MissingLicenseMessage":
                case "UpdateButtonEnabled":
                case "DeviceAccessButtonEnabled":
                case "OnlineDeviceCount":
                case "MapModesDictionary":
                case "TotalDeviceCount":
                case "OfflineDeviceCount":
                case "ShowDeviceUbiquityExpiredWarning":
                case "VpnAccessButtonEnabled":
                    RaisePropertyChanged(propertyName);
                    break;
                case "DevicesUpdated":
                    RaisePropertyChanged("SelectedItem");
                    break;
                case "ShowDomainLicenseWarningMessage":
                    if (SelectedItem != _devicesVM.SelectedDevice)
                    {
                        SelectedItem = _devicesVM.SelectedDevice;
                        SelectItemInPushpin();
                    }
                    break;
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnPushpinClickCommand(object parameter)
        {
            SelectedPushpin = parameter as Pushpin;
            EnableSelectedPushpin();
        }

        private void ChangePushpinGeolocation(object parameter)
        {
            App.Views.LocationPickerDialog dialog = new App.Views.LocationPickerDialog();
            dialog.ShowDialog();
            if (dialog.FinalResult.GetValueOrDefault(false))
            {
                GeoLocation selectedLocation = dialog.SelectedLocation;
                if (SelectedPushpin != null)
                {
                    if (SelectedPushpin.Location.Latitude != selectedLocation.GetX() || SelectedPushpin.Location.Longitude != selectedLocation.GetY())
                    {
                        Pushpin pushpin = SelectedPushpin;
                        while (pushpin.DirectoryDeviceVMs.Count() != 0)
                        {
                            IGeolocalizable device = pushpin.DirectoryDeviceVMs.Last();
                            SaveGeolocationTrackingInfo(device, selectedLocation);
                            pushpin.RemoveDeviceFromPushpinVMs(device);
                        }
                        PushpinCollection.Remove(pushpin);
                    }
                }
            }
        }
    }
}
