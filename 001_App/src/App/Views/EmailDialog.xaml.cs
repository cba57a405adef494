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
            // The action to ask for: a password reset, the user name of an e-mail address, or a two-factor reset.
            ActionBox.ItemsSource = System.Enum.GetValues(typeof(UserMessageType));
            OkButton.Content = "Send";

            // The Send button stays disabled until the view model finds the fields the action needs.
            var b = new Binding("UserInfoValidated");
            b.Source = viewModel;
            OkButton.SetBinding(IsEnabledProperty, b);

            OkButton.Command = viewModel.SendRequestCommand;
            // Close runs from the Click handler, so the dialog shuts after sending rather than
            // waiting for a dialog result.
            OkButton.Click += OkButton_Click;

            // Replaces the default dialog buttons with Send and Cancel.
            Buttons = new Button[] { OkButton, CancelButton };
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((RecoveryViewModel)DataContext).Password = PasswordBox.Password;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
