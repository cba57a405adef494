using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Views
{
    /// <summary>
    /// Converts the connection flag, the latency and the VPN state into a status brush
    /// </summary>
    internal sealed class ConnectionStatusConverter : IMultiValueConverter
    {
        /// <summary>
        /// The order is fixed by the binding: bool connected, long latency, VpnState. The casts
        /// throw if a value is unset or has another type.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool isConnected = (bool)values[0];
            long latency = (long)values[1];
            VpnClientBase.VpnState vpnState = (VpnClientBase.VpnState)values[2];

            // Disconnected is always red, whatever the latency.
            if (!isConnected)
            {
                return new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }

            // Green needs both latency up to 100 and a Connected VPN. For example, 80 with the VPN
            // down gives amber.
            if (latency <= 100 && vpnState == VpnClientBase.VpnState.Connected)
            {
                return new SolidColorBrush(Color.FromRgb(0, 153, 0));
            }

            // Latency up to 200 without green gives amber. Above 200, for example 250, gives red.
            if (latency <= 200)
            {
                return new SolidColorBrush(Color.FromRgb(255, 168, 0));
            }

            return new SolidColorBrush(Color.FromRgb(255, 0, 0));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("ConvertBack is not supported.");
        }
    }
}
