/*
 * Shows an overflow indicator when the bound element would need more width than it currently has.
 * It compares the element's unconstrained desired width with its actual laid-out width.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

public sealed class OverflowVisibilityConverter : IValueConverter
{
    #region METHODS

    public object Convert(object Control, Type targetType, object parameter, CultureInfo culture)
    {
        var Visibility = System.Windows.Visibility.Collapsed;
        Size size = new Size();

        if (Control == null)
        {
            return System.Windows.Visibility.Collapsed;
        }
        else
        {
            // A non-null value that isn't a FrameworkElement throws InvalidCastException.
            var animatedWrapPanel = (FrameworkElement)Control;
            // Measuring with infinite space makes DesiredSize the width the content wants. For
            // example, ActualWidth 300 against a desired 420 gives Visible, while 420 against 420
            // stays Collapsed.
            animatedWrapPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var width = animatedWrapPanel.ActualWidth;
            Size desiredSize = animatedWrapPanel.DesiredSize;

            size = desiredSize;

            if (width < size.Width)
            {
                Visibility = System.Windows.Visibility.Visible;
            }
        }

        return Visibility;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    #endregion
}
