using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
    internal sealed partial class SendRequestDialog : ModernDialog
    {
        public SendRequestDialog(RecoveryViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
            OkButton.Content = "Send";

            // The Send button stays disabled until the view model reports IsConnected.
            var b = new Binding("IsConnected");
            b.Source = viewModel;
            OkButton.SetBinding(IsEnabledProperty, b);

            OkButton.Command = viewModel.SendRequestCommand;
            // Close runs from the Click handler, so the dialog shuts after sending rather than
            // waiting for a dialog result.
            OkButton.Click += OkButton_Click;

            // Replaces the default dialog buttons with Send and Cancel.
            Buttons = new Button[] { OkButton, CancelButton };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
