using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Timers;

namespace App.Firewall
{
    internal sealed class DateTimeSettings : INotifyPropertyChanged
    {
        public enum TimeSyncMode { Manual, NTP };
		private TimeSyncMode mode;
		private Dictionary<TimeSyncMode, string> modeOptions;
		private bool useRemoteNtpServer;
		private string ntpServerAddress;
		private bool useLocalNtpServer;
		private bool localNtpServerToWiFi;
		private bool localNtpServerToWan;
		private bool localNtpServerToLan;
		private DateTime dateTime;
		private bool autoAdjustDst;
		private TimeZoneEntry selectedTimeZone;
		private ObservableCollection<TimeZoneEntry> timeZones;
		private DeviceConfig deviceConfig;
		private Timer timer;
		public DateTimeSettings(DeviceConfig config)
		{
			timeZones = new ObservableCollection<TimeZoneEntry>();
			timer = new Timer(1000.0);
			deviceConfig = config;
			// When either of the watched device properties changes, the zone list is rebuilt,
			// because the extra entry depends on the selected router.
			deviceConfig.PropertyChanged += new PropertyChangedEventHandler(OnDeviceConfigPropertyChanged);
			ModeOptions = new Dictionary<TimeSyncMode, string>
			{
				{ TimeSyncMode.Manual, StringTable.ehy(884193995) },
				{ TimeSyncMode.NTP, StringTable.ehy(884193974) }
			};
			LoadTimeZones();
			// Runs after LoadTimeZones, because Reset reads TimeZones[0]. It also sets
			// ApplyDateTime back to false, so a freshly built object does not count as pending.
			Reset();
			// Subscribed after Reset, so the initial setter calls (which stop the timer) never
			// race a tick. The timer is created stopped and is never started here.
			Timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
		}
		public TimeSyncMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				if (mode != value)
				{
					mode = value;
					OnPropertyChanged(StringTable.ehy(884193943));
					deviceConfig.ApplyDateTime = true;
					// A second notification goes out so that bindings for the derived mode-based
					// property refresh as well. The pending flag is set before that second
					// notification.
					OnPropertyChanged(StringTable.ehy(884193920));
				}
			}
		}
		public Dictionary<TimeSyncMode, string> ModeOptions
		{
			get
			{
				return modeOptions;
			}
			set
			{
				modeOptions = value;
				OnPropertyChanged(StringTable.ehy(884193893));
			}
		}
		public bool UseRemoteNTPServer
		{
			get
			{
				return useRemoteNtpServer;
			}
			set
			{
				// This compares through the property getter; it reads the same field directly.
				if (UseRemoteNTPServer != value)
				{
					useRemoteNtpServer = value;
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884193879));
				}
			}
		}
		public string NTPServerAddress
		{
			get
			{
				return ntpServerAddress;
			}
			set
			{
				if (ntpServerAddress != value)
				{
					ntpServerAddress = value;
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884193870));
				}
			}
		}
		public bool IsNTPTimeSynchronizationMode
		{
			get
			{
				return Mode == TimeSyncMode.NTP;
			}
		}
		public bool UseLocalNTPServer
		{
			get
			{
				return useLocalNtpServer;
			}
			set
			{
				if (UseLocalNTPServer != value)
				{
					useLocalNtpServer = value;
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884193831));
				}
			}
		}
		public bool LocalNTPServerInterfaceEnabledToWiFi
		{
			get
			{
				return localNtpServerToWiFi;
			}
			set
			{
				if (localNtpServerToWiFi != value)
				{
					localNtpServerToWiFi = value;
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884193823));
				}
			}
		}
		public bool LocalNTPServerInterfaceEnabledToWAN
		{
			get
			{
				return localNtpServerToWan;
			}
			set
			{
				if (localNtpServerToWan != value)
				{
					localNtpServerToWan = value;
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884192744));
				}
			}
		}
		public bool LocalNTPServerInterfaceEnabledToLAN
		{
			get
			{
				return localNtpServerToLan;
			}
			set
			{
				if (localNtpServerToLan != value)
				{
					localNtpServerToLan = value;
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884192690));
				}
			}
		}
		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// This runs on a thread-pool thread, not the UI thread, so the field update and change
			// notifications cross threads. dateTime is written here without a lock, while the
			// setter may write it at the same time.
			dateTime = dateTime.AddSeconds(1.0);
			// The same three notifications as in the DateTime setter, so every view bound to the
			// clock refreshes on each tick.
			OnPropertyChanged(StringTable.ehy(884192668));
			OnPropertyChanged(StringTable.ehy(884192649));
			OnPropertyChanged(StringTable.ehy(884192626));
		}
		public void Reset()
		{
			Mode = TimeSyncMode.Manual;
			UseRemoteNTPServer = false;
			NTPServerAddress = string.Empty;
			DateTime = System.DateTime.Now;
			AutoAdjustDst = true;
			// Throws if the list is empty. Because LoadTimeZones always builds a non-empty list,
			// the first built-in entry is the default zone.
			SelectedTimeZone = TimeZones[0];
			UseLocalNTPServer = false;
			LocalNTPServerInterfaceEnabledToWiFi = false;
			LocalNTPServerInterfaceEnabledToWAN = false;
			LocalNTPServerInterfaceEnabledToLAN = false;
			// Runs last on purpose: each setter above sets ApplyDateTime when its value changes,
			// so clearing it earlier would leave the settings marked pending straight after a
			// reset.
			deviceConfig.ApplyDateTime = false;
		}
		public DateTime DateTime
		{
			get
			{
				return dateTime;
			}
			set
			{
				if (dateTime != value)
				{
					// Any change to the clock stops the per-second tick, so the value the user set
					// stays fixed. Nothing in this class starts the timer again; that is left to
					// whoever owns Timer.
					Timer.Stop();
					dateTime = value;
					OnPropertyChanged(StringTable.ehy(884192668));
					OnPropertyChanged(StringTable.ehy(884192649));
					OnPropertyChanged(StringTable.ehy(884192626));
				}
			}
		}
		public DateTime Date
		{
			get
			{
				return DateTime.Date;
			}
			set
			{
				// The time of day is ignored in this check, so assigning the same day at another
				// time changes nothing.
				if (Date.Year != value.Year || Date.Month != value.Month || Date.Day != value.Day)
				{
					// Years after 2037 are clamped to 2037 while month and day are kept; because
					// year, month and day are passed separately, any other out-of-range part makes
					// the constructor throw. Seconds are always reset to zero, so picking a new
					// date drops the seconds that had ticked by.
					DateTime = new System.DateTime(value.Year > 2037 ? 2037 : value.Year, value.Month, value.Day, DateTime.Hour, DateTime.Minute, 0);
					deviceConfig.ApplyDateTime = true;
				}
			}
		}

		public int Hour
		{
			get
			{
				return DateTime.Hour;
			}
			set
			{
				if (Hour != value)
				{
					// Keeps date and minute and zeroes seconds. An hour outside 0 to 23 makes the
					// constructor throw before ApplyDateTime is set.
					DateTime = new System.DateTime(DateTime.Year, DateTime.Month, DateTime.Day, value, DateTime.Minute, 0);
					// Setting the pending flag here, not in the DateTime setter, means a change
					// made directly through DateTime, and the clock tick, never mark the settings
					// as pending.
					deviceConfig.ApplyDateTime = true;
				}
			}
		}
		public int Minute
		{
			get
			{
				return DateTime.Minute;
			}
			set
			{
				if (Minute != value)
				{
					// Keeps date and hour and zeroes seconds. A minute outside 0 to 59 throws.
					DateTime = new System.DateTime(DateTime.Year, DateTime.Month, DateTime.Day, DateTime.Hour, value, 0);
					deviceConfig.ApplyDateTime = true;
				}
			}
		}
		public bool IsDstSettingSupported
		{
			get
			{
                // A USB-connected device always supports DST, whether or not a router is selected.
                if (deviceConfig.IsUSB) return true;

                // With no router selected and no USB connection, DST is reported as unsupported.
                if(deviceConfig.SelectedRouter == null) return false;

				// Routers at level 1007 and above support DST only if they report the capability
				// flag. Lower levels are treated as always supporting it.
				if (deviceConfig.SelectedRouter.jar >= 1007) return (deviceConfig.SelectedRouter.jch() & NetworkFlags.wtd) == NetworkFlags.wtd;

				return true;
			}
		}
		public bool SelectedTimeZoneAutoAdjustDst
		{
			get
			{
				if (SelectedTimeZone == null)
				{
					// With no zone selected, automatic DST is reported as off.
					return false;
				}
				return SelectedTimeZone.dev();
			}
		}

		public int SelectedTimeZoneId
		{
			get
			{
				if (SelectedTimeZone != null)
				{
					// Falls back to 0 when no zone is selected.
					return SelectedTimeZone.dje_qB6DYZFDV54JZJSVWQBPD6GSW72_ejd;
				}
				else
					return 0;
			}
		}
		public bool AutoAdjustDst
		{
			get
			{
				return autoAdjustDst;
			}
			set
			{
				if (autoAdjustDst != value)
				{
					autoAdjustDst = value;
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884192609));
				}
			}
		}
		public ObservableCollection<TimeZoneEntry> TimeZones
		{
			get
			{
				return timeZones;
			}
			set
			{
				if (timeZones != value)
				{
					timeZones = value;
					OnPropertyChanged(StringTable.ehy(884192597));
				}
			}
		}
		public TimeZoneEntry SelectedTimeZone
		{
			get
			{
				return selectedTimeZone;
			}
			set
			{
				// A reference comparison, so two separately built entries with equal contents
				// still count as a change.
				if (selectedTimeZone != value)
				{
					selectedTimeZone = value;
					// Any change to the zone marks the settings as pending, including the first
					// assignment made by Reset (which then clears the flag).
					deviceConfig.ApplyDateTime = true;
					// The zone's derived properties, such as its DST flag and id, are notified
					// along with the zone itself.
					OnPropertyChanged(StringTable.ehy(884192581));
					OnPropertyChanged(StringTable.ehy(884192570));
					OnPropertyChanged(StringTable.ehy(884192542));
				}
			}
		}
		private void LoadTimeZones()
		{
			TimeZones = new ObservableCollection<TimeZoneEntry>
			{
				new TimeZoneEntry(1230, false, StringTable.ehy(884192505)),
				new TimeZoneEntry(1220, true, StringTable.ehy(884192478)),
				new TimeZoneEntry(1200, true, StringTable.ehy(884192445)),
				new TimeZoneEntry(1210, false, StringTable.ehy(884192369)),
				new TimeZoneEntry(1340, true, StringTable.ehy(884192343)),
				new TimeZoneEntry(1300, true, StringTable.ehy(884192280)),
				new TimeZoneEntry(1320, true, StringTable.ehy(884193244)),
				new TimeZoneEntry(1310, true, StringTable.ehy(884193170)),
				new TimeZoneEntry(1330, false, StringTable.ehy(884193127)),
				new TimeZoneEntry(1350, true, StringTable.ehy(884193101)),
				new TimeZoneEntry(1450, true, StringTable.ehy(884193062)),
				new TimeZoneEntry(1430, true, StringTable.ehy(884193054)),
				new TimeZoneEntry(1460, true, StringTable.ehy(884192994)),
				new TimeZoneEntry(1410, false, StringTable.ehy(884192989)),
				new TimeZoneEntry(1480, true, StringTable.ehy(884192949)),
				new TimeZoneEntry(1495, true, StringTable.ehy(884192942)),
				new TimeZoneEntry(1400, true, StringTable.ehy(884192911)),
				new TimeZoneEntry(1470, false, StringTable.ehy(884192872)),
				new TimeZoneEntry(1420, true, StringTable.ehy(884192845)),
				new TimeZoneEntry(1440, true, StringTable.ehy(884192781)),
				new TimeZoneEntry(1455, false, StringTable.ehy(884191721)),
				new TimeZoneEntry(1360, false, StringTable.ehy(884191687)),
				new TimeZoneEntry(1510, false, StringTable.ehy(884191649)),
				new TimeZoneEntry(1560, false, StringTable.ehy(884191643)),
				new TimeZoneEntry(1500, false, StringTable.ehy(884191604)),
				new TimeZoneEntry(1530, false, StringTable.ehy(884191575)),
				new TimeZoneEntry(1540, false, StringTable.ehy(884191567)),
				new TimeZoneEntry(1520, false, StringTable.ehy(884191491)),
				new TimeZoneEntry(1550, true, StringTable.ehy(884191485)),
				new TimeZoneEntry(1600, false, StringTable.ehy(884191444)),
				new TimeZoneEntry(1670, false, StringTable.ehy(884191416)),
				new TimeZoneEntry(1610, false, StringTable.ehy(884191361)),
				new TimeZoneEntry(1660, false, StringTable.ehy(884191350)),
				new TimeZoneEntry(1650, false, StringTable.ehy(884191320)),
				new TimeZoneEntry(1640, false, StringTable.ehy(884191287)),
				new TimeZoneEntry(1620, false, StringTable.ehy(884191249)),
				new TimeZoneEntry(1630, false, StringTable.ehy(884191243)),
				new TimeZoneEntry(1710, false, StringTable.ehy(884192227)),
				new TimeZoneEntry(1700, false, StringTable.ehy(884192198)),
				new TimeZoneEntry(1750, false, StringTable.ehy(884192167)),
				new TimeZoneEntry(1720, false, StringTable.ehy(884192138)),
				new TimeZoneEntry(1730, false, StringTable.ehy(884192064)),
				new TimeZoneEntry(1740, false, StringTable.ehy(884192038)),
				new TimeZoneEntry(1800, false, StringTable.ehy(884192002)),
				new TimeZoneEntry(1830, false, StringTable.ehy(884191997)),
				new TimeZoneEntry(1810, false, StringTable.ehy(884191957)),
				new TimeZoneEntry(1820, false, StringTable.ehy(884191946)),
				new TimeZoneEntry(1910, false, StringTable.ehy(884191919)),
				new TimeZoneEntry(1920, false, StringTable.ehy(884191865)),
				new TimeZoneEntry(1925, true, StringTable.ehy(884191808)),
				new TimeZoneEntry(1900, false, StringTable.ehy(884191801)),
				new TimeZoneEntry(1940, false, StringTable.ehy(884191767)),
				new TimeZoneEntry(1930, false, StringTable.ehy(884198901)),
				new TimeZoneEntry(2000, false, StringTable.ehy(884198893)),
				new TimeZoneEntry(2010, false, StringTable.ehy(884198821)),
				new TimeZoneEntry(2020, false, StringTable.ehy(884198815)),
				new TimeZoneEntry(2040, false, StringTable.ehy(884198761)),
				new TimeZoneEntry(2030, false, StringTable.ehy(884198721)),
				new TimeZoneEntry(2050, true, StringTable.ehy(884198712)),
				new TimeZoneEntry(2070, false, StringTable.ehy(884198678)),
				new TimeZoneEntry(2080, false, StringTable.ehy(884198642)),
				new TimeZoneEntry(2150, false, StringTable.ehy(884198634)),
				new TimeZoneEntry(2110, false, StringTable.ehy(884198594)),
				new TimeZoneEntry(2100, false, StringTable.ehy(884198570)),
				new TimeZoneEntry(2120, false, StringTable.ehy(884198530)),
				new TimeZoneEntry(2140, true, StringTable.ehy(884198524)),
				new TimeZoneEntry(2130, false, StringTable.ehy(884198489)),
				new TimeZoneEntry(2210, false, StringTable.ehy(884198448)),
				new TimeZoneEntry(2200, true, StringTable.ehy(884198445)),
				new TimeZoneEntry(2240, false, StringTable.ehy(884199419)),
				new TimeZoneEntry(2220, true, StringTable.ehy(884199390)),
				new TimeZoneEntry(2230, false, StringTable.ehy(884199353)),
				new TimeZoneEntry(2250, true, StringTable.ehy(884199319)),
				new TimeZoneEntry(2340, false, StringTable.ehy(884199288)),
				new TimeZoneEntry(2320, false, StringTable.ehy(884199262)),
				new TimeZoneEntry(2260, false, StringTable.ehy(884199229)),
				new TimeZoneEntry(2350, false, StringTable.ehy(884199191)),
				new TimeZoneEntry(2330, false, StringTable.ehy(884199158)),
				new TimeZoneEntry(2300, false, StringTable.ehy(884199123)),
				new TimeZoneEntry(2420, false, StringTable.ehy(884199102)),
				new TimeZoneEntry(2410, true, StringTable.ehy(884199027)),
				new TimeZoneEntry(2430, false, StringTable.ehy(884199000)),
				new TimeZoneEntry(2400, true, StringTable.ehy(884198955)),
				new TimeZoneEntry(2440, true, StringTable.ehy(884198912)),
				new TimeZoneEntry(2500, false, StringTable.ehy(884197858)),
				new TimeZoneEntry(2510, true, StringTable.ehy(884197825)),
				new TimeZoneEntry(2600, false, StringTable.ehy(884197817)),
				new TimeZoneEntry(1100, true, StringTable.ehy(884197789)),
				new TimeZoneEntry(1110, false, StringTable.ehy(884197748)),
				new TimeZoneEntry(1010, false, StringTable.ehy(884197719)),
				new TimeZoneEntry(980, false, StringTable.ehy(884197670)),
				new TimeZoneEntry(910, true, StringTable.ehy(884197634)),
				new TimeZoneEntry(950, false, StringTable.ehy(884197631)),
				new TimeZoneEntry(940, false, StringTable.ehy(884197596)),
				new TimeZoneEntry(920, true, StringTable.ehy(884197539)),
				new TimeZoneEntry(930, false, StringTable.ehy(884197535)),
				new TimeZoneEntry(970, true, StringTable.ehy(884197498)),
				new TimeZoneEntry(960, false, StringTable.ehy(884197446)),
				new TimeZoneEntry(900, true, StringTable.ehy(884197411)),
				new TimeZoneEntry(850, true, StringTable.ehy(884197376)),
				new TimeZoneEntry(800, true, StringTable.ehy(884198397)),
				new TimeZoneEntry(880, false, StringTable.ehy(884198340)),
				new TimeZoneEntry(810, true, StringTable.ehy(884198334)),
				new TimeZoneEntry(830, false, StringTable.ehy(884198297)),
				new TimeZoneEntry(860, true, StringTable.ehy(884198254)),
				new TimeZoneEntry(870, false, StringTable.ehy(884198219)),
				new TimeZoneEntry(710, false, StringTable.ehy(884198188)),
				new TimeZoneEntry(730, false, StringTable.ehy(884198142)),
				new TimeZoneEntry(700, true, StringTable.ehy(884198107)),
				new TimeZoneEntry(740, false, StringTable.ehy(884198058)),
				new TimeZoneEntry(750, true, StringTable.ehy(884198018)),
				new TimeZoneEntry(720, true, StringTable.ehy(884198013)),
				new TimeZoneEntry(610, false, StringTable.ehy(884197980)),
				new TimeZoneEntry(620, true, StringTable.ehy(884197950)),
				new TimeZoneEntry(640, true, StringTable.ehy(884196849)),
				new TimeZoneEntry(630, true, StringTable.ehy(884196817)),
				new TimeZoneEntry(600, false, StringTable.ehy(884196775)),
				new TimeZoneEntry(520, false, StringTable.ehy(884196740)),
				new TimeZoneEntry(510, true, StringTable.ehy(884196734)),
				new TimeZoneEntry(500, true, StringTable.ehy(884196684)),
				new TimeZoneEntry(410, true, StringTable.ehy(884196638)),
				new TimeZoneEntry(420, false, StringTable.ehy(884196576)),
				new TimeZoneEntry(400, true, StringTable.ehy(884196528)),
				new TimeZoneEntry(300, true, StringTable.ehy(884196483)),
				new TimeZoneEntry(310, false, StringTable.ehy(884196474)),
				new TimeZoneEntry(250, false, StringTable.ehy(884196426)),
				new TimeZoneEntry(210, true, StringTable.ehy(884196398)),
				new TimeZoneEntry(200, false, StringTable.ehy(884197363)),
				new TimeZoneEntry(110, false, StringTable.ehy(884197354))
			};
			if (deviceConfig.SelectedRouter != null)
			{
				if (deviceConfig.SelectedRouter.jcn() == RouterModel.ogi)
				{
					// This entry is added only for one router model, and is only present when a
					// router is selected at load time.
					TimeZones.Add(new TimeZoneEntry(0, false, StringTable.ehy(884197309)));
				}
			}
		}

		private void OnDeviceConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == StringTable.ehy(884193755) || e.PropertyName == StringTable.ehy(884193735))
			{
				OnPropertyChanged(StringTable.ehy(884197258));
				// Replaces the whole collection. SelectedTimeZone still holds an entry from the
				// old list, which is then no longer one of the TimeZones items.
				LoadTimeZones();
			}
		}
		public Timer Timer
		{
			get
			{
				return timer;
			}
			set
			{
				timer = value;
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first, so a subscriber removing itself on another
			// thread (for example the timer thread) cannot cause a null call between the check and
			// the invoke.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler == null)
			{
				return;
			}
			handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
