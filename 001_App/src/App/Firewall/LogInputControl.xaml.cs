using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace App.Firewall
{
    /// <summary>
    /// LogInputControl.xaml 的交互逻辑
    /// </summary>
    public sealed partial class PromptInputControl : UserControl
    {
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(Boolean), typeof(PromptInputControl));
        public static readonly DependencyProperty IsTextMultilineProperty = DependencyProperty.Register("IsTextMultiline", typeof(bool), typeof(PromptInputControl));
        public static readonly DependencyProperty PromptMessageProperty = DependencyProperty.Register("PromptMessage", typeof(string), typeof(PromptInputControl));
        public static readonly DependencyProperty InputTextValueProperty = DependencyProperty.Register("InputTextValue", typeof(string), typeof(PromptInputControl));
        public static readonly DependencyProperty InputTextMaximumLengthProperty = DependencyProperty.Register("InputTextMaximumLength", typeof(int), typeof(PromptInputControl));

        public PromptInputControl()
        {
            this.DataContext = this;

            InitializeComponent();
        }

        public bool IsValid
        {
            get { var o = this.GetValue(IsValidProperty); return o != null  ? (bool)o : false; }
            private set { this.SetValue(IsValidProperty, value); }
        }

        public bool IsTextMultiline
        {
            get { var o = this.GetValue(IsTextMultilineProperty); return o != null ? (bool)o : false; }
            set { this.SetValue(IsTextMultilineProperty, value); }
        }

        /// <summary>
        /// 输入框头部提示文本
        /// </summary>
        public string PromptMessage
        {
            get { return this.GetValue(PromptMessageProperty) as string; }
            set { this.SetValue(PromptMessageProperty, value); }
        }

        /// <summary>
        /// 最终输入的内容值
        /// </summary>
        public string InputTextValue
        {
            get { return this.GetValue(InputTextValueProperty) as string; }
            set { this.SetValue(InputTextValueProperty, value); }
        }

        public int InputTextMaximumLength
        {
            get { var o = this.GetValue(InputTextMaximumLengthProperty); return o != null ? (int)o : 0; }
            set { this.SetValue(InputTextMaximumLengthProperty, value); }
        }

        private void CheckValidity()
        {
            bool isOk = true;

            if (string.IsNullOrWhiteSpace(this.InputTextValue))
            {
                isOk = false;
            }

            this.IsValid = isOk;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsTextMultiline)
            {
                this.ValueTextBox.TextWrapping = System.Windows.TextWrapping.Wrap;
                this.ValueTextBox.AcceptsReturn = true;
                this.ValueTextBox.Height = 100;
            }

            this.ValueTextBox.Focus();
            this.ValueTextBox.SelectAll();
        }

        private void mainTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckValidity();
        }
    }
}
