/*
 * Two-way WPF value converter between FlowControl and an integer index. None, XonXoff and Hardware
 * map to 0, 1 and 2 in both directions, so both methods must change together if members are added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Views;
namespace App.Services {
    [System.Windows.Data.ValueConversion(typeof(FlowControl), typeof(int))]
    internal sealed class FlowControlConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, System.Type type, object parameter, System.Globalization.CultureInfo culture) {
            // The unboxing cast throws on a null value.
            FlowControl selection = (FlowControl)value;
            if (selection == FlowControl.None) {
                return 0;
            }
            if (selection == FlowControl.XonXoff) {
                return 1;
            }
            if (selection == FlowControl.Hardware) {
                return 2;
            }
            // Any other value, such as (FlowControl)5, ends here.
            throw new System.ArgumentException("");
        }
        public object ConvertBack(object value, System.Type type, object parameter, System.Globalization.CultureInfo culture) {
            int selection = (int)value;
            if (selection == 0) {
                return FlowControl.None;
            }
            if (selection == 1) {
                return FlowControl.XonXoff;
            }
            if (selection == 2) {
                return FlowControl.Hardware;
            }
            // Out-of-range indexes, for example -1, return UnsetValue, so no FlowControl value is
            // written back.
            return DependencyProperty.UnsetValue;
        }
    }
}
