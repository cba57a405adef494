/*
 * Reads the current user's Internet Explorer proxy settings through WinHTTP and reduces the
 * configured proxy server to an HTTP host and port. ReadProxySettings fills its ref arguments only
 * when a proxy server string is returned, and it releases the native strings afterwards.
 */
using System;
using System.Runtime.InteropServices;
using App.Network;

internal static class ProxyHelper
{
	/// <summary>
	/// Field order and types must match the WinHTTP current-user proxy configuration struct. The
	/// nint fields receive pointers to Unicode strings that the caller must release.
	/// </summary>
	internal struct ProxyConfig
	{
		[MarshalAs(UnmanagedType.Bool)]
		public bool AutoDetect;

		public nint AutoConfigUrl;

		public nint ProxyServer;

		public nint ProxyBypass;
	}

	[DllImport("winhttp.dll", EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true)]
	private static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref ProxyConfig config);

	public static void ReadProxySettings(ref ProxyScheme proxyType, ref string proxyHost, ref int proxyPort, ref string proxyUsername, ref string proxyPassword)
	{
		ProxyConfig config = default(ProxyConfig);
		proxyType = ProxyScheme.None;
		// If the call fails or no proxy server is set, proxyType stays None and the other ref
		// arguments keep their incoming values.
		if (WinHttpGetIEProxyConfigForCurrentUser(ref config) && config.ProxyServer != IntPtr.Zero)
		{
			string text = Marshal.PtrToStringUni(config.ProxyServer);
			proxyType = ProxyScheme.HTTP;
			// A per-scheme list such as "http=host:port;https=host:port" is reduced to its http entry,
			// or to the first entry when there is none, and the scheme prefix is removed.
			string[] entries = text.Split(';');
			// Split always yields at least one element, so entries[0] exists. For
			// "http=p:8080;https=p:8443" this picks "http=p:8080", which becomes host "p" and port
			// 8080. A bare "p" gets port 80.
			text = (Array.Find(entries, e => e.Trim().StartsWith("http=", StringComparison.OrdinalIgnoreCase)) ?? entries[0]).Trim();
			if (text.Contains("="))
			{
				text = text.Substring(text.IndexOf('=') + 1);
			}
			if (text.Contains(":"))
			{
				int num = text.IndexOf(':');
				proxyHost = text.Substring(0, num);
				// int.Parse throws FormatException when the text after the first colon is not a
				// number, and the exception reaches the caller.
				proxyPort = int.Parse(text.Substring(num + 1));
			}
			else
			{
				proxyHost = text;
				proxyPort = 80;
			}
			Marshal.FreeHGlobal(config.ProxyServer);
		}
		if (config.AutoConfigUrl != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(config.AutoConfigUrl);
		}
		if (config.ProxyBypass != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(config.ProxyBypass);
		}
	}
}
