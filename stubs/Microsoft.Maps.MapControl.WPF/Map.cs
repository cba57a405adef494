// Stand-in for Microsoft.Maps.MapControl.WPF, with the members this project calls. The real control draws a
// map from an online service; this one draws none: a Map holds its layers and keeps its centre and zoom level,
// a MapLayer keeps each child's geographic position, a Pushpin keeps its location.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Credentials
    {
        public string ApplicationId { get; internal set; }
    }

    public class ApplicationIdCredentialsProvider
    {
        public ApplicationIdCredentialsProvider()
        {
        }

        public ApplicationIdCredentialsProvider(string applicationId)
        {
            ApplicationId = applicationId;
        }

        public string ApplicationId { get; }

        /// <summary>The map service issues a session id; without a service there is none, so it stays null.</summary>
        public string SessionId { get; }

        public void GetCredentials(Action<Credentials> callback) => callback(new Credentials { ApplicationId = ApplicationId });
    }

    public abstract class MapMode
    {
    }

    public class RoadMode : MapMode
    {
    }

    public class AerialMode : MapMode
    {
        public AerialMode(bool labels)
        {
            Labels = labels;
        }

        public bool Labels { get; }
    }

    public class Map : Grid
    {
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            nameof(Center), typeof(Location), typeof(Map));
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
            nameof(ZoomLevel), typeof(double), typeof(Map), new PropertyMetadata(1.0));

        public Location Center
        {
            get { return (Location)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        public ApplicationIdCredentialsProvider CredentialsProvider { get; set; }

        public void SetView(Location center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }
    }

    public class MapLayer : Grid
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached(
            "Position", typeof(Location), typeof(MapLayer));
        public static readonly DependencyProperty PositionOffsetProperty = DependencyProperty.RegisterAttached(
            "PositionOffset", typeof(Point), typeof(MapLayer));

        public static Location GetPosition(DependencyObject element) => (Location)element.GetValue(PositionProperty);
        public static void SetPosition(DependencyObject element, Location position) => element.SetValue(PositionProperty, position);
        public static void SetPositionOffset(DependencyObject element, Point offset) => element.SetValue(PositionOffsetProperty, offset);
    }

    public class MapItemsControl : ItemsControl
    {
    }

    public class Pushpin : ContentControl
    {
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
            nameof(Location), typeof(Location), typeof(Pushpin));

        public Location Location
        {
            get { return (Location)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }
    }
}
