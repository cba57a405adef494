/*
 * Backs a settings and sign-in screen. The constructor loads server, user and proxy values through
 * AppConfig.ayh(), and most setters hand changes back to ayq under the same StringTable key, then
 * raise PropertyChanged for binding. The server choice and the Web API URL drive each other, and a
 * real URL change reaches ChangeApiUrl, which signs the user out. A sign-in applies a JWT token,
 * saves it on the lazily built API client and arms a System.Timers.Timer that re-checks the expiry
 * on the UI thread until the token runs out and the session is ended. Certificates are imported
 * through a file dialog and ToolRunner.
 */
using LegacyRouterConfigurator;
using LocalizationResources;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Timers;
using System.Windows;

namespace App.Network
{
	internal sealed class SettingsViewModel : INotifyPropertyChanged
	{
		private string email;

		private string userName;

		private string domain;

		private string userPassword;

		private bool signedIn;

		/// <summary>
		/// Read once per process from AppResources. LoadServerSettings and SelectedServerOption
		/// compare WebApiUrl against it to tell the public server from a private one.
		/// </summary>
		private static readonly string DefaultWebApiUrl = AppResources.WebApiURL;

		private ObservableCollection<ComponentInfo> directoryViewModel;

		/// <summary>
		/// Set only by MarkReauthRequired in this class; nothing here resets it to false.
		/// </summary>
		public bool needsReauth;

		private List<SettingsViewModel.ProxyTypeEntry> proxyTypeEntries;

		private ProxyType proxyType = ProxyType.None;

		private string proxyUserName;

		private string proxyPassword;

		private string proxyAddress;

		private int proxyPort;

		private Dictionary<SettingsViewModel.ServerOptionType, string> serverOptions = new Dictionary<SettingsViewModel.ServerOptionType, string>
		{
			{
				SettingsViewModel.ServerOptionType.PublicServerOptionType,
				"https://updates.example/LegacyRouterConfigurator/latest/ver"
			},
			{
				SettingsViewModel.ServerOptionType.PrivateServerOptionType,
				"https://api.private-server.example:443/nic-api/doi/v1/upgrade/version"
			}
		};

		private SettingsViewModel.ServerOptionType selectedServerOption;

		private string webApiUrl;

		private RelayCommand importCACommand;

		/// <summary>
		/// Holds the timer armed by the latest ScheduleExpiryCheck. ClearSession and the elapsed
		/// handler dispose it and set it to null.
		/// </summary>
		private Timer expiryTimer;

		private JwtToken currentToken;

		/// <summary>
		/// May be null. It is started only after a sign-in whose token was kept, and stopped on
		/// every SignOut.
		/// </summary>
		public ILifecycle sessionListener;

		/// <summary>
		/// Built only by GetApiClient. ApplyToken calls SaveToken on it without a null check, so
		/// GetApiClient must have run before a token that has not expired is applied.
		/// </summary>
		private ITokenStore apiClient;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Server settings load first; their WebApiUrl setter runs ChangeApiUrl, whose SignOut
		/// meets a null apiClient and sessionListener at this point. Each loaded value goes through
		/// its setter, so it is passed straight back to ayq and raises PropertyChanged while there
		/// are no subscribers yet.
		/// </summary>
		public SettingsViewModel()
		{
			this.LoadServerSettings();
			this.LoadUserSettings();
			this.LoadProxySettings();
		}

		public string EMail
		{
			get
			{
				return this.email;
			}
			set
			{
				if (this.email == value)
				{
					return;
				}
				this.email = value;
				// The same StringTable key names the config entry and the change notification, and
				// LoadUserSettings reads it back with ayp.
				AppConfig.ayh().ayq(StringTable.ahn(-74282460), value);
				this.OnPropertyChanged(StringTable.ahn(-74282460));
			}
		}

		public string UserName
		{
			get
			{
				return this.userName;
			}
			set
			{
				if (this.userName == value)
				{
					return;
				}
				this.userName = value;
				AppConfig.ayh().ayq(StringTable.ahn(-74282536), value);
				this.OnPropertyChanged(StringTable.ahn(-74282536));
			}
		}

