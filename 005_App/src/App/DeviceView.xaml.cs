using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace App
{
    /// <summary>
    /// Interaction logic for DeviceView.xaml
    /// </summary>
    internal sealed partial class DeviceView : UserControl
    {
        private readonly MainViewModel2 vm;

        public DeviceView(DeviceModel device)
        {
            this.InitializeComponent();
            this.vm = new MainViewModel2(device);
            this.DataContext = this.vm;
        }

        private void MainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                foreach (TabItem item in ((TabControl)e.Source).Items)
                {
                    if (item.IsSelected)
                    {
                        item.Margin = new Thickness(-4, -2, 0, 0);
                    }
                    else
                    {
                        item.Margin = new Thickness(-4, 0, 0, 0);
                    }
                }
            }
        }

        private void USBLogSave_Click(object sender, MouseButtonEventArgs e)
        {
            if (this.portTab != null)
            {
                this.vm.USBViewModel.UsbLogSave();
            }
        }

        private void USBRestart_Click(object sender, MouseButtonEventArgs e)
        {
            if (this.hubTab != null)
            {
                if (this.vm.Device.VersionCode >= VersionCodes.MinimumRestartVersion)
                {
                    this.vm.Device.RestartUsb();
                }
            }
        }
    }
}
