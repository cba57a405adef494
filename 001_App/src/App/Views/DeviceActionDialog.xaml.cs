using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Views {
    /// <summary>
    /// Interaction logic for DeviceActionDialog.xaml
    /// </summary>
    internal sealed partial class DeviceActionDialog : ModernDialog
    {
        DeviceModel m_Device;
        bool IsRemote;
        private bool m_Closed;

        public DeviceActionDialog()
        {
            InitializeComponent();
            m_Closed = false;
        }

        /// <summary>
        /// The owner comes from the device window, so Device must not be null here.
        /// </summary>
        public DeviceActionDialog(DeviceModel Device,bool Remote,String GameName,bool DebugGameValid)
        {
            InitializeComponent();
            m_Closed = false;

            m_Device = Device;
            IsRemote = Remote;
           
            this.Owner = (Window)m_Device.DeviceWindow;

            if (!IsRemote)
            {
                MessageText.Text = ResourceStrings.blv(739786820) + GameName + ResourceStrings.blv(739786869) + Environment.NewLine + ResourceStrings.blv(739786780);
            }
            else
            {
                MessageText.Text = ResourceStrings.blv(739786786) + GameName + ResourceStrings.blv(739786869) + Environment.NewLine + ResourceStrings.blv(739786780);
            }

            // The reload and stop buttons for the debug game are usable only when DebugGameValid
            // is true.
            PrimaryButton.IsEnabled = DebugGameValid;
            SecondaryButton.IsEnabled = DebugGameValid;
            
        }

        private void Button_Click(object sender,RoutedEventArgs e)
        {
            m_Device.cjk(DeviceModel.DeviceCommand.StartDebugDLL, IsRemote);
            // Setting m_Closed before Close tells ModernDialog_Closed that a command was already
            // sent, so no second command goes out.
            m_Closed = true;
            Close();
        }

        private void Button_Click1(object sender,RoutedEventArgs e)
        {
            m_Device.cjk(DeviceModel.DeviceCommand.RestartComputer, IsRemote);
            m_Closed = true;
            Close();
        }

        private void Button_Click2(object sender,RoutedEventArgs e)
        {
            m_Device.cjk(DeviceModel.DeviceCommand.StartDevelopmentSoftware, IsRemote);
            m_Closed = true;
            Close();
        }

        private void Button_Click3(object sender,RoutedEventArgs e)
        {
            m_Device.cjk(DeviceModel.DeviceCommand.ShutDownComputer, IsRemote);
            m_Closed = true;
            Close();
        }

        private void Button_Click4(object sender, RoutedEventArgs e)
        {
            m_Device.cjk(DeviceModel.DeviceCommand.StartGame, IsRemote);
            m_Closed = true;
            Close();
        }

        private void Button_Click5(object sender, RoutedEventArgs e)
        {
            m_Device.cjk(DeviceModel.DeviceCommand.ReloadDebugGame, IsRemote);
            m_Closed = true;
            Close();
        }

        private void Button_Click6(object sender, RoutedEventArgs e)
        {
            m_Device.cjk(DeviceModel.DeviceCommand.StopDebugGame, IsRemote);
            m_Closed = true;
            Close();
        }
        /// <summary>
        /// Closing the dialog without choosing an action still sends StartGame. The parameterless
        /// constructor leaves m_Device null, which would fail here.
        /// </summary>
        private void ModernDialog_Closed(object sender, EventArgs e)
        {
            if (!m_Closed)
            {
                m_Device.cjk(DeviceModel.DeviceCommand.StartGame, IsRemote);
            }
        }
    }
}
