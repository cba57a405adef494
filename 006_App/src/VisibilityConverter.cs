/*
 * Turns a bound value into a Visibility for WPF: values that convert to true hide the element and
 * false shows it, and conversion is one-way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

[ValueConversion(typeof(object), typeof(Visibility))]
sealed class VisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, 
        object parameter, CultureInfo culture)
    {
        // A null value converts to false, so it gives Visible.
        if (System.Convert.ToBoolean(value))
        {
            // "Reverse" selects Hidden, which keeps the element's layout space, instead of
            // Collapsed.
            if (parameter != null && (string)parameter == "Reverse")
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        else
        {
            return Visibility.Visible;
        }
    }

    public object ConvertBack(object value, Type targetType, 
        object parameter, CultureInfo culture)
    {
        return null;
    }
}
