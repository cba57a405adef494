using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using App.Views;
using ControlCenter.ExternalAuthentication;
using Newtonsoft.Json;

[ValueConversion(typeof(int), typeof(Visibility))]
public sealed class EnumVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null || parameter == null)
		{
			return Visibility.Collapsed;
		}
		if (!(value is Enum))
		{
			return Visibility.Collapsed;
		}
		// Matches by enum member name text, so the parameter must spell the member name exactly,
		// case included.
		return value.ToString().Equals(parameter.ToString()) ? Visibility.Visible : Visibility.Collapsed;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