		public string Domain
		{
			get
			{
				return this.domain;
			}
			set
			{
				// Unlike EMail and UserName there is no equality check, so assigning the same
				// value still writes it and notifies.
				this.domain = value;
				AppConfig.ayh().ayq(StringTable.ahn(-74282549), value);
				this.OnPropertyChanged(StringTable.ahn(-74282549));
			}
		}

		public string UserPassword
		{
			get
			{
				return this.userPassword;
			}
			set
			{
				// The password is held only in memory and never passed to ayq; SignOut resets it
				// to an empty string.
				this.userPassword = value;
				this.OnPropertyChanged(StringTable.ahn(-74282500));
			}
		}

		public bool SignedIn
		{
			get
			{
				return this.signedIn;
			}
			set
			{
				if (this.signedIn == value)
				{
					return;
				}
				this.signedIn = value;
				this.OnPropertyChanged(StringTable.ahn(-74282517));
			}
		}

		public ObservableCollection<ComponentInfo> DirectoryViewModel
		{
			get
			{
				return this.directoryViewModel;
			}
			set
			{
				this.directoryViewModel = value;
				this.OnPropertyChanged(StringTable.ahn(-74282598));
			}
		}

		public bool IsUIEnabled
		{
			get
			{
				return true;
			}
		}

		public List<SettingsViewModel.ProxyTypeEntry> proxyTypes
		{
			get
			{
				return this.proxyTypeEntries;
			}
			set
			{
				this.proxyTypeEntries = value;
			}
		}

		public List<SettingsViewModel.ProxyTypeEntry> ProxyTypes
		{
			get
			{
				// Built on first access with three entries, None, HTTP and SOCKS5, in that order.
				// A list assigned earlier through proxyTypes is returned as it is.
				if (this.proxyTypes == null)
				{
					this.proxyTypes = new List<SettingsViewModel.ProxyTypeEntry>();
					this.proxyTypes.Add(new SettingsViewModel.ProxyTypeEntry { Kind = ProxyType.None, Label = StringTable.ahn(-74282621) });
					this.proxyTypes.Add(new SettingsViewModel.ProxyTypeEntry { Kind = ProxyType.HTTP, Label = StringTable.ahn(-74282570) });
					this.proxyTypes.Add(new SettingsViewModel.ProxyTypeEntry { Kind = ProxyType.SOCKS5, Label = StringTable.ahn(-74282579) });
				}
				return this.proxyTypes;
			}
		}

		public ProxyType ProxyType
		{
			get
			{
				return this.proxyType;
			}
			set
			{
				this.proxyType = value;
				// Stored as the enum's integer text, which LoadProxySettings reads back as an
				// integer with ayo.
				AppConfig.ayh().ayq(StringTable.ahn(-74282658), ((int)value).ToString());
				this.OnPropertyChanged(StringTable.ahn(-74282658));
				// Two further notifications follow the type's own, because IsManualProxy and
				// IsProxyAuthenticationSupported are computed from this value and have no setter
				// to raise their own.
				this.OnPropertyChanged(StringTable.ahn(-74282674));
				this.OnPropertyChanged(StringTable.ahn(-74282630));
			}
		}

		public bool IsManualProxy
		{
			get
			{
				// Example: SOCKS5 gives true here but false for IsProxyAuthenticationSupported,
				// since only HTTP counts there.
				return this.ProxyType == ProxyType.HTTP || this.ProxyType == ProxyType.SOCKS5;
			}
		}

		public bool IsProxyAuthenticationSupported
		{
			get
			{
				return this.ProxyType == ProxyType.HTTP;
			}
		}

		public string ProxyUserName
		{
			get
			{
				return this.proxyUserName;
			}
			set
			{
				this.proxyUserName = value;
				AppConfig.ayh().ayq(StringTable.ahn(-74282729), value);
				this.OnPropertyChanged(StringTable.ahn(-74282729));
			}
		}

