using System;
using System.Globalization;
using System.Windows.Data;

[ValueConversion(typeof(object), typeof(bool))]
sealed class BoolNegateConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Convert.ToBoolean turns null into false, so null displays as true; strings must be
        // "True" or "False", or it throws.
        return !System.Convert.ToBoolean(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Binding back to the source is not supported, so the binding must be one-way.
        throw new NotSupportedException();
    }
}
