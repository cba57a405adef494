#pragma warning disable CS1591

namespace App.Views
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// PasswordInputControl
    /// </summary>
    public sealed class PasswordInputControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.PasswordBox CurrentPasswordBox;
        
        internal System.Windows.Controls.PasswordBox NewPasswordBox;
        
        internal System.Windows.Controls.PasswordBox ConfirmPasswordBox;
        
        private bool contentLoaded;

        public PasswordInputControl()
        {
            this.DataContext = this;
			this.InitializeComponent();
        }

        #region Public Dependency Properties

        public static readonly System.Windows.DependencyProperty IsValidProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739781615), typeof(bool), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty PasswordProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739823643), typeof(string), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty CurrentPasswordProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739828899), typeof(string), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty CurrentPasswordRequiredProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739841327), typeof(bool), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty PasswordErrorMessageProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739841225), typeof(string), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty CurrentPasswordErrorMessageProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739841252), typeof(string), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty ConfirmPasswordProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739786193), typeof(string), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty ConfirmPasswordErrorMessageProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739841162), typeof(string), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty ErrorMessageOrientationProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739841192), typeof(System.Windows.Controls.Orientation), typeof(PasswordInputControl));

        public static readonly System.Windows.DependencyProperty InformationMessageProperty = System.Windows.DependencyProperty.Register(StringTable.Get(739841098), typeof(string), typeof(PasswordInputControl));
        
        #endregion

        #region Public Properties

        public bool IsValid
        {
            get
            {
                object value = this.GetValue(IsValidProperty);

                if (value == null)
                {
                    return false;
                }

                return (bool)value;
            }
            private set
            {
                this.SetValue(IsValidProperty, value);
            }
        }

        public string Password
        {
            get
            {
                return this.GetValue(PasswordProperty) as string;
            }
            set
            {
                this.SetValue(PasswordProperty, value);
            }
        }

        public string CurrentPassword
        {
            get
            {
                return this.GetValue(CurrentPasswordProperty) as string;
            }
            set { this.SetValue(CurrentPasswordProperty, value); }
        }

        public bool CurrentPasswordRequired
        {
            get
            {
                object value = this.GetValue(CurrentPasswordRequiredProperty);

                if (value == null)
                {
                    return false;
                }

                return (bool)value;
            }
            set
            {
                this.SetValue(CurrentPasswordRequiredProperty, value);
            }
        }

        public string PasswordErrorMessage
        {
            get
            {
                return this.GetValue(PasswordErrorMessageProperty) as string;
            }
            private set
            {
                this.SetValue(PasswordErrorMessageProperty, value);
            }
        }

        public string CurrentPasswordErrorMessage
        {
            get
            {
                return this.GetValue(CurrentPasswordErrorMessageProperty) as string;
            }
            private set
            {
                this.SetValue(CurrentPasswordErrorMessageProperty, value);
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return this.GetValue(ConfirmPasswordProperty) as string;
            }
            set
            {
                this.SetValue(ConfirmPasswordProperty, value);
            }
        }

        public string ConfirmPasswordErrorMessage
        {
            get
            {
                return this.GetValue(ConfirmPasswordErrorMessageProperty) as string;
            }
            private set
            {
                this.SetValue(ConfirmPasswordErrorMessageProperty, value);
            }
        }

        public System.Windows.Controls.Orientation ErrorMessageOrientation
        {
            get
            {
                return (Orientation)this.GetValue(ErrorMessageOrientationProperty);
            }
            set
            {
                this.SetValue(ErrorMessageOrientationProperty, value);
            }
        }

        public string InformationMessage
        {
            get
            {
                return this.GetValue(InformationMessageProperty) as string;
            }
            set
            {
                this.SetValue(InformationMessageProperty, value);
            }
        }
        #endregion
        
        #region Event Handlers
        
        private void OnNewPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ValidateInput();
        }
        
        private void OnConfirmPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ValidateInput();
        }

        private void ValidateInput()
        {
            string passwordErrorMessage = string.Empty;
            string currentPasswordErrorMessage = string.Empty;
            string confirmPasswordErrorMessage = string.Empty;

            bool isValid = Validation.ValidatePasswords(this.CurrentPasswordRequired, this.CurrentPasswordBox.Password, this.NewPasswordBox.Password, this.ConfirmPasswordBox.Password,
                out passwordErrorMessage, out currentPasswordErrorMessage, out confirmPasswordErrorMessage);

            this.PasswordErrorMessage = passwordErrorMessage;
            this.CurrentPasswordErrorMessage = currentPasswordErrorMessage;
            this.ConfirmPasswordErrorMessage = confirmPasswordErrorMessage;
            this.CurrentPassword = this.CurrentPasswordBox.Password;
            this.Password = this.NewPasswordBox.Password;
            this.ConfirmPassword = this.ConfirmPasswordBox.Password;

            this.IsValid = isValid;
        }
        #endregion

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(739841123), System.UriKind.Relative);
            
            #line 1 "..\..\PasswordControls\PasswordInputControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateHandlerDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        /// <summary>
        /// Connect
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.CurrentPasswordBox = ((System.Windows.Controls.PasswordBox)(target));
                
                #line 109 "..\..\PasswordControls\PasswordInputControl.xaml"
                this.CurrentPasswordBox.PasswordChanged += new System.Windows.RoutedEventHandler((object sender, System.Windows.RoutedEventArgs e) => { this.ValidateInput(); });
                
                #line default
                #line hidden
                return;
            case 2:
                this.NewPasswordBox = ((System.Windows.Controls.PasswordBox)(target));
                
                #line 112 "..\..\PasswordControls\PasswordInputControl.xaml"
                this.NewPasswordBox.PasswordChanged += new System.Windows.RoutedEventHandler(this.OnNewPasswordChanged);
                
                #line default
                #line hidden
                return;
            case 3:
                this.ConfirmPasswordBox = ((System.Windows.Controls.PasswordBox)(target));
                
                #line 114 "..\..\PasswordControls\PasswordInputControl.xaml"
                this.ConfirmPasswordBox.PasswordChanged += new System.Windows.RoutedEventHandler(this.OnConfirmPasswordChanged);
                
                #line default
                #line hidden
                return;
            }
            this.contentLoaded = true;
        }
    }
}
