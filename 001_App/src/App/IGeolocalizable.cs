namespace App
{
    /// <summary>
    /// A tree node that has a place on the device map: a device (App.Firewall.DeviceViewModel). The map
    /// reads and sets the location on its details and saves a moved one through the node.
    /// </summary>
    internal interface IGeolocalizable
    {
        string Name { get; }

        DeviceDetails DeviceInfo { get; }

        void SaveLocation();
    }
}