		public string ProxyPassword
		{
			get
			{
				return this.proxyPassword;
			}
			set
			{
				this.proxyPassword = value;
				AppConfig.ayh().ayq(StringTable.ahn(-74282749), value);
				this.OnPropertyChanged(StringTable.ahn(-74282749));
			}
		}

		public string ProxyAddress
		{
			get
			{
				return this.proxyAddress;
			}
			set
			{
				this.proxyAddress = value;
				AppConfig.ayh().ayq(StringTable.ahn(-74282705), value);
				this.OnPropertyChanged(StringTable.ahn(-74282705));
			}
		}

		public int ProxyPort
		{
			get
			{
				return this.proxyPort;
			}
			set
			{
				this.proxyPort = value;
				AppConfig.ayh().ayq(StringTable.ahn(-74282790), value.ToString());
				this.OnPropertyChanged(StringTable.ahn(-74282790));
			}
		}

		public Dictionary<SettingsViewModel.ServerOptionType, string> ServerOptions
		{
			get
			{
				return this.serverOptions;
			}
		}

		public SettingsViewModel.ServerOptionType SelectedServerOption
		{
			get
			{
				return this.selectedServerOption;
			}
			set
			{
				// Only a real change goes on. When LoadServerSettings picks Public for the default
				// URL, that matches the enum's default value, so nothing is raised.
				if (this.selectedServerOption == value)
				{
					return;
				}
				this.selectedServerOption = value;
				this.OnPropertyChanged(StringTable.ahn(-74282806));
				this.OnPropertyChanged(StringTable.ahn(-74282767));
				// Switching to Public forces the default URL, which reaches ChangeApiUrl through
				// WebApiUrl and signs out if the URL was different.
				if (this.selectedServerOption == SettingsViewModel.ServerOptionType.PublicServerOptionType)
				{
					this.WebApiUrl = DefaultWebApiUrl;
					return;
				}
				// Switching to Private clears only the default URL and keeps a custom one. The
				// empty string then stops in ChangeApiUrl, so nothing is written and no sign-out
				// happens.
				if (this.WebApiUrl == DefaultWebApiUrl)
				{
					this.WebApiUrl = string.Empty;
				}
			}
		}

		public string WebApiUrl
		{
			get
			{
				return this.webApiUrl;
			}
			set
			{
				if (this.webApiUrl == value)
				{
					return;
				}
				this.webApiUrl = value;
				this.OnPropertyChanged(StringTable.ahn(-74282853));
				// Called after the notification, so a blank URL still updates the field and the
				// binding but is ignored by ChangeApiUrl.
				this.ChangeApiUrl(value);
			}
		}

		public bool IsServerPrivate
		{
			get
			{
				return this.SelectedServerOption == SettingsViewModel.ServerOptionType.PrivateServerOptionType;
			}
		}

		public string CertificateDir
		{
			get
			{
				return Path.Combine(NetworkHelper.GetAppDirectory(), StringTable.ahn(-74282869));
			}
		}

		public RelayCommand ImportCACommand
		{
			get
			{
				if (this.importCACommand == null)
				{
					// Built once on first access; its can-execute predicate always returns true.
					this.importCACommand = new RelayCommand(new Action<object>(this.ExecuteImportCA), new Predicate<object>(parameter => true));
				}
				return this.importCACommand;
			}
		}

