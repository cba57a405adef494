/*
 * Holds the editable date, time, time-zone and NTP settings for a RouterSettingsViewModel. Each
 * user-facing setter compares the new value with the stored one, stores it, sets the view model's
 * ApplyDateTime flag and raises PropertyChanged, so bindings refresh and the view model knows this
 * section has pending edits. A one-second timer advances the stored clock while it runs, and any
 * explicit write to DateTime stops it. The time-zone list is rebuilt when the view model reports
 * either of two property changes, and the selection is carried over by code. The constructor must
 * create the timer and the list before Reset runs, because Reset reads both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Timers;

namespace App.Firewall
{
    /// <summary>
    /// Every change notification goes through OnPropertyChanged. The instance subscribes to the
    /// shared view model's PropertyChanged event, so that view model holds a reference to it.
    /// </summary>
    internal sealed class DateTimeSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Manual is the enum's zero value, so a new instance already reports Manual before Reset
        /// runs, and Reset's Mode assignment then changes nothing.
        /// </summary>
        public enum TimeSyncMode { Manual, NTP };
		private TimeSyncMode mode;
		/// <summary>
		/// Maps each mode to the text shown for it; it is filled once in the constructor.
		/// </summary>
		private Dictionary<TimeSyncMode, string> modeOptions;
		private bool useRemoteNtpServer;
		private string ntpServerAddress;
		private bool useLocalNtpServer;
		private bool localNtpServerToWiFi;
		private bool localNtpServerToWan;
		private bool localNtpServerToLan;
		private DateTime dateTime;
		private bool autoAdjustDst;
		/// <summary>
		/// Expected to be one of the entries in timeZones. It is null only until Reset first
		/// selects an entry.
		/// </summary>
		private RuleSettings selectedTimeZone;
		private ObservableCollection<RuleSettings> timeZones;
		/// <summary>
		/// Shared owner of the router configuration. Edits here set its ApplyDateTime flag, and its
		/// PropertyChanged events trigger the time-zone reload.
		/// </summary>
		private RouterSettingsViewModel deviceConfig;
		/// <summary>
		/// Ticks every 1000 ms and drives OnTimerElapsed; created here so Reset can already call
		/// Timer.Stop through the DateTime setter.
		/// </summary>
		private Timer timer;
		public DateTimeSettings(RouterSettingsViewModel config)
		{
			// A placeholder list; LoadTimeZones replaces it through the TimeZones setter before
			// Reset reads TimeZones[0].
			timeZones = new ObservableCollection<RuleSettings>();
			timer = new Timer(1000.0);
			// Must be assigned before Reset and LoadTimeZones, because the setters write
			// deviceConfig.ApplyDateTime and LoadTimeZones reads SelectedRouter.
			deviceConfig = config;
			deviceConfig.PropertyChanged += new PropertyChangedEventHandler(OnDeviceConfigPropertyChanged);
			ModeOptions = new Dictionary<TimeSyncMode, string>
			{
				{ TimeSyncMode.Manual, StringTable.ehy(884193995) },
				{ TimeSyncMode.NTP, StringTable.ehy(884193974) }
			};
			LoadTimeZones();
			// Reset ends by clearing ApplyDateTime, so the defaults it writes do not count as
			// pending edits.
			Reset();
			// Attached after Reset, so the initial DateTime assignment happens before any tick is
			// handled.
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
					// Raises two notifications: one for the mode itself and one after
					// ApplyDateTime is set.
					OnPropertyChanged(StringTable.ehy(884193943));
					deviceConfig.ApplyDateTime = true;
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
		/// <summary>
		/// Derived from Mode and has no backing field, so it refreshes only when a notification
		/// covering it is raised.
		/// </summary>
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
		/// <summary>
		/// Writes the field directly instead of going through the DateTime setter, so a tick does
		/// not stop the timer that raised it. Example: 10:15:59 becomes 10:16:00. It raises the
		/// same three notifications as the DateTime setter.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			dateTime = dateTime.AddSeconds(1.0);
			OnPropertyChanged(StringTable.ehy(884192668));
			OnPropertyChanged(StringTable.ehy(884192649));
			OnPropertyChanged(StringTable.ehy(884192626));
		}
		/// <summary>
		/// Restores defaults through the public setters so each one raises its notifications. Each
		/// setter sets ApplyDateTime, so the flag is cleared again on the final line.
		/// </summary>
		public void Reset()
		{
			Mode = TimeSyncMode.Manual;
			UseRemoteNTPServer = false;
			NTPServerAddress = string.Empty;
			DateTime = System.DateTime.Now;
			AutoAdjustDst = true;
			// Selects the first entry of the list, which is code 1230 in the order LoadTimeZones
			// builds. This throws if the list is empty.
			SelectedTimeZone = TimeZones[0];
			UseLocalNTPServer = false;
			LocalNTPServerInterfaceEnabledToWiFi = false;
			LocalNTPServerInterfaceEnabledToWAN = false;
			LocalNTPServerInterfaceEnabledToLAN = false;
			deviceConfig.ApplyDateTime = false;
		}
		/// <summary>
		/// Unlike the Date, Hour and Minute setters, this setter does not set ApplyDateTime, so
		/// Reset can load the current time without marking an edit.
		/// </summary>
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
					// Any explicit change freezes the running clock, so an edited value is not
					// moved forward by later ticks.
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
				// Compares only the calendar day and ignores the time of day, so a value with a
				// different time but the same day is ignored.
				if (Date.Year != value.Year || Date.Month != value.Month || Date.Day != value.Day)
				{
					// Keeps the current hour and minute, sets seconds to zero and caps the year at
					// 2037. Example: 2040-03-05 with the clock at 14:27:33 gives 2037-03-05
					// 14:27:00.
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
					// Rebuilds the value with seconds set to zero. Example: at 10:15:42, setting
					// Hour to 11 gives 11:15:00. An hour outside 0–23 makes the DateTime
					// constructor throw.
					DateTime = new System.DateTime(DateTime.Year, DateTime.Month, DateTime.Day, value, DateTime.Minute, 0);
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
					// Also sets seconds to zero. Example: at 10:15:42, setting Minute to 20 gives
					// 10:20:00.
					DateTime = new System.DateTime(DateTime.Year, DateTime.Month, DateTime.Day, DateTime.Hour, value, 0);
					deviceConfig.ApplyDateTime = true;
				}
			}
		}
		/// <summary>
		/// Worked cases: a USB configuration gives true; no selected router gives false; firmware
		/// build 1006 gives true whatever its capabilities; build 1007 or later gives true only if
		/// the DstSetting bit is set in GetCapabilities.
		/// </summary>
		public bool IsDstSettingSupported
		{
			get
			{
                if (deviceConfig.IsUSB) return true;

                if(deviceConfig.SelectedRouter == null) return false;

				// Masks out just the DstSetting bit and compares it with the flag itself, so other
				// capability bits do not affect the result.
				if (deviceConfig.SelectedRouter.FirmwareBuild >= 1007) return (deviceConfig.SelectedRouter.GetCapabilities() & DeviceCapabilities.DstSetting) == DeviceCapabilities.DstSetting;

				return true;
			}
		}
		public bool SelectedTimeZoneAutoAdjustDst
		{
			get
			{
				// Reports false while nothing is selected rather than throwing.
				if (SelectedTimeZone == null)
				{
					return false;
				}
				return SelectedTimeZone.AutoAdjustDst;
			}
		}

		public int SelectedTimeZoneId
		{
			get
			{
				if (SelectedTimeZone != null)
				{
					// Code 0 is also used by the extra entry added for DeviceModel.ogi routers, so
					// a result of 0 does not by itself mean nothing is selected.
					return SelectedTimeZone.Code;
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
		public ObservableCollection<RuleSettings> TimeZones
		{
			get
			{
				return timeZones;
			}
			set
			{
				// Only a different collection instance raises the notification; changes to the
				// entries of the current list do not pass through here.
				if (timeZones != value)
				{
					timeZones = value;
					OnPropertyChanged(StringTable.ehy(884192597));
				}
			}
		}
		public RuleSettings SelectedTimeZone
		{
			get
			{
				return selectedTimeZone;
			}
			set
			{
				// Compares by reference, so picking a different RuleSettings object with the same
				// code still counts as a change and sets ApplyDateTime.
				if (selectedTimeZone != value)
				{
					selectedTimeZone = value;
					// Raises three notifications: the selection plus two values derived from it,
					// such as the DST flag and the id.
					deviceConfig.ApplyDateTime = true;
					OnPropertyChanged(StringTable.ehy(884192581));
					OnPropertyChanged(StringTable.ehy(884192570));
					OnPropertyChanged(StringTable.ehy(884192542));
				}
			}
		}
		private void LoadTimeZones()
		{
			// Assigns through the TimeZones setter, so every reload creates a new collection and
			// notifies bindings. Each entry holds an integer code, a flag and a display string.
			// The entries are not sorted by code, and the first one is the Reset default.
			TimeZones = new ObservableCollection<RuleSettings>
			{
				new RuleSettings(1230, false, StringTable.ehy(884192505)),
				new RuleSettings(1220, true, StringTable.ehy(884192478)),
				new RuleSettings(1200, true, StringTable.ehy(884192445)),
				new RuleSettings(1210, false, StringTable.ehy(884192369)),
				new RuleSettings(1340, true, StringTable.ehy(884192343)),
				new RuleSettings(1300, true, StringTable.ehy(884192280)),
				new RuleSettings(1320, true, StringTable.ehy(884193244)),
				new RuleSettings(1310, true, StringTable.ehy(884193170)),
				new RuleSettings(1330, false, StringTable.ehy(884193127)),
				new RuleSettings(1350, true, StringTable.ehy(884193101)),
				new RuleSettings(1450, true, StringTable.ehy(884193062)),
				new RuleSettings(1430, true, StringTable.ehy(884193054)),
				new RuleSettings(1460, true, StringTable.ehy(884192994)),
				new RuleSettings(1410, false, StringTable.ehy(884192989)),
				new RuleSettings(1480, true, StringTable.ehy(884192949)),
				new RuleSettings(1495, true, StringTable.ehy(884192942)),
				new RuleSettings(1400, true, StringTable.ehy(884192911)),
				new RuleSettings(1470, false, StringTable.ehy(884192872)),
				new RuleSettings(1420, true, StringTable.ehy(884192845)),
				new RuleSettings(1440, true, StringTable.ehy(884192781)),
				new RuleSettings(1455, false, StringTable.ehy(884191721)),
				new RuleSettings(1360, false, StringTable.ehy(884191687)),
				new RuleSettings(1510, false, StringTable.ehy(884191649)),
				new RuleSettings(1560, false, StringTable.ehy(884191643)),
				new RuleSettings(1500, false, StringTable.ehy(884191604)),
				new RuleSettings(1530, false, StringTable.ehy(884191575)),
				new RuleSettings(1540, false, StringTable.ehy(884191567)),
				new RuleSettings(1520, false, StringTable.ehy(884191491)),
				new RuleSettings(1550, true, StringTable.ehy(884191485)),
				new RuleSettings(1600, false, StringTable.ehy(884191444)),
				new RuleSettings(1670, false, StringTable.ehy(884191416)),
				new RuleSettings(1610, false, StringTable.ehy(884191361)),
				new RuleSettings(1660, false, StringTable.ehy(884191350)),
				new RuleSettings(1650, false, StringTable.ehy(884191320)),
				new RuleSettings(1640, false, StringTable.ehy(884191287)),
				new RuleSettings(1620, false, StringTable.ehy(884191249)),
				new RuleSettings(1630, false, StringTable.ehy(884191243)),
				new RuleSettings(1710, false, StringTable.ehy(884192227)),
				new RuleSettings(1700, false, StringTable.ehy(884192198)),
				new RuleSettings(1750, false, StringTable.ehy(884192167)),
				new RuleSettings(1720, false, StringTable.ehy(884192138)),
				new RuleSettings(1730, false, StringTable.ehy(884192064)),
				new RuleSettings(1740, false, StringTable.ehy(884192038)),
				new RuleSettings(1800, false, StringTable.ehy(884192002)),
				new RuleSettings(1830, false, StringTable.ehy(884191997)),
				new RuleSettings(1810, false, StringTable.ehy(884191957)),
				new RuleSettings(1820, false, StringTable.ehy(884191946)),
				new RuleSettings(1910, false, StringTable.ehy(884191919)),
				new RuleSettings(1920, false, StringTable.ehy(884191865)),
				new RuleSettings(1925, true, StringTable.ehy(884191808)),
				new RuleSettings(1900, false, StringTable.ehy(884191801)),
				new RuleSettings(1940, false, StringTable.ehy(884191767)),
				new RuleSettings(1930, false, StringTable.ehy(884198901)),
				new RuleSettings(2000, false, StringTable.ehy(884198893)),
				new RuleSettings(2010, false, StringTable.ehy(884198821)),
				new RuleSettings(2020, false, StringTable.ehy(884198815)),
				new RuleSettings(2040, false, StringTable.ehy(884198761)),
				new RuleSettings(2030, false, StringTable.ehy(884198721)),
				new RuleSettings(2050, true, StringTable.ehy(884198712)),
				new RuleSettings(2070, false, StringTable.ehy(884198678)),
				new RuleSettings(2080, false, StringTable.ehy(884198642)),
				new RuleSettings(2150, false, StringTable.ehy(884198634)),
				new RuleSettings(2110, false, StringTable.ehy(884198594)),
				new RuleSettings(2100, false, StringTable.ehy(884198570)),
				new RuleSettings(2120, false, StringTable.ehy(884198530)),
				new RuleSettings(2140, true, StringTable.ehy(884198524)),
				new RuleSettings(2130, false, StringTable.ehy(884198489)),
				new RuleSettings(2210, false, StringTable.ehy(884198448)),
				new RuleSettings(2200, true, StringTable.ehy(884198445)),
				new RuleSettings(2240, false, StringTable.ehy(884199419)),
				new RuleSettings(2220, true, StringTable.ehy(884199390)),
				new RuleSettings(2230, false, StringTable.ehy(884199353)),
				new RuleSettings(2250, true, StringTable.ehy(884199319)),
				new RuleSettings(2340, false, StringTable.ehy(884199288)),
				new RuleSettings(2320, false, StringTable.ehy(884199262)),
				new RuleSettings(2260, false, StringTable.ehy(884199229)),
				new RuleSettings(2350, false, StringTable.ehy(884199191)),
				new RuleSettings(2330, false, StringTable.ehy(884199158)),
				new RuleSettings(2300, false, StringTable.ehy(884199123)),
				new RuleSettings(2420, false, StringTable.ehy(884199102)),
				new RuleSettings(2410, true, StringTable.ehy(884199027)),
				new RuleSettings(2430, false, StringTable.ehy(884199000)),
				new RuleSettings(2400, true, StringTable.ehy(884198955)),
				new RuleSettings(2440, true, StringTable.ehy(884198912)),
				new RuleSettings(2500, false, StringTable.ehy(884197858)),
				new RuleSettings(2510, true, StringTable.ehy(884197825)),
				new RuleSettings(2600, false, StringTable.ehy(884197817)),
				new RuleSettings(1100, true, StringTable.ehy(884197789)),
				new RuleSettings(1110, false, StringTable.ehy(884197748)),
				new RuleSettings(1010, false, StringTable.ehy(884197719)),
				new RuleSettings(980, false, StringTable.ehy(884197670)),
				new RuleSettings(910, true, StringTable.ehy(884197634)),
				new RuleSettings(950, false, StringTable.ehy(884197631)),
				new RuleSettings(940, false, StringTable.ehy(884197596)),
				new RuleSettings(920, true, StringTable.ehy(884197539)),
				new RuleSettings(930, false, StringTable.ehy(884197535)),
				new RuleSettings(970, true, StringTable.ehy(884197498)),
				new RuleSettings(960, false, StringTable.ehy(884197446)),
				new RuleSettings(900, true, StringTable.ehy(884197411)),
				new RuleSettings(850, true, StringTable.ehy(884197376)),
				new RuleSettings(800, true, StringTable.ehy(884198397)),
				new RuleSettings(880, false, StringTable.ehy(884198340)),
				new RuleSettings(810, true, StringTable.ehy(884198334)),
				new RuleSettings(830, false, StringTable.ehy(884198297)),
				new RuleSettings(860, true, StringTable.ehy(884198254)),
				new RuleSettings(870, false, StringTable.ehy(884198219)),
				new RuleSettings(710, false, StringTable.ehy(884198188)),
				new RuleSettings(730, false, StringTable.ehy(884198142)),
				new RuleSettings(700, true, StringTable.ehy(884198107)),
				new RuleSettings(740, false, StringTable.ehy(884198058)),
				new RuleSettings(750, true, StringTable.ehy(884198018)),
				new RuleSettings(720, true, StringTable.ehy(884198013)),
				new RuleSettings(610, false, StringTable.ehy(884197980)),
				new RuleSettings(620, true, StringTable.ehy(884197950)),
				new RuleSettings(640, true, StringTable.ehy(884196849)),
				new RuleSettings(630, true, StringTable.ehy(884196817)),
				new RuleSettings(600, false, StringTable.ehy(884196775)),
				new RuleSettings(520, false, StringTable.ehy(884196740)),
				new RuleSettings(510, true, StringTable.ehy(884196734)),
				new RuleSettings(500, true, StringTable.ehy(884196684)),
				new RuleSettings(410, true, StringTable.ehy(884196638)),
				new RuleSettings(420, false, StringTable.ehy(884196576)),
				new RuleSettings(400, true, StringTable.ehy(884196528)),
				new RuleSettings(300, true, StringTable.ehy(884196483)),
				new RuleSettings(310, false, StringTable.ehy(884196474)),
				new RuleSettings(250, false, StringTable.ehy(884196426)),
				new RuleSettings(210, true, StringTable.ehy(884196398)),
				new RuleSettings(200, false, StringTable.ehy(884197363)),
				new RuleSettings(110, false, StringTable.ehy(884197354))
			};
			// With no selected router the extra entry is left out, so the list built in the
			// constructor depends on whether a router is already selected.
			if (deviceConfig.SelectedRouter != null)
			{
				if (deviceConfig.SelectedRouter.GetModel() == DeviceModel.ogi)
				{
					// Appended last, so it never becomes the Reset default.
					TimeZones.Add(new RuleSettings(0, false, StringTable.ehy(884197309)));
				}
			}
		}

		private void OnDeviceConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Reacts to only two of the view model's property names; all other changes are
			// ignored.
			if (e.PropertyName == StringTable.ehy(884193755) || e.PropertyName == StringTable.ehy(884193735))
			{
				OnPropertyChanged(StringTable.ehy(884197258));
				// Replaces the whole collection. The selection is then moved to the entry with the
				// same id in the new list, or to the first entry if that id is no longer present.
				RuleSettings previous = selectedTimeZone;
				// Reloading creates new RuleSettings objects, so the old selection no longer
				// matches by reference and has to be matched by Code. Example: a selected code-0
				// entry falls back to code 1230 when the new router is not an ogi model.
				LoadTimeZones();
				// When nothing was selected, the selection stays null and no selection
				// notifications are raised.
				if (previous != null)
				{
					RuleSettings match = TimeZones[0];
					foreach (RuleSettings zone in TimeZones)
					{
						if (zone.Code == previous.Code)
						{
							match = zone;
							break;
						}
					}
					// Writes the field directly rather than using the SelectedTimeZone setter, so
					// remapping the selection does not set ApplyDateTime. The setter's three
					// notifications are then raised by hand.
					selectedTimeZone = match;
					OnPropertyChanged(StringTable.ehy(884192581));
					OnPropertyChanged(StringTable.ehy(884192570));
					OnPropertyChanged(StringTable.ehy(884192542));
				}
			}
		}
		public Timer Timer
		{
			get
			{
				return timer;
			}
			// Replacing the instance does not move the Elapsed subscription, which stays on the
			// timer created in the constructor.
			set
			{
				timer = value;
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local means an unsubscribe between the check and the call
			// cannot make it null. This matters because timer ticks raise notifications from a
			// thread-pool thread.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler == null)
			{
				return;
			}
			handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
