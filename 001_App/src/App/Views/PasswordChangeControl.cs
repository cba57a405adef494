using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace App.Views
{
    public sealed class PasswordChangeControl : UserControl, IComponentConnector
    {
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(StringResources.htg(-1781258624), typeof(bool), typeof(PasswordChangeControl));

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(StringResources.htg(-1781221751), typeof(string), typeof(PasswordChangeControl));

        public static readonly DependencyProperty CurrentPasswordProperty = DependencyProperty.Register(StringResources.htg(-1781209233), typeof(string), typeof(PasswordChangeControl));

        public static readonly DependencyProperty CurrentPasswordRequiredProperty = DependencyProperty.Register(StringResources.htg(-1781141984), typeof(bool), typeof(PasswordChangeControl));

        public static readonly DependencyProperty PasswordErrorMessageProperty = DependencyProperty.Register(StringResources.htg(-1781141954), typeof(string), typeof(PasswordChangeControl));

        public static readonly DependencyProperty CurrentPasswordErrorMessageProperty = DependencyProperty.Register(StringResources.htg(-1781141927), typeof(string), typeof(PasswordChangeControl));

        public static readonly DependencyProperty ConfirmPasswordProperty = DependencyProperty.Register(StringResources.htg(-1781258155), typeof(string), typeof(PasswordChangeControl));

        public static readonly DependencyProperty ConfirmPasswordErrorMessageProperty = DependencyProperty.Register(StringResources.htg(-1781141893), typeof(string), typeof(PasswordChangeControl));

        public static readonly DependencyProperty ErrorMessageOrientationProperty = DependencyProperty.Register(StringResources.htg(-1781141859), typeof(Orientation), typeof(PasswordChangeControl));

        public static readonly DependencyProperty InformationMessageProperty = DependencyProperty.Register(StringResources.htg(-1781141829), typeof(string), typeof(PasswordChangeControl));

        internal PasswordBox CurrentPasswordBox;

        internal PasswordBox NewPasswordBox;

        internal PasswordBox ConfirmPasswordBox;

        private bool _contentLoaded;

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

        public PasswordChangeControl()
        {
            base.DataContext = this;
            InitializeComponent();
        }

        private void OnCurrentPasswordChanged(object sender, RoutedEventArgs e)
        {
            Validate();
        }

        private void Validate()
        {
            string value = string.Empty;
            string value2 = string.Empty;
            string value3 = string.Empty;
            bool isValid = PasswordValidator.hjr(CurrentPasswordRequired, CurrentPasswordBox.Password, NewPasswordBox.Password, ConfirmPasswordBox.Password, out value, out value2, out value3);
            PasswordErrorMessage = value;
            CurrentPasswordErrorMessage = value2;
            ConfirmPasswordErrorMessage = value3;
            CurrentPassword = CurrentPasswordBox.Password;
            Password = NewPasswordBox.Password;
            ConfirmPassword = ConfirmPasswordBox.Password;
            IsValid = isValid;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!_contentLoaded)
            {
                _contentLoaded = true;
                Uri resourceLocator = new Uri(StringResources.htg(-1781141804), UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    CurrentPasswordBox = (PasswordBox)target;
                    CurrentPasswordBox.PasswordChanged += OnCurrentPasswordChanged;
                    break;
                case 2:
                    NewPasswordBox = (PasswordBox)target;
                    NewPasswordBox.PasswordChanged += delegate
                    {
                        Validate();
                    };
                    break;
                case 3:
                    ConfirmPasswordBox = (PasswordBox)target;
                    ConfirmPasswordBox.PasswordChanged += delegate
                    {
                        Validate();
                    };
                    break;
                default:
                    _contentLoaded = true;
                    break;
            }
        }
    }
}
