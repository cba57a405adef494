/*
 * Turns several bound values into a WPF Visibility: any true bool hides the target, as Collapsed
 * or as Hidden when the parameter is "Hidden", otherwise Visible.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public sealed class BoolsToVisibilityConverter : IMultiValueConverter
{
    #region IMultiValueConverter Members
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        // Entries that are not bool are ignored, so an empty array or an all-false array gives
        // Visible.
        if (value.OfType<bool>().Any(b => b))
        {
            if (parameter != null && (string)parameter == "Hidden")
                return Visibility.Hidden;
            return Visibility.Collapsed;
        }

        return Visibility.Visible;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    #endregion
}
