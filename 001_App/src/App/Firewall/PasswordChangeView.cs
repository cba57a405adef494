namespace App.Firewall
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public sealed partial class PasswordChangeView : UserControl
    {
        public PasswordChangeView()
        {
            DataContext = this;
            InitializeComponent();
        }

        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(Resources2.ehy(884089531), typeof(bool), typeof(PasswordChangeView));

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(Resources2.ehy(884126531), typeof(string), typeof(PasswordChangeView));

        public static readonly DependencyProperty CurrentPasswordProperty = DependencyProperty.Register(Resources2.ehy(884145655), typeof(string), typeof(PasswordChangeView));

        public static readonly DependencyProperty CurrentPasswordRequiredProperty = DependencyProperty.Register(Resources2.ehy(884204768), typeof(bool), typeof(PasswordChangeView));

        public static readonly DependencyProperty PasswordErrorMessageProperty = DependencyProperty.Register(Resources2.ehy(884204766), typeof(string), typeof(PasswordChangeView));

        public static readonly DependencyProperty CurrentPasswordErrorMessageProperty = DependencyProperty.Register(Resources2.ehy(884204731), typeof(string), typeof(PasswordChangeView));

        public static readonly DependencyProperty ConfirmPasswordProperty = DependencyProperty.Register(Resources2.ehy(884092142), typeof(string), typeof(PasswordChangeView));

        public static readonly DependencyProperty ConfirmPasswordErrorMessageProperty = DependencyProperty.Register(Resources2.ehy(884204701), typeof(string), typeof(PasswordChangeView));

        public static readonly DependencyProperty ErrorMessageOrientationProperty = DependencyProperty.Register(Resources2.ehy(884204671), typeof(Orientation), typeof(PasswordChangeView));

        public static readonly DependencyProperty InformationMessageProperty = DependencyProperty.Register(Resources2.ehy(884204637), typeof(string), typeof(PasswordChangeView));

        public bool IsValid
        {
            get
            {
                object value = GetValue(IsValidProperty);
                if (value == null)
                {
                    return false;
                }
                return (bool)value;
            }

            private set
            {
                SetValue(IsValidProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the desired password.
        /// </summary>
        public string Password
        {
            get
            {
                return GetValue(PasswordProperty) as string;
            }

            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current password.  This is only required if <see cref="CurrentPasswordRequired"/> is <c>true</c>.
        /// </summary>
        /// <returns>
        /// The current password.
        /// </returns>
        public string CurrentPassword
        {
            get
            {
                return GetValue(CurrentPasswordProperty) as string;
            }

            set
            {
                SetValue(CurrentPasswordProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current password is required.
        /// </summary>
        /// <returns>
        /// True if the current password is required.
        /// </returns>
        public bool CurrentPasswordRequired
        {
            get
            {
                object value = GetValue(CurrentPasswordRequiredProperty);
                if (value == null)
                {
                    return false;
                }
                return (bool)value;
            }

            set
            {
                SetValue(CurrentPasswordRequiredProperty, value);
            }
        }

        /// <summary>
        /// Gets the password validation error message.
        /// </summary>
        /// <returns>
        /// The error message.
        /// </returns>
        public string PasswordErrorMessage
        {
            get
            {
                return GetValue(PasswordErrorMessageProperty) as string;
            }

            private set
            {
                SetValue(PasswordErrorMessageProperty, value);
            }
        }

        /// <summary>
        /// Gets the current password validation error message.
        /// </summary>
        /// <returns>
        /// The error message.
        /// </returns>
        public string CurrentPasswordErrorMessage
        {
            get
            {
                return GetValue(CurrentPasswordErrorMessageProperty) as string;
            }

            private set
            {
                SetValue(CurrentPasswordErrorMessageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the confirmation password.
        /// </summary>
        /// <returns>
        /// The password.
        /// </returns>
        public string ConfirmPassword
        {
            get
            {
                return GetValue(ConfirmPasswordProperty) as string;
            }

            set
            {
                SetValue(ConfirmPasswordProperty, value);
            }
        }

        /// <summary>
        /// Gets the confirmation password validation error message.
        /// </summary>
        /// <returns>
        /// The error message.
        /// </returns>
        public string ConfirmPasswordErrorMessage
        {
            get
            {
                return GetValue(ConfirmPasswordErrorMessageProperty) as string;
            }

            private set
            {
                SetValue(ConfirmPasswordErrorMessageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how error messages will be oriented within the UI.
        /// </summary>
        /// <returns>
        /// A value representing the orientation of error messages.
        /// </returns>
        public Orientation ErrorMessageOrientation
        {
            get
            {
                return (Orientation)GetValue(ErrorMessageOrientationProperty);
            }

            set
            {
                SetValue(ErrorMessageOrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value representing a message shown to the user.
        /// </summary>
        /// <returns>
        /// The message.
        /// </returns>
        public string InformationMessage
        {
            get
            {
                return GetValue(InformationMessageProperty) as string;
            }

            set
            {
                SetValue(InformationMessageProperty, value);
            }
        }

        private void OnCurrentPasswordChanged(object sender, RoutedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Password change event handler.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="T:System.Windows.RoutedEventArgs"/> instance containing the event data.
        /// </param>
        private void OnNewPasswordChanged(object sender, RoutedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Password change event handler.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="T:System.Windows.RoutedEventArgs"/> instance containing the event data.
        /// </param>
        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            Validate();
        }

        private void Validate()
        {
            string passwordError = string.Empty;
            string currentPasswordError = string.Empty;
            string confirmPasswordError = string.Empty;
            bool flag = Utilities.ValidatePairDetailed(CurrentPasswordRequired, CurrentPasswordBox.Password, NewPasswordBox.Password, ConfirmPasswordBox.Password, out passwordError, out currentPasswordError, out confirmPasswordError);
            PasswordErrorMessage = passwordError;
            CurrentPasswordErrorMessage = currentPasswordError;
            ConfirmPasswordErrorMessage = confirmPasswordError;
            // The dialog sends the new password it reads here (PasswordDialog.OnOkClick).
            CurrentPassword = CurrentPasswordBox.Password;
            Password = NewPasswordBox.Password;
            ConfirmPassword = ConfirmPasswordBox.Password;
            IsValid = flag;
        }
    }

}
