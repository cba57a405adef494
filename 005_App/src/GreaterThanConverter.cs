/*
 * A one-way WPF converter that returns true only when the bound int or uint is greater than a
 * threshold passed as a string parameter. Any other value type, a missing parameter or an
 * unparsable parameter gives false.
 */
using System;
using System.Windows.Data;

[ValueConversion(typeof(int), typeof(bool))]
internal sealed class GreaterThanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            if (parameter != null && parameter is string threshold)
            {
                if (value is int intValue &&
                    int.TryParse(threshold, out int intThreshold))
                {
                    return intValue > intThreshold;
                }

                // A uint value with threshold "-1" fails to parse here and falls through to false.
                if (value is uint uintValue &&
                    uint.TryParse(threshold, out uint uintThreshold))
                {
                    return uintValue > uintThreshold;
                }
            }
        }
        catch
        {
            // Ignore any conversion errors
        }
        // For example, value 5 with parameter "3" returns true earlier, while parameter "abc" ends
        // up here.
        return false;
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
