using System.Windows;
using System.Windows.Controls;

namespace App.Network
{
    internal static class PasswordBoxHelper
    {
        private static void OnBoundPasswordChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox;
            if ((passwordBox = (target as PasswordBox)) != null)
            {
                if (!GetBindPassword(target))
                {
                    return;
                }
                passwordBox.PasswordChanged -= HandlePasswordChanged;
                string newValue = (string)e.NewValue;
                if (!GetUpdatingPassword(passwordBox))
                {
                    passwordBox.Password = newValue;
                }
                passwordBox.PasswordChanged += HandlePasswordChanged;
                return;
            }
        }

        private static void OnBindPasswordChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox;
            if ((passwordBox = (target as PasswordBox)) == null)
            {
                return;
            }
            bool flag = (bool)e.OldValue;
            bool flag2 = (bool)e.NewValue;
            if (flag)
            {
                passwordBox.PasswordChanged -= HandlePasswordChanged;
            }
            if (flag2)
            {
                passwordBox.PasswordChanged += HandlePasswordChanged;
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox;
            if ((passwordBox = (sender as PasswordBox)) == null)
            {
                return;
            }
            SetUpdatingPassword(passwordBox, true);
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }

        public static void SetBindPassword(DependencyObject target, bool value)
        {
            target.SetValue(PasswordBoxHelper.BindPasswordProperty, value);
        }

        public static bool GetBindPassword(DependencyObject target)
        {
            return (bool)target.GetValue(PasswordBoxHelper.BindPasswordProperty);
        }

        public static string GetBoundPassword(DependencyObject target)
        {
            return (string)target.GetValue(PasswordBoxHelper.BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject target, string value)
        {
            target.SetValue(PasswordBoxHelper.BoundPasswordProperty, value);
        }

        private static bool GetUpdatingPassword(DependencyObject target)
        {
            return (bool)target.GetValue(PasswordBoxHelper.UpdatingPasswordProperty);
        }

        private static void SetUpdatingPassword(DependencyObject target, bool value)
        {
            target.SetValue(PasswordBoxHelper.UpdatingPasswordProperty, value);
        }

        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(StringDecoder.eai(-1160710862), typeof(string), typeof(PasswordBoxHelper), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPasswordProperty = DependencyProperty.RegisterAttached(StringDecoder.eai(-1160710898), typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, OnBindPasswordChanged));

        private static readonly DependencyProperty UpdatingPasswordProperty = DependencyProperty.RegisterAttached(StringDecoder.eai(-1160710883), typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false));
    }
}
