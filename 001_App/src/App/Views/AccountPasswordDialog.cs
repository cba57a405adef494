namespace App.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using FirstFloor.ModernUI.Windows.Controls;

    internal sealed partial class AccountPasswordDialog : ModernDialog
    {
        private string m_TimeCheckPassword;

        public AccountPasswordDialog()
        {
            base.Buttons = new Button[] { base.OkButton, base.CancelButton };
            base.OkButton.Command = null;
            base.OkButton.IsEnabled = false;
            base.OkButton.Click += delegate (object sender, RoutedEventArgs e) {
                AppHost.Manager.lbd(ResultCode.AccountPasswordLogin, new CredentialRequest { egi = AppHost.Manager.UserPassword, egh = this.viewModel.Password });
                this.m_TimeCheckPassword = this.viewModel.Password;
                e.Handled = true;
            };
            base.CancelButton.Click += delegate (object sender, RoutedEventArgs e) {
                AppHost.Manager.lba();
            };
            this.InitializeComponent();
            AppHost.Manager.kxu(new ServiceMessageHandler(this.OnServiceMessage));
            Binding binding = new Binding("IsValid") {
                Source = this.viewModel
            };
            base.OkButton.SetBinding(UIElement.IsEnabledProperty, binding);
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            AppHost.Manager.lbd(ResultCode.AccountPasswordLogin, new CredentialRequest { egi = AppHost.Manager.UserPassword, egh = this.viewModel.Password });
            this.m_TimeCheckPassword = this.viewModel.Password;
            e.Handled = true;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            AppHost.Manager.lba();
        }

        private void OnDialogClosing(object sender, CancelEventArgs e)
        {
            AppHost.Manager.kxv(new ServiceMessageHandler(this.OnServiceMessage));
        }

        private void HideDialog()
        {
            base.Close();
        }

        private void OnServiceMessage(object from, ServiceEventArgs e)
        {
            ServiceMessage message = e.bvc;
            ResultCode code = message.het.ets;
            if (code != ResultCode.AccountPasswordLoginResult)
            {
                return;
            }
            ResponseInfo stat = MessageHelper.iih<ResponseInfo>(message.heu);
            if (stat.eoq == ResponseStatus.Success)
            {
                AppHost2.dht().BeginInvoke(new Action(this.HideDialog), new object[0]);
                AppHost.Manager.lax(this.m_TimeCheckPassword);
            }
            else if (stat.eoq == ResponseStatus.PasswordError)
            {
                AppHost.lru.mua(StringTable.ckx(-1248980442), MessageBoxImage.Hand);
            }
            else if (stat.eoq == ResponseStatus.LastTry)
            {
                AppHost.lru.mua(StringTable.ckx(-1248980480) + ErrorText.efa(), MessageBoxImage.Hand);
            }
            else
            {
                AppHost.lru.mua(StringTable.ckx(-1248980519), MessageBoxImage.Hand);
            }
        }
    }
}
