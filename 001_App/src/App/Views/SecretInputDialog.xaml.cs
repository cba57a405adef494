namespace App.Views
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using FirstFloor.ModernUI.Windows.Controls;

    internal sealed partial class SecretInputDialog : ModernDialog
    {
        private FieldMode m_type;

        public SecretInputDialog(FieldMode type = FieldMode.PlainText)
        {
            this.InitializeComponent();
            List<Button> list = new List<Button> { base.OkButton, base.CancelButton };
            base.Buttons = list;
            base.OkButton.IsEnabled = false;
            base.OkButton.IsDefault = true;
            Control control = null;
            Control control2 = null;
            switch (type)
            {
                case FieldMode.PlainText:
                    control = this.PlainTextBox;
                    control2 = this.SecretBox;
                    break;

                case FieldMode.Password:
                    control = this.SecretBox;
                    control2 = this.PlainTextBox;
                    break;
            }
            this.m_type = type;
            control.Visibility = Visibility.Visible;
            control2.Visibility = Visibility.Collapsed;
            control.Focus();
        }

        public string GetEnteredSecret()
        {
            if (this.m_type != FieldMode.PlainText)
            {
                return this.SecretBox.Password;
            }
            return this.PlainTextBox.Text;
        }

        public void SetEnteredSecret(string hashed)
        {
            if (this.m_type != FieldMode.PlainText)
            {
                this.SecretBox.Password = hashed;
            }
            else
            {
                this.PlainTextBox.Text = hashed;
            }
        }

        public TextBlock GetPromptLabel()
        {
            return this.PromptLabel;
        }

        public void SelectAllText()
        {
            if (this.m_type != FieldMode.PlainText)
            {
                this.SecretBox.SelectAll();
            }
            else
            {
                this.PlainTextBox.SelectAll();
            }
        }

        private void OnTextHodeCtrlChanged(object sender, TextChangedEventArgs e)
        {
            this.OkButton.IsEnabled = !string.IsNullOrWhiteSpace(this.PlainTextBox.Text);
        }

        private void OnPasswordHodeCtrlPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.OkButton.IsEnabled = !string.IsNullOrWhiteSpace(this.SecretBox.Password);
        }
    }
}
