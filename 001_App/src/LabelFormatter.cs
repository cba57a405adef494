/// <summary>
/// Maps a connection type to a short security label; any value other than SAE_CCMP and PSK_CCMP
/// falls back to "WPA2".
/// </summary>
sealed class LabelFormatter
{
    public static string GetLabel(ConnectionType authType)
    {
        switch (authType)
        {
            case ConnectionType.SAE_CCMP:
                return "WPA3";
            case ConnectionType.PSK_CCMP:
                return "WPA2/3";
            case ConnectionType.PSK_CCMP_TKIP:
                return "WPA2";
            default: return "WPA2";
        }
    }
}
