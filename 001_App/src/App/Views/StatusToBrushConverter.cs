/*
 * Turns a flag, a latency and a connection status into a brush: green when the flag is set,
 * latency is at most 100 and status is Connected; otherwise orange when the flag is set and
 * latency is at most 200; red in every other case.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Views {
	internal sealed class StatusToBrushConverter:IMultiValueConverter {
		#region IMultiValueConverter Members

		public object Convert (object[] values, Type targetType, object parameter, CultureInfo culture) {
			// The casts expect bool, int and ConnectionStatus at positions 0 to 2; other types
			// throw.
			bool boolean=(bool)values[0];
			int latency=(int)values[1];
			NetworkSession.ConnectionStatus status=(NetworkSession.ConnectionStatus)values[2];
			if(boolean) {
				if(latency<=100&&status==NetworkSession.ConnectionStatus.Connected)
				{
					return new SolidColorBrush(Color.FromRgb(0x00, 0x99, 0x00));
				}
				else if(latency<=200)
				{
					return new SolidColorBrush(Color.FromRgb(0xFF, 0xA8, 0x00));
				} else {
					return new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x00));
				}
			} else {
				return new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x00));
			}
		}

		public object[] ConvertBack (object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new Exception("Not Support");
		}

		#endregion
	}
}