		private void ImportCertificate()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.DefaultExt = StringTable.ahn(-74282817);
			dialog.Filter = StringTable.ahn(-74282829);
			dialog.Multiselect = false;
			dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			// A cancelled dialog gives false, and nothing happens.
			if (dialog.ShowDialog().GetValueOrDefault(false))
			{
				try
				{
					// The extension is compared as an exact, case-sensitive string, so a file that
					// differs only in letter case is turned away.
					if (Path.GetExtension(dialog.FileName) != StringTable.ahn(-74282923))
					{
						SessionHost.bgh.ble(StringTable.ahn(-74282936), MessageBoxImage.Hand);
						return;
					}
					string destination = Path.Combine(this.CertificateDir, StringTable.ahn(-74283007));
					// ToolRunner receives the chosen file and a fixed file name inside
					// CertificateDir. Its boolean result picks the success or the failure message.
					if (ToolRunner.GetInstance().Execute(dialog.FileName, destination))
					{
						Logger.afg(StringTable.ahn(-74282964));
						SessionHost.bgh.ble(StringTable.ahn(-74280972), MessageBoxImage.Asterisk);
					}
					else
					{
						Logger.afi(StringTable.ahn(-74281027));
						SessionHost.bgh.ble(StringTable.ahn(-74281113), MessageBoxImage.Hand);
					}
				}
				catch (FileNotFoundException notFound)
				{
					// A missing file shows the exception's own text. Any other exception logs its
					// message under the same prefix but shows a fixed text.
					Logger.afi(StringTable.ahn(-74281234) + notFound.Message);
					SessionHost.bgh.ble(notFound.Message, MessageBoxImage.Hand);
				}
				catch (Exception ex)
				{
					Logger.afi(StringTable.ahn(-74281234) + ex.Message);
					SessionHost.bgh.ble(StringTable.ahn(-74281343), MessageBoxImage.Hand);
				}
			}
		}

		private void ApplyToken(JwtToken token)
		{
			this.currentToken = token;
			this.ScheduleExpiryCheck(token);
			// A token that had already expired has signed out, so it is not stored.
			if (this.currentToken != token)
			{
				return;
			}
			this.apiClient.SaveToken(token);
		}

		private void ClearSession()
		{
			this.currentToken = null;
			this.expiryTimer?.Dispose();
			this.expiryTimer = null;
			this.apiClient?.Clear();
		}

		private void ScheduleExpiryCheck(JwtToken token)
		{
			// If TokenParser.jo yields no value, no timer is armed, so the session lasts until
			// SignOut or a URL change.
			DateTime? expiry = TokenParser.jo(token);
			if (!expiry.HasValue)
			{
				return;
			}
			// An already expired token ends the session at once. ClearSession then nulls
			// currentToken, which ApplyToken and SignIn check.
			if (expiry.Value < DateTime.Now)
			{
				this.HandleTokenExpired();
				return;
			}
			TimeSpan remaining = expiry.Value - DateTime.Now;
			// System.Timers.Timer accepts at most int.MaxValue milliseconds, about 24.8 days.
			// Example: a token due in 30 days (2,592,000,000 ms) first fires after 2,147,483,647
			// ms, and the elapsed handler then schedules the remaining ~5.2 days.
			double interval = Math.Min(int.MaxValue, remaining.TotalMilliseconds);
			this.expiryTimer = new Timer(interval);
			this.expiryTimer.Elapsed += this.OnExpiryTimerElapsed;
			this.expiryTimer.Start();
		}

