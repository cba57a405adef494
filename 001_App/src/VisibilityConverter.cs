/*
 * Maps a bound value to Visibility: anything System.Convert.ToBoolean reads as true shows the
 * element. Otherwise the element collapses, or is hidden but keeps its layout space when the
 * parameter is "HIDDEN_PARAMETER".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

[ValueConversion(typeof(object), typeof(Visibility))]
internal sealed class VisibilityConverter : IValueConverter
{
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value converts to false.
        if (System.Convert.ToBoolean(value))
            return Visibility.Visible;

        if (parameter != null && (string)parameter == "HIDDEN_PARAMETER")
            return Visibility.Hidden;

        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }

    #endregion IValueConverter Members
}
