namespace Accounts.Passwords
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PasswordChangeForm.xaml
    /// </summary>
    public sealed partial class PasswordChangeForm : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="IsValid" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="Password" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="CurrentPassword" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentPasswordProperty = DependencyProperty.Register("CurrentPassword", typeof(string), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="CurrentPasswordRequired" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentPasswordRequiredProperty = DependencyProperty.Register("CurrentPasswordRequired", typeof(bool), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="PasswordErrorMessage" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty PasswordErrorMessageProperty = DependencyProperty.Register("PasswordErrorMessage", typeof(string), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="CurrentPasswordErrorMessage" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentPasswordErrorMessageProperty = DependencyProperty.Register("CurrentPasswordErrorMessage", typeof(string), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="ConfirmPassword" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConfirmPasswordProperty = DependencyProperty.Register("ConfirmPassword", typeof(string), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="ConfirmPasswordErrorMessage" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConfirmPasswordErrorMessageProperty = DependencyProperty.Register("ConfirmPasswordErrorMessage", typeof(string), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="ErrorMessageOrientation" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageOrientationProperty = DependencyProperty.Register("ErrorMessageOrientation", typeof(Orientation), typeof(PasswordChangeForm));

        /// <summary>
        /// Identifies the <see cref="InformationMessage" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty InformationMessageProperty = DependencyProperty.Register("InformationMessage", typeof(string), typeof(PasswordChangeForm));

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordChangeForm" /> class.
        /// </summary>
        public PasswordChangeForm()
        {
            // Set before InitializeComponent so bindings declared in the XAML resolve against this
            // control's own properties. A DataContext assigned by a containing element is replaced
            // here.
            DataContext = this;
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets whether the control has a valid password and confirm password.
        /// </summary>
        public bool IsValid
        {
            // The property is registered without metadata, so its default is false; the null
            // fallback keeps the getter returning false in any case.
            get { return (bool?)GetValue(IsValidProperty) ?? false; }
            // Only ValidatePassword assigns this, so consumers bind to it one way and read it as
            // the validation result.
            private set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets the new password.
        /// </summary>
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current password.
        /// </summary>
        public string CurrentPassword
        {
            get { return (string)GetValue(CurrentPasswordProperty); }
            set { SetValue(CurrentPasswordProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the current password is required.
        /// </summary>
        public bool CurrentPasswordRequired
        {
            get { return (bool?)GetValue(CurrentPasswordRequiredProperty) ?? false; }
            set { SetValue(CurrentPasswordRequiredProperty, value); }
        }

        /// <summary>
        /// Gets the new password error message.
        /// </summary>
        public string PasswordErrorMessage
        {
            get { return (string)GetValue(PasswordErrorMessageProperty); }
            private set { SetValue(PasswordErrorMessageProperty, value); }
        }

        /// <summary>
        /// Gets the current password error message.
        /// </summary>
        public string CurrentPasswordErrorMessage
        {
            get { return (string)GetValue(CurrentPasswordErrorMessageProperty); }
            private set { SetValue(CurrentPasswordErrorMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the confirm password.
        /// </summary>
        public string ConfirmPassword
        {
            get { return (string)GetValue(ConfirmPasswordProperty); }
            set { SetValue(ConfirmPasswordProperty, value); }
        }

        /// <summary>
        /// Gets the confirm password error message.
        /// </summary>
        public string ConfirmPasswordErrorMessage
        {
            get { return (string)GetValue(ConfirmPasswordErrorMessageProperty); }
            private set { SetValue(ConfirmPasswordErrorMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the orientation of the error message.
        /// </summary>
        public Orientation ErrorMessageOrientation
        {
            get { return (Orientation)GetValue(ErrorMessageOrientationProperty); }
            set { SetValue(ErrorMessageOrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the information message.
        /// </summary>
        public string InformationMessage
        {
            get { return (string)GetValue(InformationMessageProperty); }
            set { SetValue(InformationMessageProperty, value); }
        }

        /// <summary>
        /// Handles a change in any of the password boxes.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">A RoutedEventArgs containing the event data.</param>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // All three password boxes share this handler, so a keystroke in any box revalidates
            // all three fields together, including the match between the new and confirmation
            // passwords.
            this.CurrentPassword = this.CurrentPasswordBox.Password;
            this.Password = this.NewPasswordBox.Password;
            this.ConfirmPassword = this.ConfirmPasswordBox.Password;
            this.ValidatePassword();
        }

        /// <summary>
        /// Validates the new password.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "Properties naturally describe types.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "The complexity is required.")]
        private void ValidatePassword()
        {
            // These initial values are replaced by the out arguments of the validator call below.
            string passwordErrorMessage = string.Empty;
            string currentPasswordErrorMessage = string.Empty;
            string confirmPasswordErrorMessage = string.Empty;

            // The boxes are read directly because PasswordBox.Password is a plain CLR property,
            // not a dependency property, and cannot be the target of a binding.
            // CurrentPasswordRequired decides whether the current password takes part in
            // validation.
            var isValid = PasswordValidator.GetPasswordIsValid(this.CurrentPasswordRequired, this.CurrentPasswordBox.Password, this.NewPasswordBox.Password, this.ConfirmPasswordBox.Password, out passwordErrorMessage, out currentPasswordErrorMessage, out confirmPasswordErrorMessage);
            // Messages are published before IsValid, so anything reacting to a change in IsValid
            // already sees the matching messages.
            this.PasswordErrorMessage = passwordErrorMessage;
            this.CurrentPasswordErrorMessage = currentPasswordErrorMessage;
            this.ConfirmPasswordErrorMessage = confirmPasswordErrorMessage;
            // Assigned last; moving it above the message assignments would let listeners observe a
            // validity that disagrees with the displayed errors.
            this.IsValid = isValid;
        }
    }
}
