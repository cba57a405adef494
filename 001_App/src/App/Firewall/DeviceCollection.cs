namespace App.Firewall
{
    /// <summary>
    /// The hub's list of the devices in the tree, which the device grid and the map show; the
    /// collection tells them of every device added and removed.
    /// </summary>
    internal sealed class DeviceCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
    }
}
