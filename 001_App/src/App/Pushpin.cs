using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maps.MapControl.WPF;

namespace App
{
    /// <summary>
    /// One pin of the device map (MapViewModel.PushpinCollection): a place, the devices located there
    /// and the provider the first of them was seen through. The map's pin control binds to it and
    /// holds it in its Tag, where MainView reads it back.
    /// </summary>
    internal sealed class Pushpin : INotifyPropertyChanged
    {
        private bool isSelected;

        public Pushpin(IGeolocalizable device, double latitude, double longitude, string isp)
        {
            Location = new Location(latitude, longitude);
            ISP = isp;
            DirectoryDeviceVMs = new ObservableCollection<IGeolocalizable>();
            AddDeviceToPushpinVMs(device);
        }

        public Location Location { get; }

        public string ISP { get; }

        public ObservableCollection<IGeolocalizable> DirectoryDeviceVMs { get; }

        /// <summary>The names of the devices at this place.</summary>
        public string Name => string.Join(", ", DirectoryDeviceVMs.Select(device => device.Name));

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void AddDeviceToPushpinVMs(IGeolocalizable device)
        {
            DirectoryDeviceVMs.Add(device);
            RaisePropertyChanged("Name");
        }

        public void RemoveDeviceFromPushpinVMs(IGeolocalizable device)
        {
            if (DirectoryDeviceVMs.Remove(device))
            {
                RaisePropertyChanged("Name");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
