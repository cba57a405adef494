/*
 * Binding converter that tells whether an int or uint value is greater than the integer given as
 * the converter parameter; every other case yields false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

[ValueConversion(typeof(int), typeof(bool))]
internal sealed class GreaterThanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            // Example: value 5 with parameter "3" gives true. A parameter of "x", a non-string
            // parameter, or a long value all give false.
            if (parameter != null && parameter is string)
            {
                if (value is int)
                {
                    int number = (int)value;
                    int threshold = 0;
                    if (!int.TryParse((string)parameter, out threshold))
                    {
                        return false;
                    }
                    return number > threshold;
                }
                // The threshold is parsed in the value's own type, so a negative parameter such as
                // "-1" fails uint parsing and yields false.
                if (value is uint)
                {
                    uint number = (uint)value;
                    uint threshold = 0u;
                    if (!uint.TryParse((string)parameter, out threshold))
                    {
                        return false;
                    }
                    return number > threshold;
                }
            }
        }
        catch
        {
        }
        return false;
    }

    /// <summary>
    /// One-way only: converting back always yields null.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
