/*
 * Static access to single shared instances of converters and stores used by the views. Each of the
 * eleven accessors creates its object on first use and returns the same instance on every later
 * call, so a constructor runs only when some caller first asks for that object.
 */
namespace App.Views
{
	internal static class ServiceLocator2
	{
		private static VisibilityConverter profiles;

		private static ConfigStore config;

		private static LogStore logs;

		private static DnsCache dns;

		private static VisibilityFromBoolConverter vpnService;

		private static EnumVisibilityConverter routes;

		private static AllTrueToVisibilityConverter tunnels;

		private static AllTrueVisibilityConverter monitor;

		private static SettingsStore settings;

		private static UpdateChecker3 updates;

		private static WidthToVisibilityConverter networkProbe;

		public static VisibilityConverter Profiles
		{
			get
			{
				if (profiles == null)
				{
					profiles = new VisibilityConverter();
				}
				return profiles;
			}
		}

		public static ConfigStore Config
		{
			get
			{
				if (config == null)
				{
					config = new ConfigStore();
				}
				return config;
			}
		}

		public static LogStore Logs
		{
			get
			{
				if (logs == null)
				{
					logs = new LogStore();
				}
				return logs;
			}
		}

		public static DnsCache Dns
		{
			get
			{
				if (dns == null)
				{
					dns = new DnsCache();
				}
				return dns;
			}
		}

		/// <summary>
		/// This is exposed as a method rather than a property, but it caches its instance the same
		/// way.
		/// </summary>
		public static VisibilityFromBoolConverter GetVpnService()
		{
			if (vpnService == null)
			{
				vpnService = new VisibilityFromBoolConverter();
			}
			return vpnService;
		}

		public static EnumVisibilityConverter Routes
		{
			get
			{
				if (routes == null)
				{
					routes = new EnumVisibilityConverter();
				}
				return routes;
			}
		}

		public static AllTrueToVisibilityConverter Tunnels
		{
			get
			{
				if (tunnels == null)
				{
					tunnels = new AllTrueToVisibilityConverter();
				}
				return tunnels;
			}
		}

		public static AllTrueVisibilityConverter Monitor
		{
			get
			{
				if (monitor == null)
				{
					monitor = new AllTrueVisibilityConverter();
				}
				return monitor;
			}
		}

		public static SettingsStore Settings
		{
			get
			{
				if (settings == null)
				{
					settings = new SettingsStore();
				}
				return settings;
			}
		}

		public static UpdateChecker3 Updates
		{
			get
			{
				if (updates == null)
				{
					updates = new UpdateChecker3();
				}
				return updates;
			}
		}

		/// <summary>
		/// Like GetVpnService, this is a method-style accessor with the same create-once caching.
		/// </summary>
		public static WidthToVisibilityConverter GetNetworkProbe()
		{
			if (networkProbe == null)
			{
				networkProbe = new WidthToVisibilityConverter();
			}
			return networkProbe;
		}
	}
}
