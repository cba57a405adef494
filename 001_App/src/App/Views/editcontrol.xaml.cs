namespace App.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public sealed partial class EditControl : UserControl
    {
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(StringTable.ckx(-1248981650), typeof(bool), typeof(EditControl));
        public static readonly DependencyProperty IsTextMultilineProperty = DependencyProperty.Register(StringTable.ckx(-1248867441), typeof(bool), typeof(EditControl));
        public static readonly DependencyProperty PromptMessageProperty = DependencyProperty.Register(StringTable.ckx(-1248867471), typeof(string), typeof(EditControl));
        public static readonly DependencyProperty InputTextValueProperty = DependencyProperty.Register(StringTable.ckx(-1248867483), typeof(string), typeof(EditControl));
        public static readonly DependencyProperty InputTextMaximumLengthProperty = DependencyProperty.Register(StringTable.ckx(-1248867512), typeof(int), typeof(EditControl));

        public EditControl()
        {
            this.DataContext = this;
            this.InitializeComponent();
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (this.IsTextMultiline)
            {
                this.InputBox.TextWrapping = TextWrapping.Wrap;
                this.InputBox.AcceptsReturn = true;
                this.InputBox.Height = 100.0;
            }
            this.InputBox.Focus();
            this.InputBox.SelectAll();
        }

        private void OnInputTextChanged(object sender, TextChangedEventArgs e)
        {
            this.m_UpdateIsValid();
        }

        public bool IsValid
        {
            get
            {
                object obj2 = base.GetValue(IsValidProperty);
                if (obj2 == null)
                {
                    return false;
                }
                return (bool) obj2;
            }
            private set
            {
                base.SetValue(IsValidProperty, value);
            }
        }

        public bool IsTextMultiline
        {
            get
            {
                object obj2 = base.GetValue(IsTextMultilineProperty);
                if (obj2 == null)
                {
                    return false;
                }
                return (bool) obj2;
            }
            set
            {
                base.SetValue(IsTextMultilineProperty, value);
            }
        }

        public string PromptMessage
        {
            get
            {
                return (base.GetValue(PromptMessageProperty) as string);
            }
            set
            {
                base.SetValue(PromptMessageProperty, value);
            }
        }

        public string InputTextValue
        {
            get
            {
                return (base.GetValue(InputTextValueProperty) as string);
            }
            set
            {
                base.SetValue(InputTextValueProperty, value);
            }
        }

        public int InputTextMaximumLength
        {
            get
            {
                object obj2 = base.GetValue(InputTextMaximumLengthProperty);
                if (obj2 == null)
                {
                    return 0;
                }
                return (int) obj2;
            }
            set
            {
                base.SetValue(InputTextMaximumLengthProperty, value);
            }
        }

        private void m_UpdateIsValid()
        {
            bool flag = true;
            if (string.IsNullOrWhiteSpace(this.InputTextValue))
            {
                flag = false;
            }
            this.IsValid = flag;
        }
    }
}
