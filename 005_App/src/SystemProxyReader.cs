/*
 * Reads the current user's proxy setting through WinHttpGetIEProxyConfigForCurrentUser and reports
 * an HTTP proxy host and port, or DeviceSettings.None when no proxy server is set. The native call
 * fills a struct with pointers to unmanaged strings, which are freed after reading.
 */
using System;
using System.Runtime.InteropServices;

internal static class SystemProxyReader
{
    internal struct WinHttpProxyInfo
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool AutoDetect;

        public nint AutoConfigUrl;

        public nint ProxyServer;

        public nint ProxyBypass;
    }

    [DllImport("winhttp.dll", EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true)]
    private static extern bool GetIEProxyConfigForCurrentUser(ref WinHttpProxyInfo proxyConfig);

    public static void ReadSystemProxy(ref DeviceSettings proxy, ref string host, ref int port, ref string secureHost, ref string secureport)
    {
        WinHttpProxyInfo pProxyConfig = default(WinHttpProxyInfo);
        // Setting None first means a failed call or an empty proxy server leaves None.
        proxy = DeviceSettings.None;
        if (GetIEProxyConfigForCurrentUser(ref pProxyConfig) && pProxyConfig.ProxyServer != IntPtr.Zero)
        {
            string text = Marshal.PtrToStringUni(pProxyConfig.ProxyServer);
            proxy = DeviceSettings.HTTP;
            // A per-scheme list such as "http=host:port;https=host:port" is reduced to its http entry,
            // or to the first entry when there is none, and the scheme prefix is removed.
            string[] entries = text.Split(';');
            text = (Array.Find(entries, e => e.Trim().StartsWith("http=", StringComparison.OrdinalIgnoreCase)) ?? entries[0]).Trim();
            if (text.Contains("="))
            {
                text = text.Substring(text.IndexOf('=') + 1);
            }
            // When the resolved marker is present, host is the text before the first colon and
            // port is the parsed rest, so proxy:8080 gives proxy and 8080. Otherwise the whole
            // text is the host and the port is 80.
            if (text.Contains(StringResolver.fgm(1213829272)))
            {
                int num = text.IndexOf(':');
                host = text.Substring(0, num);
                port = int.Parse(text.Substring(num + 1));
            }
            else
            {
                host = text;
                port = 80;
            }
            Marshal.FreeHGlobal(pProxyConfig.ProxyServer);
        }
        // The other two strings are freed even though only ProxyServer is read.
        if (pProxyConfig.AutoConfigUrl != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(pProxyConfig.AutoConfigUrl);
        }
        if (pProxyConfig.ProxyBypass != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(pProxyConfig.ProxyBypass);
        }
    }
}
