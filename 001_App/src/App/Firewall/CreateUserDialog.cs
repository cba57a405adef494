/*
 * Collects a username, an email and a password typed twice for a new user, with
 * MustChangePasswordNextLogin seeded from the current domain properties and exposed for binding.
 * Every edit re-runs UpdateOkButton, which enables OK only when all fields pass. The LostFocus and
 * confirm handlers flag the offending box red and set ErrorMessage, which raises PropertyChanged
 * so bound text refreshes. Because one ErrorMessage is shared, whichever check ran last decides
 * the shown text, and a passing check clears it.
 */
namespace App.Firewall
{
    using FirstFloor.ModernUI.Windows.Controls;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal sealed partial class CreateUserDialog : ModernDialog, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the border brush NameBox had at construction; fields that pass a check are reset
        /// to it rather than to a literal green.
        /// </summary>
        private Brush greenBorderBrush;
        private Brush redBorderBrush;
        private bool mustChangePasswordNextLogin = false;

        private string errorMessage = string.Empty;

        public CreateUserDialog()
        {
            // Set before InitializeComponent so bindings created from the markup resolve against
            // this dialog's ErrorMessage and MustChangePasswordNextLogin.
            DataContext = this;
            InitializeComponent();
            var buttons = new List<Button>();
            buttons.Add(OkButton);
            buttons.Add(CancelButton);
            Buttons = buttons;

            this.redBorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
            greenBorderBrush = this.NameBox.BorderBrush;

            // OK starts disabled because every field is empty; only UpdateOkButton turns it on.
            OkButton.IsEnabled = false;
            this.NameBox.MaxLength = 90;

            this.NameBox.Focus();

            this.MustChangePasswordNextLogin = MainApplication.Manager.CurrentDomainProperties.MustChangePasswordNextLogin;
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }

            set
            {
                errorMessage = value;
                this.RaisePropertyChanged("ErrorMessage");
            }
        }

        public bool MustChangePasswordNextLogin
        {
            get
            {
                return mustChangePasswordNextLogin;
            }

            set
            {
                // Skipping equal values avoids raising PropertyChanged when nothing changed.
                if (this.mustChangePasswordNextLogin != value)
                {
                    this.mustChangePasswordNextLogin = value;
                    this.RaisePropertyChanged("MustChangePasswordNextLogin");
                }
            }
        }
        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // The handler is read into a local once, so a subscriber removed between the null
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion // INotifyPropertyChanged implementation

        private void NameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateOkButton();
        }

        private void EmailBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateOkButton();
        }

        private void NewPasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateOkButton();
        }

        private void ConfirmPasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateOkButton();

            // This check runs only when the confirmation changes; editing NewPasswordBox
            // afterwards updates OK but leaves this border and message as they were.
            if (NewPasswordBox.Password != ConfirmPasswordBox.Password)
            {
                this.ConfirmPasswordBox.BorderBrush = this.redBorderBrush;
                this.ErrorMessage = "Password does not match confirmation";
            }
            else
            {
                this.ConfirmPasswordBox.BorderBrush = this.greenBorderBrush;
                this.ErrorMessage = string.Empty;
            }
        }

        private void UpdateOkButton()
        {
            // All five conditions must hold. For example, name "a", password "abcdefgh" typed
            // twice (length 8) and an address Utilities.IsValidEmail accepts give true, while a
            // 7-character password keeps OK disabled. The 8 matches minPasswordLength in
            // NewPasswordBox_LostFocus.
            OkButton.IsEnabled = !string.IsNullOrWhiteSpace(NameBox.Text) && !string.IsNullOrWhiteSpace(NewPasswordBox.Password) && 8 <= NewPasswordBox.Password.Length
                    && (NewPasswordBox.Password == ConfirmPasswordBox.Password) && Utilities.IsValidEmail(EmailBox.Text);
        }

        private void NameBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(NameBox.Text))
            {
                NameBox.BorderBrush = this.redBorderBrush;
                this.ErrorMessage = "Username cannot be empty";
            }
            else
            {
                NameBox.BorderBrush = this.greenBorderBrush;
                this.ErrorMessage = string.Empty;
            }
        }

        private void EmailBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Utilities.IsValidEmail(EmailBox.Text))
            {
                EmailBox.BorderBrush = this.redBorderBrush;
                this.ErrorMessage = "Please provide a valid email address";
            }
            else
            {
                EmailBox.BorderBrush = this.greenBorderBrush;
                this.ErrorMessage = string.Empty;
            }
        }

        private void NewPasswordBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only this message uses the variable; UpdateOkButton has its own literal 8, so both
            // must change together.
            int minPasswordLength = 8;

            if (NewPasswordBox.Password.Length < minPasswordLength)
            {
                this.NewPasswordBox.BorderBrush = redBorderBrush;
                this.ErrorMessage = string.Format("Password cannot be shorter than {0} characters", minPasswordLength);
            }
            else
            {
                this.NewPasswordBox.BorderBrush = greenBorderBrush;

                this.ErrorMessage = string.Empty;
            }
        }
    }
}
