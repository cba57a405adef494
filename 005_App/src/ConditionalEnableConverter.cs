/*
 * Multi-binding converter that returns true only for exactly four booleans where the first two are
 * true and positions three and four are not the pair (false, true). ConvertBack always throws, so
 * the binding must be one-way.
 */
using System;
using System.Linq;
using System.Windows.Data;

/// <summary>
/// Enables a control when both flags are set and the default flags allow it.
/// </summary>
#region CustomMessageBox
public sealed partial class ConditionalEnableConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any count other than four, or any non-bool entry, returns false before the casts below
        // can throw.
        if (values.Length == 4)
        {
            if (!values.All(get => get is bool))
                return false;
        }
        else
        {
            return false;
        }

        bool button6Enabled = (bool)values[0];
        bool button7Enabled = (bool)values[1];
        bool button6IsDefault = (bool)values[2];
        bool button7IsDefault = (bool)values[3];

        // Example: (true, true, false, true) reaches the second check and returns false, while
        // (true, true, false, false) returns true.
        if (button6Enabled && button7Enabled)
        {
            if (button6IsDefault)
                return true;
            return !button7IsDefault;
        }

        return false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
#endregion
