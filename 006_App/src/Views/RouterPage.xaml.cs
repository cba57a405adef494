using System.Windows;
using System.Windows.Controls;

namespace App.Network
{
    /// <summary>
    /// The router page (the main window's home page): its layout binds the router settings hub, which is
    /// the window's DataContext; the password box hands its text to the hub, since it cannot be bound.
    /// </summary>
    internal sealed partial class RouterPage : UserControl
    {
        public RouterPage()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((RouterSettingsViewModel)DataContext).Password = ((PasswordBox)sender).Password;
        }
    }
}
