/*
 * One-way multi-value converter giving the offset that centers a box inside its owner: half the
 * owner's width minus half the box's width.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

[ValueConversion(typeof(object[]), typeof(Double))]
public sealed class CenterOffsetConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        Double msgBoxWidth = 0;

        // An unset input returns NaN, because casting DependencyProperty.UnsetValue to Double
        // would throw.
        if (Enumerable.FirstOrDefault(values, x => x == DependencyProperty.UnsetValue) != null)
        {
            return Double.NaN;
        }

        Double ownerWidth = (Double)values[0];
        Double _msgBoxWidth = (Double)values[1];
        msgBoxWidth = _msgBoxWidth;

        // Example: owner 800, box 300 gives 400 - 150 = 250.
        return (ownerWidth / 2) - (msgBoxWidth / 2);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
