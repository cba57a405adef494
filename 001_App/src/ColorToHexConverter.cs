/*
 * Turns a WPF Color into its text form with alpha forced to fully opaque; any other input gets a
 * string from ResourceStrings, and converting back always yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

[ValueConversion(typeof(object), typeof(Color))]
internal sealed class ColorToHexConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is Color)
		{
			Color color = (Color)value;
			// Alpha is replaced with 255, so a half-transparent red (A=128, R=255) still becomes
			// "#FFFF0000".
			return Color.FromArgb(byte.MaxValue, color.R, color.G, color.B).ToString();
		}
		return ResourceStrings.blv(739869513);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
