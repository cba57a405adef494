/*
 * Multi-binding converter that shows or collapses an element from two flags and a login identifier
 * type; a wrong count or any null input collapses it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using App.Views;

[ValueConversion(typeof(object), typeof(Visibility))]
internal sealed partial class MultiValueVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length != 3 || values.Any(v => v == null))
        {
            return Visibility.Collapsed;
        }
        bool first = (bool)values[0];
        bool second = (bool)values[1];
        bool isUsername = (LoginIdentifierType)values[2] == LoginIdentifierType.Username;
        // Hidden when the first flag is set, unless the second is also set and the type is
        // Username. Example: true, false, anything gives Collapsed; true, true, Username gives
        // Visible.
        if (first && !(second && isUsername))
        {
            return Visibility.Collapsed;
        }
        return Visibility.Visible;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
