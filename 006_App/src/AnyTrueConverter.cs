/*
 * WPF multi-binding converter: true when any bound value is a boolean true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

public sealed partial class AnyTrueConverter : IMultiValueConverter
{
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Non-boolean and null values are skipped; an empty or all-false set gives false.
        return values.OfType<bool>().Any(item => item is bool x && x) ? true : false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}
