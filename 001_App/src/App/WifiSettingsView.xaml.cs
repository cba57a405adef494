/*
 * Code-behind for the Wi-Fi settings view: its key-up handler asks the SettingsViewModel in the
 * DataContext to apply settings when Enter is released.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App
{
    /// <summary>
    /// Interaction logic for WifiSettingsView.xaml
    /// </summary>
    public sealed partial class WifiSettingsView : UserControl
    {
        public WifiSettingsView()
        {
            InitializeComponent();
        }

        #region Methods
        /// <summary>
        /// Applies the settings when Enter is pressed.
        /// </summary>
        private void SSIDTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp fires when the key is released, so each Enter press triggers one apply.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // If DataContext is null or another type, the cast gives null and nothing is
                // applied.
                var vm = this.DataContext as SettingsViewModel;
                if (vm != null)
                {
                    vm.Apply();
                }
            }
        }
        #endregion
    }
}
