using System;
using System.Globalization;
using System.Windows.Data;

[ValueConversion(typeof(object), typeof(bool))]
internal sealed class NotNullToBoolConverter : IValueConverter
{
    /// <summary>
    /// True for any non-null value, including empty strings and zero.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null;
    }

    /// <summary>
    /// Binding back always produces null.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
