/*
 * Maps serial-port StopBits to the indices 0, 1 and 2 for One, OnePointFive and Two, and maps
 * those indices back. Convert throws ArgumentException for any other value, such as StopBits.None.
 * ConvertBack returns DependencyProperty.UnsetValue for any other integer, so the binding leaves
 * its source unchanged.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    [ValueConversion(typeof(StopBits), typeof(string))]
    internal sealed class StopBitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StopBits stopBits = (StopBits)value;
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
            throw new ArgumentException(StringResources.htg(-1781157948));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing needs a boxed int: a null value throws NullReferenceException, and any
            // other type throws InvalidCastException.
            int num = (int)value;
            if (num == 0)
            {
                return StopBits.One;
            }
            if (num == 1)
            {
                return StopBits.OnePointFive;
            }
            if (num == 2)
            {
                return StopBits.Two;
            }
            return DependencyProperty.UnsetValue;
        }
    }
}
