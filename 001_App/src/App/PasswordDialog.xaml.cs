using System.Windows.Data;
using System.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using System.ComponentModel;

namespace App
{
    internal sealed partial class PasswordDialog :
        ModernDialog
    {
        string _currentPassword;

        public PasswordDialog()
        {
            Buttons = new[] { OkButton, CancelButton };

            OkButton.Command = null;
            OkButton.IsEnabled = false;
            OkButton.Click += _okButton_Click;
            CancelButton.Click += (s, e) =>
            {
                ControlCenterApp.Manager.CancelPasswordChange();
            };


            InitializeComponent();


            ControlCenterApp.Manager.AddMessageHandler(new MessageHandler(OnServerMessage));

            var binding = new Binding(StringResources.Get(-2001884979));
            binding.Source = PasswordInput;
            OkButton.SetBinding(IsEnabledProperty, binding);
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            ControlCenterApp.Manager.SendRequest(MessageType.ChangeOrCreateUserPassword
                , new ChangeOrCreateUserPasswordDetails
                {
                    OldUserPassword = ControlCenterApp.Manager.UserPassword,
                    NewUserPassword = PasswordInput.Password
                });
            _currentPassword = PasswordInput.Password;
            e.Handled = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ControlCenterApp.Manager.CancelPasswordChange();
        }

        private void OnServerMessage(object sender, MessageEventArgs e)
        {
            var data = e.Message;

            var res = data.Header.Type;
            switch (res)
            {
                case MessageType.ChangeOrCreateUserPasswordResponse:
                    var result = MessageSerializer.Deserialize<PasswordChangeResult>(data.Payload);
                    if (result.Status == RequestStatus.Success)
                    {
                        AppEnvironment.GetDispatcher().BeginInvoke((System.Delegate)new System.Action(() =>
                        {
                            Close();
                        }));
                        ControlCenterApp.Manager.SetUserPassword(_currentPassword);
                    }
                    else if (result.Status == RequestStatus.NoInternetConnection)
                    {
                        MessageBoxes.lgx(StringResources.Get(-2001881835), System.Windows.MessageBoxImage.Error);
                    }
                    else if (result.Status == RequestStatus.UnknownServerError)
                    {
                        MessageBoxes.lgx(StringResources.Get(-2001881801) + SupportInfo.GetContactText()
                            , System.Windows.MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBoxes.lgx(StringResources.Get(-2001881776), System.Windows.MessageBoxImage.Error);
                    }
                    break;
                default:
                    // other responses do not belongs to this implementation
                    break;
            }
        }

        void OnClosing(object sender, CancelEventArgs e)
        {
            ControlCenterApp.Manager.RemoveMessageHandler(
                new MessageHandler(OnServerMessage));
        }
    }
}
