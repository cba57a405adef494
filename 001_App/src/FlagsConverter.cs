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

internal sealed class FlagsConverter : IMultiValueConverter
{
	private sealed class FlagState
	{
		private bool hidden;

		private bool collapsed;

		public bool IsHidden()
		{
			return hidden;
		}

		public void SetHidden(bool value)
		{
			hidden = value;
		}

		public bool IsCollapsed()
		{
			return collapsed;
		}

		public void SetCollapsed(bool value)
		{
			collapsed = value;
		}
	}

	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		FlagState state = ExtractState(values, 3);
		if (state == null)
		{
			return false;
		}
		if (state.IsHidden())
		{
			return false;
		}
		// The first value overrides: when it is true the result is false whatever the capabilities
		// are.
		return state.IsCollapsed();
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}

	private static FlagState ExtractState(object[] values, int count)
	{
		// All three bindings must have resolved to the expected types; an unset value or a wrong
		// type yields null, which Convert turns into false.
		if (values.Length == count && !values.Any((object v) => v == DependencyProperty.UnsetValue) && values[0] is bool && values[1] is BrowserCapabilities && values[2] is BrowserCapabilities)
		{
			bool num = (bool)values[0];
			BrowserCapabilities browserCapabilities = (BrowserCapabilities)values[1];
			BrowserCapabilities caps = (BrowserCapabilities)values[2];
			FlagState obj = new FlagState();
			obj.SetHidden(num);
			// Collapsed is true when the two capability sets share no flag, e.g. 0b01 and 0b10
			// give None.
			obj.SetCollapsed((browserCapabilities & caps) == BrowserCapabilities.None);
			return obj;
		}
		return null;
	}
}
