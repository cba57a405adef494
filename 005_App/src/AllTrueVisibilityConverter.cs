/*
 * Multi-value converter that returns Visible only when every bool among the bound values is true,
 * ignoring non-bool values. Otherwise, a parameter equal to one resolved constant gives Hidden,
 * and anything else gives Collapsed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public sealed class AllTrueVisibilityConverter : IMultiValueConverter
{
    #region METHODS

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // With no bool values at all, All is true, so the result is Visible.
        return values.OfType<bool>().All(value => value) ? Visibility.Visible : parameter != null && (string)parameter == StringResolver.StringConstant(1213837104) ? Visibility.Hidden : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    #endregion
}
