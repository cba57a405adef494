/*
 * Converts between System.IO.Ports StopBits values and the integers 0, 1 and 2 for a WPF binding,
 * in both directions.
 */
using System;
using System.Windows.Data;
using System.IO.Ports;

namespace App.Views
{
    [ValueConversion(typeof(StopBits), typeof(string))]
    internal sealed class StopBitsToIndexConverter : IValueConverter
    {
        public object Convert(object values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            StopBits stopBits = (StopBits) values;
            if (stopBits == StopBits.One)
            {
                return 0;
            }

            if (stopBits == StopBits.OnePointFive)
            {
                return 1;
            }

            if (stopBits == StopBits.Two)
            {
                return 2;
            }

            // StopBits.None, or any other value, has no index and throws; a null or non-StopBits
            // input fails already at the cast.
            throw new ArgumentException("Unknown StopBits!");
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            int stopBitsValue = (int) value;
            if (stopBitsValue == 0)
            {
                return StopBits.One;
            }

            if (stopBitsValue == 1)
            {
                return StopBits.OnePointFive;
            }

            if (stopBitsValue == 2)
            {
                return StopBits.Two;
            }

            // Integers outside 0 to 2 return UnsetValue, which tells the binding no value was
            // produced; a non-int value throws at the cast.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
