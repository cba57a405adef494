/*
 * Maps a numeric value to Visibility by reusing GreaterThanConverter and inverting its answer.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

[ValueConversion(typeof(int), typeof(Visibility))]
internal sealed class VisibilityFromBoolConverter : IValueConverter
{
    private readonly GreaterThanConverter greaterThan = new GreaterThanConverter();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        bool isGreater = false;
        object result = this.greaterThan.Convert(value, targetType, parameter, culture);
        if (result is bool)
        {
            isGreater = (bool)result;
        }
        // Example: value 5 with parameter "3" gives Collapsed. Values at or below the threshold,
        // non-numeric values and bad parameters all give Visible.
        return isGreater ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
