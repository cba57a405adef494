using System.Windows.Controls;
using System.Windows;

namespace App
{
    public sealed partial class TextInputControl : UserControl
    {
        public TextInputControl()
        {
            DataContext = this;
            InitializeComponent();
        }

        public static readonly DependencyProperty IsValidProperty
            = DependencyProperty.Register(StringResources.Get(-2001884979), typeof(bool),
            typeof(TextInputControl), new PropertyMetadata());
        public static readonly DependencyProperty IsTextMultilineProperty
            = DependencyProperty.Register(StringResources.Get(-2001965609), typeof(bool), typeof
            (TextInputControl), new PropertyMetadata());
        public static readonly DependencyProperty PromptMessageProperty
            = DependencyProperty.Register(StringResources.Get(-2001965599), typeof(string), typeof
            (TextInputControl), new PropertyMetadata());
        public static readonly DependencyProperty InputTextValueProperty
            = DependencyProperty.Register(StringResources.Get(-2001965571), typeof(string), typeof
            (TextInputControl), new PropertyMetadata());
        public static readonly DependencyProperty InputTextMaximumLengthProperty
            = DependencyProperty.Register(StringResources.Get(-2001965816), typeof(int), typeof
            (TextInputControl), new PropertyMetadata());

        public bool IsValid
        {
            get
            {
                var value = GetValue(IsValidProperty);
                return value == null ? false : (bool)value;
            }
            private set
            {
                SetValue(IsValidProperty, value);
            }
        }
        public bool IsTextMultiline
        {
            get
            {
                var value = GetValue(IsTextMultilineProperty);
                return value == null ? false : (bool)value;
            }
            set
            {
                SetValue(IsTextMultilineProperty, value);
            }
        }
        public string PromptMessage
        {
            get
            {
                return GetValue(PromptMessageProperty) as string;
            }
            set
            {
                SetValue(PromptMessageProperty, value);
            }
        }
        public string InputTextValue
        {
            get
            {
                return GetValue(InputTextValueProperty) as string;
            }
            set
            {
                SetValue(InputTextValueProperty, value);
            }
        }
        public int InputTextMaximumLength
        {
            get
            {
                var value = GetValue(InputTextMaximumLengthProperty);
                return value == null ? default(int) : (int)value;
            }
            set
            {
                SetValue(InputTextMaximumLengthProperty, value);
            }
        }

        private void UpdateIsValid()
        {
            var isValid = true;

            if (string.IsNullOrWhiteSpace(InputTextValue))
            {
                isValid = false;
            }

            IsValid = isValid;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsTextMultiline)
            {
                InputBox.TextWrapping = TextWrapping.Wrap;
                InputBox.AcceptsReturn = true;
                InputBox.Height = 100;
            }

            InputBox.Focus();
            InputBox.SelectAll();
        }

        private void OnInputTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateIsValid();
        }
    }
}
