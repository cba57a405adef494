using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using LocalizationResources;

[ValueConversion(typeof(object), typeof(Boolean))]
sealed class EqualityValueConverter : IValueConverter
{
    /// <summary>
    /// Throws if the bound value is null; otherwise true when it equals the parameter, e.g. for
    /// radio button groups.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (value.Equals(parameter));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a true value writes the parameter back; false leaves the source unchanged.
        if (value.Equals(true))
            return parameter;
        else
            return Binding.DoNothing;
    }
}
