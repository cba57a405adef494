/*
 * Hosts boxes for the current, new and confirmation passwords and republishes their state as
 * dependency properties, so a parent can bind to the entered passwords, the per-field error
 * messages and an overall validity flag. Whenever OnPasswordChanged runs, UpdateValues reads all
 * three boxes, passes them to PasswordValidator.Validate and copies the results into these
 * properties. The constructor makes the control its own DataContext, so bindings in its markup
 * resolve against these properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Administration
{
    /// <summary>
    /// Interaction logic for PasswordChangeView.xaml
    /// </summary>
    public sealed partial class PasswordChangeView : UserControl
    {
        #region Public Variables

        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(nameof(IsValid), typeof(bool), typeof(PasswordChangeView));
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(nameof(Password), typeof(string), typeof(PasswordChangeView));
        public static readonly DependencyProperty CurrentPasswordProperty = DependencyProperty.Register(nameof(CurrentPassword), typeof(string), typeof(PasswordChangeView));
        public static readonly DependencyProperty CurrentPasswordRequiredProperty = DependencyProperty.Register(nameof(CurrentPasswordRequired), typeof(bool), typeof(PasswordChangeView));
        /// <summary>
        /// Written only by UpdateValues, as are the other two error-message properties, since their
        /// CLR setters are private.
        /// </summary>
        public static readonly DependencyProperty PasswordErrorMessageProperty = DependencyProperty.Register(nameof(PasswordErrorMessage), typeof(string), typeof(PasswordChangeView));
        public static readonly DependencyProperty CurrentPasswordErrorMessageProperty = DependencyProperty.Register(nameof(CurrentPasswordErrorMessage), typeof(string), typeof(PasswordChangeView));
        public static readonly DependencyProperty ConfirmPasswordProperty = DependencyProperty.Register(nameof(ConfirmPassword), typeof(string), typeof(PasswordChangeView));
        public static readonly DependencyProperty ConfirmPasswordErrorMessageProperty = DependencyProperty.Register(nameof(ConfirmPasswordErrorMessage), typeof(string), typeof(PasswordChangeView));
        /// <summary>
        /// Registered without metadata, so the default is the enum's zero value, Horizontal.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageOrientationProperty = DependencyProperty.Register(nameof(ErrorMessageOrientation), typeof(Orientation), typeof(PasswordChangeView));
        public static readonly DependencyProperty InformationMessageProperty = DependencyProperty.Register(nameof(InformationMessage), typeof(string), typeof(PasswordChangeView));

        public bool IsValid
        {
            get
            {
                var res = GetValue(IsValidProperty);
                // With no metadata the stored default is false, so a fresh control reports invalid
                // until UpdateValues first runs.
                return res == null ? false : (bool)res;
            }
            private set => SetValue(IsValidProperty, value);
        }

        public string Password
        {
            get => GetValue(PasswordProperty) as string;
            set => SetValue(PasswordProperty, value);

        }

        public string CurrentPassword
        {
            get => GetValue(CurrentPasswordProperty) as string;
            set => SetValue(CurrentPasswordProperty, value);
        }

        public bool CurrentPasswordRequired
        {
            get
            {
                var res = GetValue(CurrentPasswordRequiredProperty);
                // Defaults to false and is passed to the validator as its first argument on every
                // update.
                return res == null ? false : (bool)res;
            }
            set => SetValue(CurrentPasswordRequiredProperty, value);
        }

        public string PasswordErrorMessage
        {
            get => GetValue(PasswordErrorMessageProperty) as string;
            private set => SetValue(PasswordErrorMessageProperty, value);
        }

        public string CurrentPasswordErrorMessage
        {
            get => GetValue(CurrentPasswordErrorMessageProperty) as string;
            private set => SetValue(CurrentPasswordErrorMessageProperty, value);
        }

        public string ConfirmPassword
        {
            get => GetValue(ConfirmPasswordProperty) as string;
            set => SetValue(ConfirmPasswordProperty, value);
        }

        public string ConfirmPasswordErrorMessage
        {
            get => GetValue(ConfirmPasswordErrorMessageProperty) as string;
            private set => SetValue(ConfirmPasswordErrorMessageProperty, value);
        }

        public Orientation ErrorMessageOrientation
        {
            get => (Orientation)GetValue(ErrorMessageOrientationProperty);
            set => SetValue(ErrorMessageOrientationProperty, value);
        }

        public string InformationMessage
        {
            get => GetValue(InformationMessageProperty) as string;
            set => SetValue(InformationMessageProperty, value);
        }

        #endregion

        #region Constructor/Deconstructor

        public PasswordChangeView()
        {
            // This assignment comes before InitializeComponent, so bindings created while the
            // markup loads already see this control as their source. A parent that sets
            // DataContext on this control replaces it.
            DataContext = this;
            InitializeComponent();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads the three PasswordBox contents directly rather than the Password properties, so
        /// the boxes are what gets validated.
        /// </summary>
        private void UpdateValues()
        {
            string passwordError = string.Empty;
            string currentPasswordError = string.Empty;
            string confirmPasswordError = string.Empty;
            // Validate returns the overall result and fills one error string per field. Those
            // strings are copied out unchanged, so whatever it returns for a field that passes is
            // what clears that field's message.
            bool isValid = PasswordValidator.Validate(CurrentPasswordRequired, CurrentPasswordBox.Password, PasswordBox.Password, ConfirmPasswordBox.Password, out passwordError, out currentPasswordError, out confirmPasswordError);
            PasswordErrorMessage = passwordError;
            CurrentPasswordErrorMessage = currentPasswordError;
            ConfirmPasswordErrorMessage = confirmPasswordError;
            CurrentPassword = CurrentPasswordBox.Password;
            Password = PasswordBox.Password;
            ConfirmPassword = ConfirmPasswordBox.Password;
            // IsValid is assigned last, so when it changes, the password and error properties
            // already hold the values it describes for anything reacting to that change.
            IsValid = isValid;
        }

        /// <summary>
        /// A change in any one box revalidates all three, so errors reported for the other boxes
        /// are refreshed too.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateValues();
        }

        #endregion

    }
}
