/*
 * WPF binding converter that negates booleans in both directions, so a true source displays as
 * false and a false target writes back true.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace App.ServerMessages {
 internal sealed class InvertBoolConverter : System.Windows.Data.IValueConverter {
  public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
   if(value is bool)
    return !((bool)value);
   // Any value that isn't a bool, null included, is returned unchanged instead of failing.
   return value;
  }
  public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
   if(value is bool)
    return !((bool)value);
   return value;
  }
 }
}