		private void OnExpiryTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// The elapsed timer is not reused: it is stopped here, and on the UI thread, if it is
			// still the current one, it is detached and a fresh check is scheduled, so an expired
			// token goes to HandleTokenExpired on the UI thread.
			Timer timer = (Timer)sender;
			timer.Stop();
			Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
			{
				// A timer that ClearSession or a newer schedule has replaced since it fired is
				// ignored here.
				if (this.expiryTimer != timer)
				{
					return;
				}
				this.expiryTimer.Elapsed -= this.OnExpiryTimerElapsed;
				this.expiryTimer.Dispose();
				this.expiryTimer = null;
				this.ScheduleExpiryCheck(this.currentToken);
			}));
		}

		private void HandleTokenExpired()
		{
			// SignOut comes first, so the session is already cleared before the message is logged
			// and shown.
			this.SignOut();
			Logger.afg(StringTable.ahn(-74281389));
			if (!SessionHost.bgh.blg(StringTable.ahn(-74281389), StringTable.ahn(-74281347), MessageBoxImage.Exclamation))
			{
				return;
			}
			SessionHost.bgj.__n4eca30d5b470a139698aec7f(null);
		}

		public void SignIn(JwtToken token)
		{
			this.ApplyToken(token);
			// ApplyToken leaves currentToken different from token only when the token had already
			// expired. In that case SignedIn stays false and the listener is not started.
			if (this.currentToken != token)
			{
				return;
			}
			this.SignedIn = true;
			this.sessionListener?.Start();
		}

		public void SignOut()
		{
			// ClearSession stops the expiry timer and clears the client before SignedIn turns
			// false and the bindings update.
			this.ClearSession();
			this.SignedIn = false;
			this.UserPassword = string.Empty;
			this.sessionListener?.Stop();
		}

		public void MarkReauthRequired()
		{
			// Unlike SignOut, this leaves SignedIn, the password and the session listener as they
			// are.
			this.ClearSession();
			this.needsReauth = true;
		}

		public IEntityFactory GetApiClient()
		{
			// The client is created once, from CertificateDir and the URL at that moment. Later
			// URL changes reach it through StoreToken instead of a rebuild, and the cast needs the
			// stored object to implement IEntityFactory as well.
			if (this.apiClient != null)
			{
				return (IEntityFactory)this.apiClient;
			}
			this.apiClient = new AuthenticatedClient(this.CertificateDir, this.WebApiUrl, new ServerOptionsProvider());
			return (IEntityFactory)this.apiClient;
		}

		public void ChangeApiUrl(string url)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				return;
			}
			// Only a non-blank URL gets here. It is written back, handed to an existing client,
			// and then any current session is ended.
			AppConfig.ayh().ayq(StringTable.ahn(-74282853), url);
			this.apiClient?.StoreToken(url);
			this.SignOut();
			Logger.afg(StringTable.ahn(-74281447));
		}

		private void LoadUserSettings()
		{
			this.Domain = AppConfig.ayh().ayp(StringTable.ahn(-74282549), string.Empty);
			this.UserName = AppConfig.ayh().ayp(StringTable.ahn(-74282536), string.Empty);
			this.EMail = AppConfig.ayh().ayp(StringTable.ahn(-74282460), string.Empty);
		}

		private void LoadProxySettings()
		{
			// An unset type falls back to the integer 1 cast to ProxyType, and an unset port falls
			// back to 80.
			this.ProxyType = (ProxyType)AppConfig.ayh().ayo(StringTable.ahn(-74282658), 1);
			this.ProxyAddress = AppConfig.ayh().ayp(StringTable.ahn(-74282705), string.Empty);
			this.ProxyPort = AppConfig.ayh().ayo(StringTable.ahn(-74282790), 80);
			this.ProxyUserName = AppConfig.ayh().ayp(StringTable.ahn(-74282729), string.Empty);
			this.ProxyPassword = AppConfig.ayh().ayp(StringTable.ahn(-74282749), string.Empty);
			// A stored port of 0 is also replaced by 80, which is written back through the setter.
			if (this.ProxyPort == 0)
			{
				this.ProxyPort = 80;
			}
		}

		private void LoadServerSettings()
		{
			this.WebApiUrl = AppConfig.ayh().ayp(StringTable.ahn(-74282853), DefaultWebApiUrl);
			// Example: with no stored URL, the default is read back and matches, so the option
			// stays Public. Any other stored URL selects Private, and because it differs from the
			// default, the setter leaves it in place.
			this.SelectedServerOption = this.WebApiUrl == DefaultWebApiUrl
				? SettingsViewModel.ServerOptionType.PublicServerOptionType
				: SettingsViewModel.ServerOptionType.PrivateServerOptionType;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			// Copying the handler first means a subscriber removed on another thread between the
			// check and the call cannot cause a call on null.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void ExecuteImportCA(object parameter)
		{
			this.ImportCertificate();
		}

		public enum ServerOptionType
		{
			PublicServerOptionType,
			PrivateServerOptionType
		}

		/// <summary>
		/// Pairs a ProxyType with the display label used in the ProxyTypes list.
		/// </summary>
		internal sealed class ProxyTypeEntry
		{
			public ProxyType Kind { get; set; }

			public string Label { get; set; }
		}
	}
}
