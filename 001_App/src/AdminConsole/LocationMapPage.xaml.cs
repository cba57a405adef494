/*
 * Shows a map page whose pushpins reveal a shared info panel on hover, and which centers the map
 * once on the machine's location. Navigation does nothing unless the view model reports a domain
 * geolocation license; the first licensed visit starts a location watcher, and every licensed
 * visit refreshes the view model's data and home location. ResetState clears the flag so the
 * watcher runs again on the next visit.
 */
using FirstFloor.ModernUI.Windows;
using Microsoft.Maps.MapControl.WPF;
using System.Device.Location;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;

namespace AdminConsole
{
    internal sealed partial class LocationMapPage : PageBase, IContent
    {
        private GeoMapViewModel _mapViewModel;
        /// <summary>
        /// True once the location watcher has been started, so repeat navigations don't start more
        /// watchers.
        /// </summary>
        private bool RegionParsed = false;

        public LocationMapPage(GeoMapViewModel mvm)
        {
            _mapViewModel = mvm;
            this.DataContext = mvm;
            InitializeComponent();
        }

        public void ResetState()
        {
            RegionParsed = false;
            _mapViewModel.RefreshGeolocation();
        }

        private void Pushpin_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Pushpin p = sender as Pushpin;
            // Anchors the info panel at the hovered pin, offset 20 pixels right and 20 up; the
            // pin's Tag must hold a PushpinInfo or the cast below throws.
            MapLayer.SetPosition(InfoPanel, MapLayer.GetPosition(p));
            MapLayer.SetPositionOffset(InfoPanel, new System.Windows.Point(20, -20));
            PushpinInfo _hi = (PushpinInfo)p.Tag;
            NameText.Text = _hi.Name;
            IspText.Text = "ISP: " + _hi.ISP;
            InfoPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void Pushpin_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            InfoPanel.Visibility = System.Windows.Visibility.Hidden;
        }

        public override void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            if (_mapViewModel.HasDomainGeolocationLicense)
            {
                if (!RegionParsed)
                {
                    initLocationAPI();
                    RegionParsed = true;
                }

                _mapViewModel.Refresh();
                _mapViewModel.RefreshHomeLocation();
            }
        }

        private void initLocationAPI()
        {
            //auto-localizzazione mappa
            GeoCoordinateWatcher watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
            watcher.Start();
            watcher.PositionChanged += (s, args) =>
            {
                // Unknown fixes are skipped; the first known one centers the map at zoom level 6,
                // then the watcher stops so later moves don't recenter it.
                if (!watcher.Position.Location.IsUnknown)
                {
                    GeoMapControl.SetView(new Microsoft.Maps.MapControl.WPF.Location(watcher.Position.Location.Latitude, watcher.Position.Location.Longitude), 6);
                    watcher.Stop();
                }
            };
        }
    }
}
