/*
 * Value converter that gives true for any non-null bound value and false for null. ConvertBack
 * throws, so it supports one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Converts non-null objects to true bool.
/// </summary>
[ValueConversion(typeof(object), typeof(bool))]
internal sealed class NotNullToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
