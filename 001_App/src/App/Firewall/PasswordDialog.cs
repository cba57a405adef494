/*
 * Lets the user set a new password. The OK button sends the server manager a change request that
 * holds the current and new passwords. A status handler then waits for the matching result
 * message. If the server accepts, the dialog closes and the manager applies the new password. If
 * it refuses, a message box explains why. Cancel resets the account. The handler is added in the
 * constructor and removed in OnClosing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Firewall
{
    internal sealed partial class PasswordDialog : ModernDialog
    {
        private string enteredPassword;

        public PasswordDialog()
        {
            base.Buttons = new Button[]
            {
                base.OkButton,
                base.CancelButton
            };
            // With the command cleared, pressing OK runs only OnOkClick, and the dialog closes
            // later through CloseDialog once the server accepts.
            base.OkButton.Command = null;
            base.OkButton.IsEnabled = false;
            base.OkButton.Click += this.OnOkClick;
            base.CancelButton.Click += this.OnCancelClick;
            InitializeComponent();
            MainApplication.Manager.AddStatusHandler(new MessageHandler(this.OnMessageReceived));
            // This binding makes OK's enabled state follow the password box, replacing the fixed
            // false set above.
            Binding binding = new Binding(Resources2.ehy(884089531));
            binding.Source = this.passwordBox;
            base.OkButton.SetBinding(UIElement.IsEnabledProperty, binding);
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            ServerManager manager = MainApplication.Manager;
            MessageKind msg = MessageKind.ChangePassword;
            PasswordChange value = default(PasswordChange);
            value.CurrentPassword = MainApplication.Manager.UserPassword;
            value.NewPassword = this.passwordBox.Password;
            manager.SendMessage(msg, value);
            // The new password is kept because the success reply does not carry it, and
            // OnMessageReceived must pass it to ApplyPassword.
            this.enteredPassword = this.passwordBox.Password;
            e.Handled = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            MainApplication.Manager.ResetAccount();
        }

        private void OnMessageReceived(object s, MessageReceivedArgs e)
        {
            MessageEnvelope eventArgs = e.Envelope;
            MessageKind kind = eventArgs.Header.Kind;
            // Other message kinds pass through untouched, since this handler sees every status
            // message.
            if (kind == MessageKind.ChangePasswordResult)
            {
                ResponseMessage response = MessageParser.Parse<ResponseMessage>(eventArgs.Body);
                if (response.Result == ResponseCode.Ok)
                {
                    // BeginInvoke only queues the close, so ApplyPassword runs at once without
                    // waiting for the dialog to shut.
                    Dispatcher2.hqa().BeginInvoke(new Action(this.CloseDialog), new object[0]);
                    MainApplication.Manager.ApplyPassword(this.enteredPassword);
                }
                else
                {
                    ShowFailure(response.Result);
                }
            }
        }

        /// <summary>
        /// Tells the user why the server refused a password change: this dialog and the account page
        /// (AccountViewModel) show the same messages.
        /// </summary>
        internal static void ShowFailure(ResponseCode result)
        {
            // Denied and Error each have their own message, and any other code falls to a general
            // one. Only Error adds details from ErrorFormatter.
            if (result == ResponseCode.Denied)
            {
                MainApplication.MainWindow.mue(Resources2.ehy(884096867), MessageBoxImage.Hand);
            }
            else if (result == ResponseCode.Error)
            {
                MainApplication.MainWindow.mue(Resources2.ehy(884096833) + ErrorFormatter.GetDetails(), MessageBoxImage.Hand);
            }
            else
            {
                MainApplication.MainWindow.mue(Resources2.ehy(884096806), MessageBoxImage.Hand);
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            MainApplication.Manager.RemoveStatusHandler(new MessageHandler(this.OnMessageReceived));
        }

        private void CloseDialog()
        {
            this.Close();
        }
    }
}
