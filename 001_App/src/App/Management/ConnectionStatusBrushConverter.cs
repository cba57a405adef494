/*
 * Picks a status brush for a WPF multi-binding from a connected flag, a ping and a connection
 * state: red when disconnected, green for a fully connected link at ping 100 or less, amber up to
 * 200, otherwise red.
 */
namespace App.Management
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    internal sealed class ConnectionStatusBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The three values must arrive in this order and with these types, or the casts throw.
            bool connected = (bool)values[0];
            int ping = (int)values[1];
            ConnectionModel.ConnectionState status = (ConnectionModel.ConnectionState)values[2];

            if (!connected)
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));

            // A ping of 80 in any other state falls through to amber.
            if (ping <= 100 && status == ConnectionModel.ConnectionState.Connected)
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 153, 0));

            if (ping <= 200)
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 168, 0));

            return new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // This converter only works one way, so a two-way binding fails here.
            throw new Exception("IsOneWay");
        }
    }
}
