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

internal static class PathHelper
{
	public static string GetDirectoryName(string path)
	{
		return Path.GetDirectoryName(path);
	}

	public static string GetFileName(string path)
	{
		return Path.GetFileName(path);
	}

	public static string Combine(string[] parts)
	{
		// Needs at least one part; an empty array throws on parts[0].
		string text = parts[0];
		for (int i = 1; i < parts.Length; i++)
		{
			text = Path.Combine(text, parts[i]);
		}
		return text;
	}
}
