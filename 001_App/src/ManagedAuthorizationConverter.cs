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

internal sealed class ManagedAuthorizationConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		// Exactly two values are required and the first must be a bool; anything else throws on
		// the cast or returns false.
		if (values == null || values.Length != 2 || !(bool)values[0])
		{
			return false;
		}
		// A missing or non-AuthorizationInfo second value is treated as not managed externally, so
		// it yields true.
		if (values[1] == null || !(values[1] is AuthorizationInfo))
		{
			return true;
		}
		return !((AuthorizationInfo)values[1]).IsAuthorizationManagedExternally;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
