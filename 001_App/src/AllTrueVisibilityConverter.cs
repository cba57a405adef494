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

public sealed class AllTrueVisibilityConverter : IMultiValueConverter
{
	public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
	{
		// Non-bool values are ignored, and an empty set counts as all true, so hiding is the
		// result when no bool is bound.
		if (value.OfType<bool>().All((bool v) => v))
		{
			// Only the exact parameter "NotGeneric" keeps layout space by returning Hidden; any
			// other or missing parameter collapses.
			if (parameter == null || (string)parameter != "NotGeneric")
			{
				return Visibility.Collapsed;
			}
			return Visibility.Hidden;
		}
		return Visibility.Visible;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
