using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// A page of the device window (DeviceWindow.StatusView) over the device session it is built with.
    /// </summary>
    internal sealed partial class DeviceListPage : UserControl
    {
        public DeviceListPage(DeviceModel device)
        {
            InitializeComponent();
            DataContext = device;
        }
    }
}
