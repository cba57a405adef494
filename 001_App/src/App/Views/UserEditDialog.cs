namespace App.Views
{
    using FirstFloor.ModernUI.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Media;

    internal sealed class UserEditDialog :
            ModernDialog, INotifyPropertyChanged, IComponentConnector
    {
        private Brush defaultBorderBrush;
        private Brush errorBorderBrush;
        private bool mustChangePasswordNextLogin;
        private bool isExternalIdentityProviderSupported;
        private bool useExternalIdentityProvider;
        private PropertyChangedEventHandler propertyChanged;
        internal TextBox NameTextBox;
        internal TextBox EmailTextBox;
        internal PasswordBox PasswordBox;
        internal PasswordBox ConfirmPasswordBox;
        internal TextBlock PasswordHintTextBlock;
        private bool contentLoaded;
        private string errorMessage;

        public UserEditDialog()
        {
            this.errorMessage = string.Empty;
            base.DataContext = this;
            this.InitializeComponent();
            List<Button> buttons = new List<Button>();
            buttons.Add(base.OkButton);
            buttons.Add(base.CancelButton);
            base.Buttons = buttons;
            this.defaultBorderBrush = this.NameTextBox.BorderBrush;
            this.errorBorderBrush = new SolidColorBrush(Colors.Red);
            base.OkButton.IsEnabled = false;
            this.NameTextBox.MaxLength = 90;
            this.NameTextBox.Focus();
            this.MustChangePasswordNextLogin = ShellApplication.Manager.CurrentDomainProperties.MustChangePasswordNextLogin;
            this.IsExternalIdentityProviderSupported = ShellApplication.Manager.CurrentDomainProperties.IsExternalIdentityProviderSupported;
        }

        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
            set
            {
                this.errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        public bool MustChangePasswordNextLogin
        {
            get
            {
                return this.mustChangePasswordNextLogin;
            }
            set
            {
                if (this.mustChangePasswordNextLogin != value)
                { 
                    this.mustChangePasswordNextLogin = value;
                    this.OnPropertyChanged("MustChangePasswordNextLogin");
                }
            }
        }

        public bool IsExternalIdentityProviderSupported
        {
            get
            {
                return this.isExternalIdentityProviderSupported;
            }
            set
            {
                if (this.isExternalIdentityProviderSupported != value)
                {
                    this.isExternalIdentityProviderSupported = value;
                    this.OnPropertyChanged("IsExternalIdentityProviderSupported");
                }
            }
        }

        public bool UseExternalIdentityProvider
        {
            get
            {
                return this.useExternalIdentityProvider;
            }
            set
            {
                if (this.UseExternalIdentityProvider != value)
                {
                    this.useExternalIdentityProvider = value;
                    this.OnPropertyChanged("UseExternalIdentityProvider");
                    this.OnPropertyChanged("IsEmailSpecifiableAtCreation");
                    if (!this.IsEmailSpecifiableAtCreation)
                        this.EmailTextBox.Text = string.Empty;
                    this.OnPropertyChanged("EmailText");
                }
            }
        }

        public bool IsEmailSpecifiableAtCreation
        {
            get
            {
                return this.UseExternalIdentityProvider ? ShellApplication.Manager.CurrentDomainProperties.IsEmailEditableForExternalAuthenticatedUsers : true;
            }
        }

        public string EmailText
        {
            get
            {
                if (this.IsEmailMandatory)
                    return "E-Mail:";
                else
                    return "E-Mail (optional):";
            }
        }

        public bool IsEmailMandatory
        {
            get
            {
                if (this.UseExternalIdentityProvider)
                    return ShellApplication.Manager.CurrentDomainProperties.ExternalAuthenticationMatchingField == LoginIdentifierType.Email;
                else
                    return false;
            }
        }

        public string UseExternalIdentityProviderCheckBoxExplanation
        {
            get
            {
                return "Credentials are checked by external authentication provider.";
            }
        }

        private void OnExternalIdentityProviderClick(object sender, RoutedEventArgs e)
        {
            this.ClearErrors();
            this.UpdateOkButton();
        }

        private void OnNameTextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateOkButton();
        }

        private void OnEmailTextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateOkButton();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            Button okButton = base.OkButton;
            if (string.IsNullOrWhiteSpace(NameTextBox.Text) || !UserEditDialog.IsEmailValid(EmailTextBox.Text, IsEmailMandatory) || (!UseExternalIdentityProvider && !(!string.IsNullOrWhiteSpace(PasswordBox.Password) && PasswordBox.Password.Length >= 8 && PasswordBox.Password == ConfirmPasswordBox.Password)))
                okButton.IsEnabled = false;
            else
                okButton.IsEnabled = true;
        }

        private void OnNameLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.NameTextBox.Text))
            {
                this.NameTextBox.BorderBrush = this.errorBorderBrush;
                this.ErrorMessage = "User Name is required.";
            }
            else
            {
                this.NameTextBox.BorderBrush = this.defaultBorderBrush;
                this.ErrorMessage = string.Empty;
            }
        }

        private void OnEmailLostFocus(object sender, RoutedEventArgs e)
        {
            if (!UserEditDialog.IsEmailValid(this.EmailTextBox.Text, this.UseExternalIdentityProvider))
            {
                this.EmailTextBox.BorderBrush = this.errorBorderBrush;
                this.ErrorMessage = "Email address, or user name in email address style, is required.";
            }
            else
            {
                this.EmailTextBox.BorderBrush = this.defaultBorderBrush;
                this.ErrorMessage = string.Empty;
            }
        }

        private void OnPasswordLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.PasswordBox.Password.Length < 8)
            {
                this.PasswordBox.BorderBrush = this.errorBorderBrush;
                this.ErrorMessage = string.Format("Password must be at least {0} characters.", 8);
            }
            else
            {
                this.PasswordBox.BorderBrush = this.defaultBorderBrush;
                this.ErrorMessage = string.Empty;
            }
        }

        private void ClearErrors()
        {
            this.ErrorMessage = string.Empty;
            this.NameTextBox.BorderBrush = this.defaultBorderBrush;
            this.EmailTextBox.BorderBrush = this.defaultBorderBrush;
            this.PasswordBox.BorderBrush = this.defaultBorderBrush;
            this.ConfirmPasswordBox.BorderBrush = this.defaultBorderBrush;
        }

        private static bool IsEmailValid(string email, bool isMandatory)
        {
            return isMandatory ? (!string.IsNullOrEmpty(email) ? Validation.IsValidEmail(email) : false) : Validation.IsValidEmail(email);
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler delegateBasket;
                do
                {
                    delegateBasket = propertyChangedEventHandler;
                    PropertyChangedEventHandler combineDelegates = (PropertyChangedEventHandler)Delegate.Combine((Delegate)delegateBasket, (Delegate)value);
                    propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, combineDelegates, delegateBasket);
                }
                while (propertyChangedEventHandler != delegateBasket);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler delegateBasket;
                do
                {
                    delegateBasket = propertyChangedEventHandler;
                    PropertyChangedEventHandler removeDelegates = (PropertyChangedEventHandler)Delegate.Remove((Delegate)delegateBasket, (Delegate)value);
                    propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, removeDelegates, delegateBasket);
                }
                while (propertyChangedEventHandler != delegateBasket);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged == null)
                return;
            this.propertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
                return;
            this.contentLoaded = true;
            Uri resourceLocator = new Uri("/dorrero.privador.application;component/Dialogs/IntroductionDialog.xaml", UriKind.Relative);
            Application.LoadComponent((object)this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((CheckBox)target).Click += new RoutedEventHandler(this.OnExternalIdentityProviderClick);
                    break;
                case 2:
                    this.NameTextBox = (TextBox)target;
                    this.NameTextBox.TextChanged += new TextChangedEventHandler(this.OnNameTextChanged);
                    this.NameTextBox.LostFocus += new RoutedEventHandler(this.OnNameLostFocus);
                    break;
                case 3:
                    this.EmailTextBox = (TextBox)target;
                    this.EmailTextBox.TextChanged += new TextChangedEventHandler(this.OnEmailTextChanged);
                    this.EmailTextBox.LostFocus += new RoutedEventHandler(this.OnEmailLostFocus);
                    break;
                case 4:
                    this.PasswordBox = (PasswordBox)target;
                    this.PasswordBox.PasswordChanged += new RoutedEventHandler(this.OnPasswordChanged);
                    this.PasswordBox.LostFocus += new RoutedEventHandler(this.OnPasswordLostFocus);
                    break;
                case 5:
                    this.ConfirmPasswordBox = (PasswordBox)target;
                    this.ConfirmPasswordBox.PasswordChanged += (RoutedEventHandler)((sender, e) =>
                    {
                        this.UpdateOkButton();
                        if (this.PasswordBox.Password != this.ConfirmPasswordBox.Password)
                        {
                            this.ConfirmPasswordBox.BorderBrush = this.errorBorderBrush;
                            this.ErrorMessage = "Passwords must match.";
                        }
                        else
                        {
                            this.ConfirmPasswordBox.BorderBrush = this.defaultBorderBrush;
                            this.ErrorMessage = string.Empty;
                        }
                    });
                    break;
                case 6:
                    this.PasswordHintTextBlock = (TextBlock)target;
                    break;
                default:
                    this.contentLoaded = true;
                    break;
            }
        }
    }
}
