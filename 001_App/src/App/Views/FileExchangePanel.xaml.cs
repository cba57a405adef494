using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// The file explorer page of the device window (DeviceWindow.OverviewView) over the device session;
    /// the page binds directly to the assigned device.
    /// </summary>
    internal sealed partial class FileExchangePanel : UserControl
    {
        private DeviceModel device;

        public FileExchangePanel()
        {
            InitializeComponent();
        }

        public DeviceModel Device
        {
            get { return device; }
            set
            {
                device = value;
                DataContext = value;
            }
        }
    }
}
