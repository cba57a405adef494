/*
 * Backs a router configuration screen that finds routers by a UDP broadcast, requests each
 * settings section from the selected router, copies the replies into child view models and sends
 * changed sections back, or in USB mode writes them to a file through XmlDocumentBuilder.
 * OnMessageReceived passes every reply to the UI dispatcher, where HandleReply picks a branch by
 * message type. Each section has an Apply flag that edits set and a successful set reply clears,
 * and HasApplyPending joins these flags so a background thread can wait for them after a LAN
 * apply. While a reply is copied in, isLoading makes the Apply setters ignore writes, so loaded
 * values are not marked as changed. Many computed properties decide visibility from IsUSB, the
 * signed-in account and the selected router's type, capability flags and version.
 */
using ZENSATIA.Common;
using App.Views;
using LocalizationResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

internal sealed partial class RouterConfigurationViewModel : INotifyPropertyChanged, IDataErrorInfo
{
	/// <summary>
	/// Sends every request and delivers every reply to OnMessageReceived. RequestConfiguration
	/// resets it and sets its protocol version from the router's device type before any request,
	/// LanLogin resets it before a discovery broadcast, and CreateRequest reads that version to
	/// decide the payload shape.
	/// </summary>
	private UdpMessenger messenger;
	/// <summary>
	/// Dispatcher given to the constructor; OnMessageReceived posts each reply to it, so
	/// HandleReply and the property changes it raises run on that dispatcher.
	/// </summary>
	private Dispatcher uiDispatcher;
	/// <summary>
	/// Background thread started at the end of ApplyLanConfiguration that polls HasApplyPending;
	/// StopApplyThread aborts it when a router's state is loaded again.
	/// </summary>
	private Thread applyThread;
	/// <summary>
	/// Set to null at the start of each LAN apply; ShowApplyResult shows it only when nothing is
	/// pending, no change was sent and it holds text.
	/// </summary>
	private string applyErrorMessage;
	/// <summary>
	/// Discovered routers, created on first use by AllRoutersShortDescriptions; DiscoveryReply
	/// replaces entries by class GUID and LanLogin empties it before broadcasting.
	/// </summary>
	private ObservableCollection<DeviceRecord> allRouters;
	private string configFile;
	private bool isUsb;
	private DeviceRecord selectedRouter;
	private Guid guid;
	private bool rebooted;
	private string password;
	private string newPassword;
	private string confirmPassword;
	/// <summary>
	/// Sent by SendServerRegistration as the first value of the registration request;
	/// ResetConfiguration sets it to null.
	/// </summary>
	private byte[] identity;
	/// <summary>
	/// One flag per section that must be sent. All setters except ApplyPassword's return early
	/// while isLoading is true, and each setter also raises the shared name that
	/// HasApplyPending-based bindings listen to.
	/// </summary>
	private bool applyPassword;
	private bool applyLan;
	private bool applyVpn;
	private bool applyExportConnectionLog;
	private bool applyInternetSharing;
	private bool applyWan;
	private bool applyWiFi;
	private bool applyOptions;
	private bool applySerialPort;
	private bool applyRoutingMode;
	private bool applyDomain;
	private bool applyModem;
	private bool applyDnat;
	private bool applyDateTime;
	private ICommand lanLoginCommand;
	private ICommand applyLanConfigurationCommand;
	private ICommand applyUsbConfigurationCommand;
	private RelayCommand selectRegistrationInitialFolderCommand;
	public aon systemSettingsModel;
	public abk webServerConfig;
	public WanSettings wanConfig;
	public l lanConfig;
	public WirelessSettings wifiConfig;
	public yo vpnConfig;
	public InternetSharingViewModel internetSharingConfig;
	public ac exportLogConfig;
	public RoutingTableViewModel routingConfig;
	public ack dnatConfig;
	public ModemProfile modemConfig;
	public ModemState modemStatus;
	private ahf forcePortModel;
	private TimeSettingsViewModel dateTimeConfig;
	/// <summary>
	/// Key into ConnectionModeOptions; sent as a byte in the options request and read back as a
	/// byte from options replies.
	/// </summary>
	private int connectionMode;
	private Dictionary<int, string> connectionModeOptions;
	private Dictionary<int, string> connectivityModeOptions;
	private int serialPortMode;
	private int mpiAddress;
	private int maxFdl;
	private int comboProxyType;
	private string proxyAddress;
	private string proxyPort;
	private string proxyUsername;
	private string proxyPassword;
	private bool lanGenerateIdentity;
	private string registrationInitialName;
	private FirewallFolder registrationInitialFolder;
	/// <summary>
	/// True only inside the try blocks of Get replies; the finally blocks reset it, so an exception
	/// or early return after it is set still clears it.
	/// </summary>
	private bool isLoading;
	private ICommand requestConfigurationCommand;
	private ICommand rebootCommand;
	/// <summary>
	/// Built fresh by each ApplyUsbConfiguration call with the current Username and Password, then
	/// written by WriteConfigurationFile.
	/// </summary>
	private XmlDocumentBuilder configurationBuilder;
	private string username = ResourceStrings.blv(739822133);
	/// <summary>
	/// The two selectable account names; IsAdmin treats the first one as the administrator, which
	/// is also the default for username and usernameToUpdate.
	/// </summary>
	private List<string> users = new List<string>
	{
		ResourceStrings.blv(739822133),
		ResourceStrings.blv(739901126)
	};
	private string usernameToUpdate = ResourceStrings.blv(739822133);
	/// <summary>
	/// Read from application settings at construction, where a stored value of 1 means true and 0
	/// is the default; the setter writes the choice back.
	/// </summary>
	private bool noEncryptionSupport = AppSettings.bts().bub(ResourceStrings.blv(739901133), 0) == 1;
	/// <summary>
	/// Starts at 1, the same value ResetConfiguration restores, so a new model and a reset one
	/// agree.
	/// </summary>
	private int connectivityMode = 1;

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Creates every child settings model with this instance as its owner, then the messenger and
	/// its reply handler, and registers iec with the shell manager. The child models must exist
	/// before the messenger, because replies write straight into them.
	/// </summary>
	public RouterConfigurationViewModel(Dispatcher dispatcher)
	{
		systemSettingsModel = new aon(this);
		webServerConfig = new abk(this);
		wanConfig = new WanSettings(this);
		lanConfig = new l(this);
		wifiConfig = new WirelessSettings(this);
		// Only one WiFi property is forwarded, re-raised under the same name that ApplyWiFi and
		// IsUSB raise, so bindings on this model update when the WiFi mode changes.
		wifiConfig.PropertyChanged += new PropertyChangedEventHandler(OnWiFiConfigurationPropertyChanged);
		vpnConfig = new yo(this);
		internetSharingConfig = new InternetSharingViewModel(this);
		exportLogConfig = new ac(this);
		routingConfig = new RoutingTableViewModel(this);
		dnatConfig = new ack(this);
		modemConfig = new ModemProfile(this);
		modemStatus = new ModemState(this);
		forcePortModel = new ahf(this);
		dateTimeConfig = new TimeSettingsViewModel(this);
		// The messenger takes the encryption setting at creation. The setter later passes changes
		// on through SetNoEncryptionSupport.
		messenger = new UdpMessenger(NoEncryptionSupport, default(Guid));
		messenger.AddMessageHandler(new MessageHandler2(OnMessageReceived));
		uiDispatcher = dispatcher;
		ShellApplication.Manager.nsy(new ActionHandler(iec));
	}

	private void OnWiFiConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == ResourceStrings.blv(739885697))
		{
			RaisePropertyChanged(ResourceStrings.blv(739901165));
		}
	}

	/// <summary>
	/// Returns every section to its defaults before a router's settings are requested. The order
	/// matters: ConnectionMode, the proxy fields and the serial port fields set their Apply flags
	/// through their setters, and NewPassword sets ApplyPassword, so the later assignments to false
	/// must stay after them or a fresh load would look like pending changes.
	/// </summary>
	private void ResetConfiguration()
	{
		SystemSettings.jew();
		WebServerSettings.hdj();
		WANConfiguration.ResetToDefaults();
		LANConfiguration.bbz();
		WiFiConfiguration.Reset();
		RoutingModeConfiguration.Reset();
		ModemConfiguration.ResetDefaults();
		ModemStatus.Reset();
		ForcePortViewModel.hyq();
		VPNConfiguration.goy();
		DNATConfiguration.hho();
		DateTimeConfiguration.ResetToDefaults();
		InternetSharingConfiguration.Reset();
		// isLoading is false here, so these setters really raise ApplyOptions; the ApplyOptions =
		// false further down clears it again.
		ConnectionMode = 0;
		ConnectivityMode = 1;
		ComboProxyType = 0;
		ProxyAddress = string.Empty;
		ProxyPort = string.Empty;
		ProxyUsername = string.Empty;
		ProxyPassword = string.Empty;
		ApplyOptions = false;
		SerialPortMode = 0;
		MPIAddress = 0;
		MaxFDL = 0;
		ApplySerialPort = false;
		// The account to change goes back to the signed-in one, which SetPasswordReply compares
		// against when deciding whether to store the new password.
		UsernameToUpdate = Username;
		NewPassword = string.Empty;
		ConfirmPassword = string.Empty;
		ApplyPassword = false;
		LANGenerateIdentity = false;
		RegistrationInitialName = string.Empty;
		RegistrationInitialFolder = null;
		ApplyDomain = false;
		// The identity is cleared without a property change because nothing binds to it;
		// SendServerRegistration reads it directly.
		identity = null;
		ExportConnectionLogConfiguration.bhn();
	}

	/// <summary>
	/// Created on first access so callers never see null; clearing and replacing happen through
	/// this same instance, which keeps bindings attached.
	/// </summary>
	public ObservableCollection<DeviceRecord> AllRoutersShortDescriptions
	{
		get
		{
			if (allRouters == null)
			{
				allRouters = new ObservableCollection<DeviceRecord>();
			}
			return allRouters;
		}
	}

	public string UbiquityRouterConfigFile
	{
		get
		{
			return configFile;
		}
		set
		{
			configFile = value;
		}
	}

	/// <summary>
	/// Switches between USB file mode and LAN mode. Almost every visibility property tests IsUSB,
	/// so the setter raises a long list of dependent names; a new IsUSB-dependent property must be
	/// added here to refresh.
	/// </summary>
	public bool IsUSB
	{
		get
		{
			return isUsb;
		}
		set
		{
			isUsb = value;
			RaisePropertyChanged(new string[]
			{
				ResourceStrings.blv(739885509),
				ResourceStrings.blv(739901065),
				ResourceStrings.blv(739901010),
				ResourceStrings.blv(739901046),
				ResourceStrings.blv(739900951),
				ResourceStrings.blv(739900976),
				ResourceStrings.blv(739893715),
				ResourceStrings.blv(739893747),
				ResourceStrings.blv(739893651),
				ResourceStrings.blv(739893688),
				ResourceStrings.blv(739893593),
				ResourceStrings.blv(739893603),
				ResourceStrings.blv(739893517),
				ResourceStrings.blv(739893470),
				ResourceStrings.blv(739893478),
				ResourceStrings.blv(739893385),
				ResourceStrings.blv(739893409),
				ResourceStrings.blv(739893368),
				ResourceStrings.blv(739901165),
				ResourceStrings.blv(739893248)
			});
		}
	}

	/// <summary>
	/// In USB mode with no WiFi changes pending the option stays available; otherwise it follows
	/// whether the WiFi model is in access point mode. ApplyWiFi clears the sharing WiFi flag when
	/// this turns false.
	/// </summary>
	public bool IsWiFiAvailableForICS
	{
		get
		{
			if (IsUSB && !ApplyWiFi)
			{
				return true;
			}
			return WiFiConfiguration.IsModeAccessPoint;
		}
	}

	/// <summary>
	/// Permissive when nothing can be checked (USB mode or no router); otherwise routers of device
	/// type 1009 and above qualify, and older ones only when their link speed reaches the
	/// Limits.jny threshold.
	/// </summary>
	public bool IsDataRoamingAvailable
	{
		get
		{
			if (IsUSB)
			{
				return true;
			}
			if (SelectedRouter == null)
			{
				return true;
			}
			if (SelectedRouter.deviceType >= 1009)
			{
				return true;
			}
			return SelectedRouter.GetLinkSpeed() >= Limits.jny;
		}
	}

	/// <summary>
	/// Same pattern as IsDataRoamingAvailable with a device type cut-off of 1006 and no link speed
	/// test.
	/// </summary>
	public bool IsServiceCenterAvailable
	{
		get
		{
			if (IsUSB)
			{
				return true;
			}
			if (SelectedRouter == null)
			{
				return true;
			}
			return SelectedRouter.deviceType >= 1006;
		}
	}

	/// <summary>
	/// No equality check, so assigning the same router still raises every dependent name;
	/// DiscoveryReply assigns it for the first router found.
	/// </summary>
	public DeviceRecord SelectedRouter
	{
		get
		{
			return selectedRouter;
		}
		set
		{
			selectedRouter = value;
			RaisePropertyChanged(new string[]
			{
				ResourceStrings.blv(739885553),
				ResourceStrings.blv(739900951),
				ResourceStrings.blv(739900976),
				ResourceStrings.blv(739901065),
				ResourceStrings.blv(739901010),
				ResourceStrings.blv(739901046),
				ResourceStrings.blv(739893715),
				ResourceStrings.blv(739893747),
				ResourceStrings.blv(739893651),
				ResourceStrings.blv(739893688),
				ResourceStrings.blv(739893593),
				ResourceStrings.blv(739893603),
				ResourceStrings.blv(739893517),
				ResourceStrings.blv(739893470),
				ResourceStrings.blv(739893478),
				ResourceStrings.blv(739893385),
				ResourceStrings.blv(739893409),
				ResourceStrings.blv(739893368),
				ResourceStrings.blv(739893248),
				ResourceStrings.blv(739893289)
			});
		}
	}

	public Guid Guid
	{
		get
		{
			return guid;
		}
		set
		{
			guid = value;
			RaisePropertyChanged(ResourceStrings.blv(739894241));
		}
	}

	public bool Rebooted
	{
		get
		{
			return rebooted;
		}
		set
		{
			rebooted = value;
			RaisePropertyChanged(ResourceStrings.blv(739833668));
		}
	}

	/// <summary>
	/// Changing the account refreshes the admin-dependent visibility names; IDataErrorInfo
	/// validation of this field happens in the indexer.
	/// </summary>
	public string Username
	{
		get
		{
			return username;
		}
		set
		{
			username = value;
			RaisePropertyChanged(new string[]
			{
				ResourceStrings.blv(739823740),
				ResourceStrings.blv(739894252),
				ResourceStrings.blv(739901065),
				ResourceStrings.blv(739893715),
				ResourceStrings.blv(739893747),
				ResourceStrings.blv(739893651),
				ResourceStrings.blv(739893688),
				ResourceStrings.blv(739893593),
				ResourceStrings.blv(739893603),
				ResourceStrings.blv(739893517),
				ResourceStrings.blv(739893470),
				ResourceStrings.blv(739893478),
				ResourceStrings.blv(739893385),
				ResourceStrings.blv(739893409),
				ResourceStrings.blv(739893368),
				ResourceStrings.blv(739893289)
			});
		}
	}

	/// <summary>
	/// Compares against the first entry of Users, the default account, so any other name, including
	/// a typed one, counts as non-admin.
	/// </summary>
	public bool IsAdmin
	{
		get
		{
			return Username == ResourceStrings.blv(739822133);
		}
	}

	/// <summary>
	/// Used as the credential in CreateLoginRequest and in the USB builder; SetPasswordReply
	/// replaces it when the signed-in account's password changed.
	/// </summary>
	public string Password
	{
		get
		{
			return password;
		}
		set
		{
			password = value;
			RaisePropertyChanged(ResourceStrings.blv(739823643));
			RaisePropertyChanged(ResourceStrings.blv(739894174));
		}
	}

	public bool PasswordNonEmpty
	{
		get
		{
			return !string.IsNullOrEmpty(Password);
		}
	}

	public List<string> Users
	{
		get
		{
			return users;
		}
	}

	public string UsernameToUpdate
	{
		get
		{
			return usernameToUpdate;
		}
		set
		{
			usernameToUpdate = value;
			RaisePropertyChanged(ResourceStrings.blv(739894193));
		}
	}

	/// <summary>
	/// Any assignment, including an empty one from ResetConfiguration, sets ApplyPassword, and the
	/// raised names refresh all the password checks that depend on it.
	/// </summary>
	public string NewPassword
	{
		get
		{
			return newPassword;
		}
		set
		{
			newPassword = value;
			ApplyPassword = true;
			RaisePropertyChanged(ResourceStrings.blv(739828821));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
			RaisePropertyChanged(ResourceStrings.blv(739894082));
			RaisePropertyChanged(ResourceStrings.blv(739894135));
			RaisePropertyChanged(ResourceStrings.blv(739894126));
			RaisePropertyChanged(ResourceStrings.blv(739894020));
			RaisePropertyChanged(ResourceStrings.blv(739893969));
		}
	}

	public string ConfirmPassword
	{
		get
		{
			return confirmPassword;
		}
		set
		{
			confirmPassword = value;
			RaisePropertyChanged(ResourceStrings.blv(739786193));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
			RaisePropertyChanged(ResourceStrings.blv(739894082));
		}
	}

	/// <summary>
	/// Both empty counts as a match, whether null or empty string; otherwise plain equality, so New
	/// "abc" with Confirm "" gives false.
	/// </summary>
	public bool PasswordsMatch
	{
		get
		{
			if (string.IsNullOrEmpty(ConfirmPassword) && string.IsNullOrEmpty(NewPassword))
			{
				return true;
			}
			return ConfirmPassword == NewPassword;
		}
	}

	/// <summary>
	/// Only reports emptiness while a password change is requested, so an untouched field shows no
	/// error.
	/// </summary>
	public bool NewPasswordEmpty
	{
		get
		{
			if (!ApplyPassword)
			{
				return false;
			}
			return string.IsNullOrEmpty(NewPassword);
		}
	}

	/// <summary>
	/// Requires at least 8 characters: "abcdefgh" passes, "abcdefg" fails. When no change is
	/// requested it returns false.
	/// </summary>
	public bool NewPasswordMinChars
	{
		get
		{
			if (!ApplyPassword || string.IsNullOrEmpty(NewPassword))
			{
				return false;
			}
			return NewPassword.Length >= 8;
		}
	}

	public bool NewPasswordCompliantWithStrengthPolicy
	{
		get
		{
			if (!ApplyPassword || string.IsNullOrEmpty(NewPassword))
			{
				return false;
			}
			// im.ddc decides the strength policy; this property only adds the ApplyPassword and
			// empty checks in front of it.
			return im.ddc(NewPassword);
		}
	}

	/// <summary>
	/// Checks run in order: empty, then too short, then strength. The strength message only applies
	/// in USB mode, on device type 1009 or above, or when the link speed reaches Limits.jnx. Only
	/// meaningful while ApplyPassword is true: otherwise NewPasswordMinChars is false and the
	/// too-short message is returned.
	/// </summary>
	public string NewPasswordErrorMessage
	{
		get
		{
			if (NewPasswordEmpty)
			{
				return ResourceStrings.blv(739823825);
			}
			if (!NewPasswordMinChars)
			{
				return ResourceStrings.blv(739823860);
			}
			// The router is dereferenced when not in USB mode, so in LAN mode a router must be
			// selected before this is read.
			if (!NewPasswordCompliantWithStrengthPolicy && (IsUSB || SelectedRouter.deviceType >= 1009 || SelectedRouter.GetLinkSpeed() >= Limits.jnx))
			{
				return ResourceStrings.blv(739894003);
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// The setter passes the choice to the live messenger and stores it in settings as one of two
	/// strings, matching the 1 or 0 read at construction.
	/// </summary>
	public bool NoEncryptionSupport
	{
		get
		{
			return noEncryptionSupport;
		}
		set
		{
			noEncryptionSupport = value;
			RaisePropertyChanged(ResourceStrings.blv(739893883));
			messenger.SetNoEncryptionSupport(value);
			AppSettings.bts().bud(ResourceStrings.blv(739901133), noEncryptionSupport ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
		}
	}

	/// <summary>
	/// In LAN mode a present selected router is needed; after that, and always in USB mode, only
	/// the administrator sees the admin sections.
	/// </summary>
	public bool IsConfigurationVisibleForAdmin
	{
		get
		{
			if (!IsUSB)
			{
				if (SelectedRouter == null || !selectedRouter.IsPresent)
				{
					return false;
				}
			}
			return IsAdmin;
		}
	}

	/// <summary>
	/// True in USB mode or for a present router; for a router that is not present only non-admins
	/// pass. IsRouterInitializedOrAdmin below differs only in that last test.
	/// </summary>
	public bool IsRouterInitializedOrNotAdmin
	{
		get
		{
			if (IsUSB)
			{
				return true;
			}
			if (SelectedRouter == null)
			{
				return false;
			}
			if (selectedRouter.IsPresent)
			{
				return true;
			}
			return !IsAdmin;
		}
	}

	public bool IsRouterInitializedOrAdmin
	{
		get
		{
			if (IsUSB)
			{
				return true;
			}
			if (SelectedRouter == null)
			{
				return false;
			}
			if (selectedRouter.IsPresent)
			{
				return true;
			}
			return IsAdmin;
		}
	}

	/// <summary>
	/// Hidden in USB mode. A non-admin on a present router whose parsed version is below afh.hsj is
	/// hidden; otherwise it needs a present router of device type 1009 or above, or with link speed
	/// at least Limits.joc.
	/// </summary>
	public bool IsDateTimeVisibleViaLanDiscovery
	{
		get
		{
			if (IsUSB)
			{
				return false;
			}
			if (!IsAdmin && SelectedRouter != null && SelectedRouter.IsPresent && ZENSATIAVersion.Parse(SelectedRouter.dje_zTHASHUT758UJPXZ_ejd) < afh.hsj)
			{
				return false;
			}
			return SelectedRouter != null && SelectedRouter.IsPresent && (SelectedRouter.deviceType >= 1009 || SelectedRouter.GetLinkSpeed() >= Limits.joc);
		}
	}

	public bool IsTimeZoneVisible
	{
		get
		{
			if (IsUSB)
			{
				return true;
			}
			return IsDateTimeVisibleViaLanDiscovery;
		}
	}

	/// <summary>
	/// Admin only, with a present router that also reports IsRemoved and a parsed version of at
	/// least afh.hsk; all other cases are false.
	/// </summary>
	public bool IsLocalNTPServerInterfacesVisibleViaLanDiscovery
	{
		get
		{
			if (!IsAdmin)
			{
				return false;
			}
			if (SelectedRouter == null || !SelectedRouter.IsPresent)
			{
				return false;
			}
			if (SelectedRouter.IsRemoved)
			{
				return ZENSATIAVersion.Parse(SelectedRouter.dje_zTHASHUT758UJPXZ_ejd) >= afh.hsk;
			}
			return false;
		}
	}

	public bool IsLocalNTPServerInterfacesVisible
	{
		get
		{
			if (IsAdmin && IsUSB)
			{
				return true;
			}
			return IsLocalNTPServerInterfacesVisibleViaLanDiscovery;
		}
	}

	/// <summary>
	/// Admin only; USB mode always allows it, and LAN mode needs device type 1009 or above or a
	/// link speed strictly above Limits.job.
	/// </summary>
	public bool CanRouterUserPasswordBeSetByAdmin
	{
		get
		{
			if (!IsAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			if (SelectedRouter == null)
			{
				return false;
			}
			return SelectedRouter.deviceType >= 1009 || SelectedRouter.GetLinkSpeed() > Limits.job;
		}
	}

	public bool ApplyPassword
	{
		get
		{
			return applyPassword;
		}
		set
		{
			applyPassword = value;
			RaisePropertyChanged(ResourceStrings.blv(739893777));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	/// <summary>
	/// Like the other section flags, writes are dropped during a load, so reply parsing cannot mark
	/// LAN as changed.
	/// </summary>
	public bool ApplyLan
	{
		get
		{
			return applyLan;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyLan = value;
			RaisePropertyChanged(ResourceStrings.blv(739893765));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool IsVpnConfigurationVisible
	{
		get
		{
			if (!IsConfigurationVisibleForAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			return SelectedRouter.IsUeaCapable;
		}
	}

	public bool ApplyVPN
	{
		get
		{
			return applyVpn;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyVpn = value;
			RaisePropertyChanged(ResourceStrings.blv(739893812));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool ApplyExportConnectionLog
	{
		get
		{
			return applyExportConnectionLog;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyExportConnectionLog = value;
			RaisePropertyChanged(ResourceStrings.blv(739893799));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool IsIcsConfigurationVisible
	{
		get
		{
			if (!IsConfigurationVisibleForAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			return SelectedRouter.IsPresentOnNetwork();
		}
	}

	public bool ApplyInternetSharing
	{
		get
		{
			return applyInternetSharing;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyInternetSharing = value;
			RaisePropertyChanged(ResourceStrings.blv(739894726));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool ApplyWan
	{
		get
		{
			return applyWan;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyWan = value;
			RaisePropertyChanged(ResourceStrings.blv(739894781));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	/// <summary>
	/// After updating the flag it checks the sharing WiFi option again: once IsWiFiAvailableForICS
	/// is false, the sharing model's WiFi flag is switched off so an unsupported combination is not
	/// sent.
	/// </summary>
	public bool ApplyWiFi
	{
		get
		{
			return applyWiFi;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyWiFi = value;
			RaisePropertyChanged(ResourceStrings.blv(739894764));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
			RaisePropertyChanged(ResourceStrings.blv(739901165));
			if (!IsWiFiAvailableForICS)
			{
				internetSharingConfig.WiFiEnabled = false;
			}
		}
	}

	public bool IsAvailabilityModeConfigurationVisible
	{
		get
		{
			if (!IsConfigurationVisibleForAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			return SelectedRouter.IsUeaCapable;
		}
	}

	/// <summary>
	/// Reads true when either flag is set and writes both together; ApplyUsbConfiguration writes
	/// both sections into the file under this one check.
	/// </summary>
	public bool ApplyOptionsAndDateTime
	{
		get
		{
			if (ApplyOptions)
			{
				return true;
			}
			return ApplyDateTime;
		}
		set
		{
			ApplyOptions = value;
			ApplyDateTime = value;
		}
	}

	public bool ApplyOptions
	{
		get
		{
			return applyOptions;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyOptions = value;
			RaisePropertyChanged(ResourceStrings.blv(739894684));
			RaisePropertyChanged(ResourceStrings.blv(739894707));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool ApplySerialPort
	{
		get
		{
			return applySerialPort;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applySerialPort = value;
			RaisePropertyChanged(ResourceStrings.blv(739894701));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool IsRoutingRulesConfigurationVisible
	{
		get
		{
			if (!IsConfigurationVisibleForAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			return SelectedRouter.IsPresentOnNetwork();
		}
	}

	public bool ApplyRoutingMode
	{
		get
		{
			return applyRoutingMode;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyRoutingMode = value;
			RaisePropertyChanged(ResourceStrings.blv(739894599));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool ApplyDomain
	{
		get
		{
			return applyDomain;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyDomain = value;
			RaisePropertyChanged(ResourceStrings.blv(739894654));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool ApplyModem
	{
		get
		{
			return applyModem;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyModem = value;
			RaisePropertyChanged(ResourceStrings.blv(739894636));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool IsDNatConfigurationVisible
	{
		get
		{
			if (!IsConfigurationVisibleForAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			return SelectedRouter.IsPresentOnNetwork();
		}
	}

	public bool IsHostnameConfigurationsVisible
	{
		get
		{
			if (!IsConfigurationVisibleForAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			return (SelectedRouter.GetCapabilityFlags() & DeviceFlags.Hostname) == DeviceFlags.Hostname;
		}
	}

	public bool IsWebServerBindingConfigurationsVisible
	{
		get
		{
			if (!IsConfigurationVisibleForAdmin)
			{
				return false;
			}
			if (IsUSB)
			{
				return true;
			}
			return (SelectedRouter.GetCapabilityFlags() & DeviceFlags.WebServerBinding) == DeviceFlags.WebServerBinding;
		}
	}

	public bool IsSupportedTimeSynchronizationModeViaLanDiscovery
	{
		get
		{
			if (SelectedRouter == null || !SelectedRouter.IsPresent)
			{
				return false;
			}
			if ((SelectedRouter.GetCapabilityFlags() & DeviceFlags.TimeSynchronization) != DeviceFlags.TimeSynchronization)
			{
				return false;
			}
			if (!IsAdmin)
			{
				return ZENSATIAVersion.Parse(SelectedRouter.dje_zTHASHUT758UJPXZ_ejd) >= afh.hsj;
			}
			return true;
		}
	}

	public bool IsAPNAutomaticConfigurationVisible
	{
		get
		{
			if (IsUSB)
			{
				return true;
			}
			if (SelectedRouter == null)
			{
				return false;
			}
			return (SelectedRouter.GetCapabilityFlags() & DeviceFlags.AutomaticApn) == DeviceFlags.AutomaticApn;
		}
	}

	public bool ApplyDNAT
	{
		get
		{
			return applyDnat;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyDnat = value;
			RaisePropertyChanged(ResourceStrings.blv(739894557));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool ApplyDateTime
	{
		get
		{
			return applyDateTime;
		}
		set
		{
			if (isLoading)
			{
				return;
			}
			applyDateTime = value;
			RaisePropertyChanged(ResourceStrings.blv(739894541));
			RaisePropertyChanged(ResourceStrings.blv(739894707));
			RaisePropertyChanged(ResourceStrings.blv(739894184));
		}
	}

	public bool HasApplyPending
	{
		get
		{
			// Any section flag counts on its own. ApplyPassword is not in this list and is only
			// pending when the new password would actually be accepted.
			if (ApplyLan || ApplyInternetSharing || ApplyWan || ApplyWiFi || ApplyOptions || ApplySerialPort || ApplyRoutingMode || ApplyDomain || ApplyModem || ApplyVPN || ApplyExportConnectionLog || ApplyDNAT || ApplyDateTime)
			{
				return true;
			}
			// The password counts only when the fields match, are not empty, have at least 8
			// characters and meet the strength policy; older LAN routers (type below 1009 and link
			// speed below Limits.jnx) skip the strength test, as in NewPasswordErrorMessage.
			return ApplyPassword && PasswordsMatch && !NewPasswordEmpty && NewPasswordMinChars && (NewPasswordCompliantWithStrengthPolicy || (!IsUSB && SelectedRouter.deviceType < 1009 && SelectedRouter.GetLinkSpeed() < Limits.jnx));
		}
	}

	/// <summary>
	/// Commands are created on first use and can always run; they only forward to the private
	/// handlers near the end of the class.
	/// </summary>
	public ICommand LanLoginCommand
	{
		get
		{
			if (lanLoginCommand == null)
			{
				lanLoginCommand = new RelayCommand(LanLogin, parameter => true);
			}
			return lanLoginCommand;
		}
	}

	public ICommand ApplyLANConfigurationCommand
	{
		get
		{
			if (applyLanConfigurationCommand == null)
			{
				applyLanConfigurationCommand = new RelayCommand(OnApplyLanConfiguration, parameter => true);
			}
			return applyLanConfigurationCommand;
		}
	}

	public ICommand ApplyUSBConfigurationCommand
	{
		get
		{
			if (applyUsbConfigurationCommand == null)
			{
				applyUsbConfigurationCommand = new RelayCommand(OnApplyUsbConfiguration, parameter => true);
			}
			return applyUsbConfigurationCommand;
		}
	}

	public RelayCommand SelectRegistrationInitialFolderCommand
	{
		get
		{
			if (selectRegistrationInitialFolderCommand == null)
			{
				selectRegistrationInitialFolderCommand = new RelayCommand(OnSelectRegistrationInitialFolder, parameter => true);
			}
			return selectRegistrationInitialFolderCommand;
		}
	}

	public aon SystemSettings
	{
		get
		{
			return systemSettingsModel;
		}
	}

	public abk WebServerSettings
	{
		get
		{
			return webServerConfig;
		}
	}

	public WanSettings WANConfiguration
	{
		get
		{
			return wanConfig;
		}
	}

	public l LANConfiguration
	{
		get
		{
			return lanConfig;
		}
	}

	public WirelessSettings WiFiConfiguration
	{
		get
		{
			return wifiConfig;
		}
	}

	public yo VPNConfiguration
	{
		get
		{
			return vpnConfig;
		}
	}

	public InternetSharingViewModel InternetSharingConfiguration
	{
		get
		{
			return internetSharingConfig;
		}
	}

	public ac ExportConnectionLogConfiguration
	{
		get
		{
			return exportLogConfig;
		}
	}

	public RoutingTableViewModel RoutingModeConfiguration
	{
		get
		{
			return routingConfig;
		}
	}

	public ack DNATConfiguration
	{
		get
		{
			return dnatConfig;
		}
	}

	public ModemProfile ModemConfiguration
	{
		get
		{
			return modemConfig;
		}
	}

	public ModemState ModemStatus
	{
		get
		{
			return modemStatus;
		}
	}

	public ahf ForcePortViewModel
	{
		get
		{
			return forcePortModel;
		}
	}

	public TimeSettingsViewModel DateTimeConfiguration
	{
		get
		{
			return dateTimeConfig;
		}
	}

	/// <summary>
	/// Editing the mode marks the options section as changed; during a load the ApplyOptions setter
	/// drops that write.
	/// </summary>
	public int ConnectionMode
	{
		get
		{
			return connectionMode;
		}
		set
		{
			connectionMode = value;
			ApplyOptions = true;
			RaisePropertyChanged(ResourceStrings.blv(739894561));
		}
	}

	public Dictionary<int, string> ConnectionModeOptions
	{
		get
		{
			return connectionModeOptions;
		}
		set
		{
			connectionModeOptions = value;
			RaisePropertyChanged(ResourceStrings.blv(739894490));
		}
	}

	public int ConnectivityMode
	{
		get
		{
			return connectivityMode;
		}
		set
		{
			connectivityMode = value;
			ApplyOptions = true;
			RaisePropertyChanged(ResourceStrings.blv(739894518));
		}
	}

	public Dictionary<int, string> ConnectivityModeOptions
	{
		get
		{
			return connectivityModeOptions;
		}
		set
		{
			connectivityModeOptions = value;
			RaisePropertyChanged(ResourceStrings.blv(739894505));
		}
	}

	/// <summary>
	/// Each serial port field marks the serial section as changed. The mode also raises a second
	/// name, IsMPI's dependents, since MPI fields only apply in mode 3.
	/// </summary>
	public int SerialPortMode
	{
		get
		{
			return serialPortMode;
		}
		set
		{
			serialPortMode = value;
			ApplySerialPort = true;
			RaisePropertyChanged(ResourceStrings.blv(739894411));
			RaisePropertyChanged(ResourceStrings.blv(739894460));
		}
	}

	public int MPIAddress
	{
		get
		{
			return mpiAddress;
		}
		set
		{
			mpiAddress = value;
			ApplySerialPort = true;
			RaisePropertyChanged(ResourceStrings.blv(739894440));
		}
	}

	public int MaxFDL
	{
		get
		{
			return maxFdl;
		}
		set
		{
			maxFdl = value;
			ApplySerialPort = true;
			RaisePropertyChanged(ResourceStrings.blv(739894361));
		}
	}

	/// <summary>
	/// Mode 3 is the one whose MPI address and max FDL are sent; other modes still carry both bytes
	/// in the request.
	/// </summary>
	public bool IsMPI
	{
		get
		{
			return SerialPortMode == 3;
		}
	}

	public int ComboProxyType
	{
		get
		{
			return comboProxyType;
		}
		set
		{
			comboProxyType = value;
			ApplyOptions = true;
			RaisePropertyChanged(ResourceStrings.blv(739894346));
			RaisePropertyChanged(ResourceStrings.blv(739894399));
		}
	}

	/// <summary>
	/// Proxy type 0 is the no-proxy choice, so the proxy fields are editable only for types 1 and
	/// 2.
	/// </summary>
	public bool CanEditProxy
	{
		get
		{
			return comboProxyType != 0;
		}
	}

	public string ProxyAddress
	{
		get
		{
			return proxyAddress;
		}
		set
		{
			proxyAddress = value;
			ApplyOptions = true;
			RaisePropertyChanged(ResourceStrings.blv(739800697));
		}
	}

	public string ProxyPort
	{
		get
		{
			return proxyPort;
		}
		set
		{
			proxyPort = value;
			ApplyOptions = true;
			RaisePropertyChanged(ResourceStrings.blv(739800684));
		}
	}

	public string ProxyUsername
	{
		get
		{
			return proxyUsername;
		}
		set
		{
			proxyUsername = value;
			ApplyOptions = true;
			RaisePropertyChanged(ResourceStrings.blv(739894290));
		}
	}

	public string ProxyPassword
	{
		get
		{
			return proxyPassword;
		}
		set
		{
			proxyPassword = value;
			ApplyOptions = true;
			RaisePropertyChanged(ResourceStrings.blv(739800645));
		}
	}

	/// <summary>
	/// Generating an identity is sent through the domain registration path, so this flag directly
	/// sets ApplyDomain.
	/// </summary>
	public bool LANGenerateIdentity
	{
		get
		{
			return lanGenerateIdentity;
		}
		set
		{
			lanGenerateIdentity = value;
			ApplyDomain = lanGenerateIdentity;
			RaisePropertyChanged(ResourceStrings.blv(739894278));
		}
	}

	public string RegistrationInitialName
	{
		get
		{
			return registrationInitialName;
		}
		set
		{
			registrationInitialName = value;
			RaisePropertyChanged(ResourceStrings.blv(739894332));
		}
	}

	public FirewallFolder RegistrationInitialFolder
	{
		get
		{
			return registrationInitialFolder;
		}
		set
		{
			// Compares references, not values, so only assigning a different folder object raises
			// the two changes.
			if ((object)value != (object)registrationInitialFolder)
			{
				registrationInitialFolder = value;
				RaisePropertyChanged(ResourceStrings.blv(739895262));
				RaisePropertyChanged(ResourceStrings.blv(739895294));
			}
		}
	}

	/// <summary>
	/// Joins the manager's domain with the folder path; an empty path leaves only the domain,
	/// otherwise a separator string goes between them.
	/// </summary>
	public string RegistrationInitialFolderPathDisplay
	{
		get
		{
			if (RegistrationInitialFolder == null)
			{
				return string.Empty;
			}
			string domain = ShellApplication.Manager.Domain;
			string path = string.IsNullOrEmpty(RegistrationInitialFolder.Path) ? string.Empty : ResourceStrings.blv(739815401) + RegistrationInitialFolder.Path;
			return domain + path;
		}
	}

	public string PremiumHMIVersionString
	{
		get
		{
			return AppResources.PremiumHMIName + ResourceStrings.blv(739895173);
		}
	}

	/// <summary>
	/// Replies can arrive outside the UI thread, and HandleReply changes bound properties and
	/// collections, so it is posted to the UI dispatcher without waiting.
	/// </summary>
	private void OnMessageReceived(object sender, PeerState reply)
	{
		uiDispatcher.BeginInvoke(new Action(() => HandleReply(sender, reply)));
	}

	/// <summary>
	/// Picks a branch by the reply's Flags value as a MessageType. In each payload, hmm is the list
	/// of plain values and hmn the list of nested streams; the first value is a ushort status where
	/// 0 means success. Get branches validate counts and status, then copy values into the models
	/// under isLoading; Set branches clear the matching Apply flag on success. Exceptions in every
	/// branch are caught and the reply is dropped.
	/// </summary>
	private void HandleReply(object sender, PeerState reply)
	{
		DefaultStream payload = reply.Policy;
		MessageType messageType = (MessageType)reply.Flags;
		switch (messageType)
		{
		case MessageType.GetSystemOptionsReply:
			try
			{
				if (payload.hmm.Count < 8 || payload.hmn.Count < 1)
				{
					return;
				}
				if (payload.hmn[0].hmm.Count < 5)
				{
					return;
				}
				// A nonzero status leaves the models untouched; this return still runs the finally
				// block, but isLoading was not yet set here.
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				isLoading = true;
				ConnectionMode = (byte)payload.hmm[1];
				ConnectivityMode = (byte)payload.hmm[2];
				ForcePortViewModel.ForcePort = (ushort)payload.hmm[3];
				string proxyType = (string)payload.hmn[0].hmm[0];
				// Two known proxy type strings map to combo values 1 and 2; anything else counts
				// as no proxy. ApplyLanConfiguration sends the same two strings back.
				if (proxyType == ResourceStrings.blv(739827015))
				{
					ComboProxyType = 1;
				}
				else if (proxyType == ResourceStrings.blv(739827039))
				{
					ComboProxyType = 2;
				}
				else
				{
					ComboProxyType = 0;
				}
				ProxyAddress = (string)payload.hmn[0].hmm[1];
				ProxyPort = (string)payload.hmn[0].hmm[2];
				ProxyUsername = (string)payload.hmn[0].hmm[3];
				ProxyPassword = (string)payload.hmn[0].hmm[4];
				// Only this system options reply carries the hostname and the three web server
				// bindings, matching the extra values the system options request sends for device
				// type 1011 and above.
				SystemSettings.Hostname = (string)payload.hmm[4];
				WebServerSettings.BoundToWiFi = (bool)payload.hmm[5];
				WebServerSettings.BoundToWAN = (bool)payload.hmm[6];
				WebServerSettings.BoundToLAN = (bool)payload.hmm[7];
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.GetSerialPortReply:
			try
			{
				if (payload.hmm.Count < 1 || payload.hmn.Count < 1)
				{
					return;
				}
				if (payload.hmn.Count < 1)
				{
					return;
				}
				if (payload.hmn[0].hmn.Count < 1)
				{
					return;
				}
				if (payload.hmn[0].hmn[0].hmm.Count < 2)
				{
					return;
				}
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				isLoading = true;
				// Mode sits at the second value of the first port stream, under the outer list
				// stream, mirroring the nesting that ApplyLanConfiguration builds for
				// SetSerialPortRequest.
				SerialPortMode = (byte)payload.hmn[0].hmn[0].hmm[1];
				if (payload.hmn[0].hmn[0].hmn.Count != 0 && payload.hmn[0].hmn[0].hmn[0].hmm.Count != 0)
				{
					MPIAddress = (byte)payload.hmn[0].hmn[0].hmn[0].hmm[0];
					MaxFDL = (byte)payload.hmn[0].hmn[0].hmn[0].hmm[1];
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.GetOptionsReply:
			try
			{
				if (payload.hmm.Count < 2 || payload.hmn.Count < 1)
				{
					return;
				}
				if (payload.hmn[0].hmm.Count < 5)
				{
					return;
				}
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				isLoading = true;
				// The older options reply grows by count: connectivity mode from 3 values, force
				// port from 4 and only when the force port model is supported.
				ConnectionMode = (byte)payload.hmm[1];
				if (payload.hmm.Count >= 3)
				{
					ConnectivityMode = (byte)payload.hmm[2];
				}
				if (ForcePortViewModel.IsSupported && payload.hmm.Count >= 4)
				{
					ForcePortViewModel.ForcePort = (ushort)payload.hmm[3];
				}
				string proxyType = (string)payload.hmn[0].hmm[0];
				if (proxyType == ResourceStrings.blv(739827015))
				{
					ComboProxyType = 1;
				}
				else if (proxyType == ResourceStrings.blv(739827039))
				{
					ComboProxyType = 2;
				}
				else
				{
					ComboProxyType = 0;
				}
				ProxyAddress = (string)payload.hmn[0].hmm[1];
				ProxyPort = (string)payload.hmn[0].hmm[2];
				ProxyUsername = (string)payload.hmn[0].hmm[3];
				ProxyPassword = (string)payload.hmn[0].hmm[4];
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.GetNetworkReply:
			try
			{
				if (payload.hmm.Count < 7 || payload.hmn.Count < 1)
				{
					return;
				}
				// Addresses come as IP and mask pairs, so an odd count is rejected: 4 values pass
				// as 4/2*2 = 4, while 5 gives 4 and is dropped.
				if (payload.hmn[0].hmm.Count / 2 * 2 != payload.hmn[0].hmm.Count)
				{
					return;
				}
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				isLoading = true;
				// The second value names the interface; a LAN name fills the LAN model and a WAN
				// name the WAN model. Any other name changes nothing.
				if ((string)payload.hmm[1] == ResourceStrings.blv(739830161))
				{
					LANConfiguration.MacAddress = FormatMacAddress((byte[])payload.hmm[2]);
					LANConfiguration.EnableDHCP = (bool)payload.hmm[3];
					LANConfiguration.Addresses.Clear();
					// With DHCP on, the cleared address list stays empty even if the router listed
					// addresses.
					if (!LANConfiguration.EnableDHCP)
					{
						for (int index = 0; index < payload.hmn[0].hmm.Count; index += 2)
						{
							LANConfiguration.Addresses.Add(new HostAddress
							{
								IpAddress = (string)payload.hmn[0].hmm[index],
								SubnetMask = (string)payload.hmn[0].hmm[index + 1]
							});
						}
					}
				}
				else if ((string)payload.hmm[1] == ResourceStrings.blv(739830175))
				{
					WANConfiguration.MacAddress = FormatMacAddress((byte[])payload.hmm[2]);
					WANConfiguration.EnableDHCP = (bool)payload.hmm[3];
					WANConfiguration.Gateway = (string)payload.hmm[4];
					WANConfiguration.Dns1 = (string)payload.hmm[5];
					WANConfiguration.Dns2 = (string)payload.hmm[6];
					// WAN keeps only the first address pair, even if more pairs were sent.
					if (payload.hmn[0].hmm.Count >= 2)
					{
						WANConfiguration.IpAddress = (string)payload.hmn[0].hmm[0];
						WANConfiguration.SubnetMask = (string)payload.hmn[0].hmm[1];
					}
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.GetWiFiReply:
			try
			{
				if (payload.hmm.Count < 9 || payload.hmn.Count < 1)
				{
					return;
				}
				if (payload.hmn[0].hmm.Count / 2 * 2 != payload.hmn[0].hmm.Count)
				{
					return;
				}
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				isLoading = true;
				WiFiConfiguration.Mode = (WirelessSettings.WirelessMode)(byte)payload.hmm[1];
				WiFiConfiguration.SSID = (string)payload.hmm[2];
				WiFiConfiguration.EnableDHCP = (bool)payload.hmm[3];
				WiFiConfiguration.Gateway = (string)payload.hmm[4];
				WiFiConfiguration.Dns1 = (string)payload.hmm[5];
				WiFiConfiguration.Dns2 = (string)payload.hmm[6];
				if (payload.hmn[0].hmm.Count >= 2)
				{
					WiFiConfiguration.IpAddress = (string)payload.hmn[0].hmm[0];
					WiFiConfiguration.SubnetMask = (string)payload.hmn[0].hmm[1];
				}
				WiFiConfiguration.SecurityMode = (WirelessSettings.SecurityType)(byte)payload.hmm[7];
				WiFiConfiguration.SecurityKey = (string)payload.hmm[8];
				WiFiConfiguration.SecurityUsername = (string)payload.hmm[9];
				WiFiConfiguration.AccessPointPassword = (string)payload.hmm[10];
				// The NAT flag is optional; older replies leave the model's current value in
				// place.
				if (payload.hmm.Count >= 12)
				{
					WiFiConfiguration.IsEnableNATWiFiToLAN = (bool)payload.hmm[11];
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.GetInternetSharingReply:
			try
			{
				if (payload.hmm.Count < 2 || payload.hmn.Count < 1)
				{
					return;
				}
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				isLoading = true;
				InternetSharingConfiguration.LanEnabled = (bool)payload.hmm[1];
				InternetSharingConfiguration.SharingModeWhiteList = (bool)payload.hmm[2];
				// The two sharing modes are kept as exact opposites, so only the white-list flag
				// is read from the reply.
				InternetSharingConfiguration.SharingModeAny = !InternetSharingConfiguration.SharingModeWhiteList;
				InternetSharingConfiguration.WhiteList.Clear();
				foreach (object entry in payload.hmn.First().hmm)
				{
					InternetSharingConfiguration.WhiteList.Add((string)entry);
				}
				// The WiFi sharing flag appears only when more than 3 values are present; shorter
				// replies force it to false.
				if (payload.hmm.Count > 3)
				{
					InternetSharingConfiguration.WiFiEnabled = (bool)payload.hmm[3];
				}
				else
				{
					InternetSharingConfiguration.WiFiEnabled = false;
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.GetVpnReply:
			try
			{
				if (payload.hmm.Count < 2 || payload.hmn.Count < 1)
				{
					return;
				}
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				isLoading = true;
				VPNConfiguration.VPNStaticIpPoolEnabled = (bool)payload.hmm[1];
				VPNConfiguration.IPPools.Clear();
				DefaultStream pools = payload.hmn.First();
				// Pools come in groups of three values (destination, source, mask). If the count
				// is not a multiple of three the list stays empty; 6 values give two pools.
				if (pools.hmm.Count % 3 == 0)
				{
					for (int index = 0; index < pools.hmm.Count; index += 3)
					{
						RouteEntry pool = new RouteEntry((string)pools.hmm[index], (string)pools.hmm[index + 1], (string)pools.hmm[index + 2]);
						VPNConfiguration.IPPools.Add(pool);
					}
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.DiscoveryReply:
		{
			bool firstRouter = false;
			// Tested before the old entry is removed, so only a reply arriving into an empty list
			// selects its router automatically.
			if (AllRoutersShortDescriptions.Count == 0)
			{
				firstRouter = true;
			}
			try
			{
				// A router that answers again is replaced, not duplicated, by matching its class
				// GUID with the reply's session id.
				DeviceRecord existing = AllRoutersShortDescriptions.FirstOrDefault(router => router.GetClassGuid() == reply.SessionId);
				if (existing != null)
				{
					AllRoutersShortDescriptions.Remove(existing);
				}
			}
			catch
			{
			}
			try
			{
				DeviceRecord router = new DeviceRecord();
				// The reply's Port carries the device type, which RequestConfiguration later uses
				// as the messenger's protocol version.
				router.deviceType = reply.Port;
				if (payload.hmm == null || payload.hmm.Count < 3 || payload.hmn.Count < 1)
				{
					return;
				}
				if ((ushort)payload.hmm[0] != 0)
				{
					return;
				}
				router.SetLinkSpeed((uint)payload.hmm[1]);
				router.SetVendorId((uint)payload.hmm[2]);
				router.Location = (string)payload.hmm[3];
				router.SetSlotIndex((byte)payload.hmm[4]);
				// Later fields are optional and read by count, so shorter replies from older
				// routers still parse. Missing presence means present, missing kind means Router,
				// and missing version, manufacturer and parent id are derived through Limits.joi
				// from the link speed, vendor id and product id.
				if (payload.hmm.Count >= 6)
				{
					router.SetCapabilityFlags((DeviceFlags)payload.hmm[5]);
				}
				if (payload.hmm.Count >= 7)
				{
					router.SetProductId((uint)payload.hmm[6]);
				}
				if (payload.hmm.Count >= 8)
				{
					router.IsPresent = (bool)payload.hmm[7];
				}
				else
				{
					router.IsPresent = true;
				}
				if (payload.hmm.Count >= 9)
				{
					router.DriverName = (string)payload.hmm[8];
				}
				if (payload.hmm.Count >= 10)
				{
					router.SetDeviceKind((DeviceKind)(byte)payload.hmm[9]);
				}
				else
				{
					router.SetDeviceKind(DeviceKind.Router);
				}
				if (payload.hmm.Count >= 11)
				{
					router.dje_zTHASHUT758UJPXZ_ejd = (string)payload.hmm[10];
				}
				else
				{
					router.dje_zTHASHUT758UJPXZ_ejd = Limits.joi(router.GetLinkSpeed());
				}
				if (payload.hmm.Count >= 12)
				{
					router.Manufacturer = (string)payload.hmm[11];
				}
				else
				{
					router.Manufacturer = Limits.joi(router.GetVendorId());
				}
				if (payload.hmm.Count >= 13)
				{
					router.ParentId = (string)payload.hmm[12];
				}
				else
				{
					router.ParentId = Limits.joi(router.GetProductId());
				}
				if (payload.hmm.Count >= 14)
				{
					router.dje_z5B6SQCXXXFAR7GJM5UM5F_ejd = (string)payload.hmm[13];
				}
				if (payload.hmm.Count >= 15)
				{
					router.SetDeviceStatus((DeviceStatus)(ushort)payload.hmm[14]);
				}
				router.SetClassGuid(reply.SessionId);
				// Only byte array entries are kept as addresses; BuildMacTable later copies six
				// bytes from each one.
				foreach (object address in payload.hmn[0].hmm)
				{
					if (address is byte[])
					{
						router.Addresses.Add((byte[])address);
					}
				}
				AllRoutersShortDescriptions.Add(router);
				if (firstRouter)
				{
					SelectedRouter = router;
				}
			}
			catch
			{
			}
			return;
		}
		// Set replies carry only a status. A 0 status clears the section's Apply flag, which is
		// what lets HasApplyPending turn false and the waiting apply thread finish early.
		case MessageType.SetSystemOptionsReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyOptions = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetSerialPortReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplySerialPort = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetOptionsReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyOptions = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetPasswordReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					// Stores the new password as the current one so that later login payloads from
					// CreateLoginRequest use it, when the changed account is the signed-in one.
					if (UsernameToUpdate == Username)
						Password = NewPassword;
					ApplyPassword = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetServerRegistrationReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					// After a successful registration the manager is told through nvk and the
					// domain section counts as done.
					ShellApplication.Manager.nvk();
					ApplyDomain = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.UploadFileReply:
			try
			{
				// A successful upload leads on to the registration request only when the manager
				// reports a private server.
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0 && ShellApplication.Manager.IsServerPrivate)
				{
					SendServerRegistration();
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetNetworkReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 2)
				{
					ushort status = (ushort)payload.hmm[0];
					// One network reply answers for one interface, so the named interface decides
					// whether ApplyWan or ApplyLan is cleared; a pending change on the other
					// interface stays pending.
					string networkInterface = (string)payload.hmm[1];
					if (status == 0)
					{
						if (networkInterface == ResourceStrings.blv(739830175))
						{
							ApplyWan = false;
						}
						else if (networkInterface == ResourceStrings.blv(739830161))
						{
							ApplyLan = false;
						}
					}
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetWiFiReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyWiFi = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetInternetSharingReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyInternetSharing = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.SetVpnReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyVPN = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.GetRoutingReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 2 && payload.hmn.Count == 1)
				{
					if ((ushort)payload.hmm[0] != 0)
					{
						return;
					}
					isLoading = true;
					RoutingModeConfiguration.IsEnabled = (bool)payload.hmm[1];
					RoutingModeConfiguration.RoutingTableEntries.Clear();
					// Only entries with exactly three values are used: an interface label, address
					// bytes and mask bytes. The label is upper-cased and entries with unknown
					// labels are skipped; the byte arrays become dotted strings through IPAddress.
					foreach (DefaultStream entry in payload.hmn.First().hmn)
					{
						if (entry.hmm.Count == 3)
						{
							string label = ((string)entry.hmm[0]).ToUpper();
							IPAddress address = new IPAddress((byte[])entry.hmm[1]);
							IPAddress mask = new IPAddress((byte[])entry.hmm[2]);
							if (NetworkSettings.InterfaceByLabel.ContainsKey(label))
							{
								NetworkSettings route = new NetworkSettings();
								route.NetworkInterface = NetworkSettings.InterfaceByLabel[label.ToUpper()];
								route.IpAddress = address.ToString();
								route.SubnetMask = mask.ToString();
								RoutingModeConfiguration.RoutingTableEntries.Add(route);
							}
						}
					}
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.SetRoutingReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count == 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyRoutingMode = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.GetModemReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 7)
				{
					if ((ushort)payload.hmm[0] != 0)
					{
						return;
					}
					isLoading = true;
					ModemConfiguration.PIN = (string)payload.hmm[1];
					ModemConfiguration.Username = (string)payload.hmm[2];
					ModemConfiguration.Password = (string)payload.hmm[3];
					ModemConfiguration.Domain = (string)payload.hmm[4];
					ModemConfiguration.PhoneNumber = (string)payload.hmm[5];
					ModemConfiguration.APN = (string)payload.hmm[6];
					if (payload.hmm.Count >= 8)
					{
						// Data roaming is a string flag: only the one string that marks false
						// turns it off, and any other text counts as on.
						ModemConfiguration.DataRoaming = !((string)payload.hmm[7] == ResourceStrings.blv(739809767));
					}
					// Service center values come in pairs, so both are read only when 10 or more
					// values are present.
					if (payload.hmm.Count >= 10)
					{
						ModemConfiguration.UseServiceCenter = (bool)payload.hmm[8];
						ModemConfiguration.ServiceCenter = (string)payload.hmm[9];
					}
					if (payload.hmm.Count >= 11)
					{
						ModemConfiguration.AutomaticAPNConfiguration = (bool)payload.hmm[10];
					}
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.SetModemReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyModem = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.GetModemStatusReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 5)
				{
					if ((ushort)payload.hmm[0] != 0)
					{
						return;
					}
					// Status fields are copied without isLoading because none of these setters
					// here touch an Apply flag.
					ModemStatus.Status = (ModemState.ConnectionStatus)(uint)payload.hmm[1];
					ModemStatus.Error = (ModemState.ModemError)(uint)payload.hmm[2];
					ModemStatus.CarrierMode = (ModemState.CarrierKind)(uint)payload.hmm[3];
					ModemStatus.SignalStrength = (ModemState.SignalLevel)(byte)payload.hmm[4];
					ModemStatus.Imei = (string)payload.hmm[5];
					if (payload.hmm.Count >= 8)
					{
						ModemStatus.OperatorName = (string)payload.hmm[6];
						ModemStatus.RoamingStatus = (ModemState.RoamingState)(byte)payload.hmm[7];
					}
				}
			}
			catch
			{
			}
			return;
		case MessageType.GetDnatReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && payload.hmn.Count == 1)
				{
					if ((ushort)payload.hmm[0] != 0)
					{
						return;
					}
					isLoading = true;
					dnatConfig.TableEntries.Clear();
					foreach (DefaultStream entry in payload.hmn.First().hmn)
					{
						if (entry.hmm.Count >= 9)
						{
							// Adapter labels are upper-cased and passed through
							// PortMappingRule.CheckName, and the protocol is upper-cased. An entry
							// is kept only when both adapters and the protocol are known, so
							// unknown rules are silently dropped.
							string externalLabel = PortMappingRule.CheckName(((string)entry.hmm[1]).ToUpper());
							string internalLabel = PortMappingRule.CheckName(((string)entry.hmm[3]).ToUpper());
							string internalIp = (string)entry.hmm[4];
							string protocol = ((string)entry.hmm[6]).ToUpper();
							if (PortMappingRule.InterfaceTypeValues.ContainsKey(externalLabel) && PortMappingRule.InterfaceTypeValues.ContainsKey(internalLabel) && PortMappingRule.ProtocolValues.ContainsKey(protocol))
							{
								PortMappingRule rule = new PortMappingRule();
								rule.Name = (string)entry.hmm[0];
								rule.ExternalAdapter = PortMappingRule.InterfaceTypeValues[externalLabel];
								rule.ExternalPort = (string)entry.hmm[2];
								rule.InternalAdapter = PortMappingRule.InterfaceTypeValues[internalLabel];
								rule.InternalIp = internalIp;
								rule.InternalPort = (string)entry.hmm[5];
								rule.Protocol = PortMappingRule.ProtocolValues[protocol];
								// TranslateSource and Enable use the same string flag as data
								// roaming: only the false string gives false.
								rule.TranslateSource = !((string)entry.hmm[7] == ResourceStrings.blv(739809767));
								rule.Enable = !((string)entry.hmm[8] == ResourceStrings.blv(739809767));
								dnatConfig.hhp(rule);
							}
						}
					}
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.SetDnatReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyDNAT = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.GetDateTimeReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 9)
				{
					if ((ushort)payload.hmm[0] != 0)
					{
						return;
					}
					isLoading = true;
					// Year is a ushort and the other parts are bytes; invalid parts make the
					// DateTime constructor throw, which the catch turns into an ignored reply.
					DateTime routerTime = new DateTime((ushort)payload.hmm[1], (byte)payload.hmm[2], (byte)payload.hmm[3], (byte)payload.hmm[4], (byte)payload.hmm[5], (byte)payload.hmm[6]);
					// The time model's timer is stopped while the router's time and zone are set,
					// then started again, so the shown clock carries on from the router's time.
					DateTimeConfiguration.Timer.Stop();
					DateTimeConfiguration.DateTime = routerTime;
					ushort timeZoneId = (ushort)payload.hmm[7];
					// Zones are matched by numeric id; with no match the selection becomes null.
					DateTimeConfiguration.SelectedTimeZone = DateTimeConfiguration.TimeZones.FirstOrDefault(zone => zone.dje_zAVTJZ2Q2_ejd == timeZoneId);
					DateTimeConfiguration.AutoAdjustDst = !((string)payload.hmm[8] == ResourceStrings.blv(739809767));
					if (payload.hmm.Count >= 11)
					{
						DateTimeConfiguration.Mode = (TimeSettingsViewModel.TimeSyncMode)(int)payload.hmm[9];
						DateTimeConfiguration.NTPServerAddress = (string)payload.hmm[10];
					}
					if (payload.hmm.Count >= 14)
					{
						DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWiFi = (bool)payload.hmm[11];
						DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWAN = (bool)payload.hmm[12];
						DateTimeConfiguration.LocalNTPServerInterfaceEnabledToLAN = (bool)payload.hmm[13];
					}
					DateTimeConfiguration.Timer.Start();
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				isLoading = false;
			}
		case MessageType.SetDateTimeReply:
			try
			{
				if (payload.hmm != null && payload.hmm.Count >= 1 && (ushort)payload.hmm[0] == 0)
				{
					ApplyDateTime = false;
				}
			}
			catch
			{
			}
			return;
		case MessageType.RebootReply:
			// A reboot reply only informs the user and sets Rebooted; no Apply flag changes.
			ShellApplication.shellWindow.ncg(string.Concat(AppResources.RouterDisplayName, ResourceStrings.blv(739895220)));
			Rebooted = true;
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// The login payload is the plain username followed by the password passed through Clock.dvn;
	/// SetPasswordRequest encodes the new password with the same call.
	/// </summary>
	private DefaultStream CreateLoginRequest()
	{
		DefaultStream request = new DefaultStream();
		request.hmm = new List<object>();
		request.hmm.Add(username);
		request.hmm.Add(Clock.dvn(password));
		return request;
	}

	private DefaultStream CreateRequest(bool withPayload)
	{
		// Protocol versions below 1004 need credentials in every request, so any call returns a
		// login payload, even with withPayload false. Newer versions get an empty value list, or
		// null when no payload is wanted.
		if (messenger.GetProtocolVersion() < 1004)
		{
			return CreateLoginRequest();
		}
		if (withPayload)
		{
			DefaultStream request = new DefaultStream();
			request.hmm = new List<object>();
			return request;
		}
		return null;
	}

	/// <summary>
	/// BitConverter.ToString gives upper-case hex pairs joined by hyphens, so bytes 00 1A 2B 3C 4D
	/// 5E become "00-1A-2B-3C-4D-5E".
	/// </summary>
	public static string FormatMacAddress(byte[] address)
	{
		return BitConverter.ToString(address);
	}

	/// <summary>
	/// Waits up to 3000 ms for the thread to stop; any exception from aborting or joining is
	/// ignored.
	/// </summary>
	private void StopApplyThread()
	{
		try
		{
			if (applyThread == null || !applyThread.IsAlive)
			{
				return;
			}
			applyThread.Abort();
			applyThread.Join(3000);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Connection modes 0 and 1 are always offered, and 2 and 3 only in USB mode or when the router
	/// has the modem flag. Connectivity 0 is always there, 1 is labelled by WiFi support, and 2
	/// again needs USB or the modem flag. In LAN mode a router must be selected.
	/// </summary>
	private void BuildModeOptions()
	{
		Dictionary<int, string> connectionModes = new Dictionary<int, string>();
		connectionModes.Add(0, ResourceStrings.blv(739895124));
		connectionModes.Add(1, ResourceStrings.blv(739895108));
		if (IsUSB || (SelectedRouter.GetCapabilityFlags() & DeviceFlags.Modem) == DeviceFlags.Modem)
		{
			connectionModes.Add(2, ResourceStrings.blv(739895160));
			connectionModes.Add(3, ResourceStrings.blv(739895142));
		}
		ConnectionModeOptions = connectionModes;
		Dictionary<int, string> connectivityModes = new Dictionary<int, string>();
		connectivityModes.Add(0, ResourceStrings.blv(739801439));
		if (WiFiConfiguration.IsSupported)
		{
			connectivityModes.Add(1, ResourceStrings.blv(739895042));
		}
		else
		{
			connectivityModes.Add(1, ResourceStrings.blv(739830175));
		}
		if (IsUSB || (SelectedRouter.GetCapabilityFlags() & DeviceFlags.Modem) == DeviceFlags.Modem)
		{
			connectivityModes.Add(2, ResourceStrings.blv(739771333));
		}
		ConnectivityModeOptions = connectivityModes;
	}

	/// <summary>
	/// Order: stop the waiting thread, rebuild the option lists for the current router, then reset
	/// every section's values and flags.
	/// </summary>
	public void LoadRouterState()
	{
		StopApplyThread();
		BuildModeOptions();
		ResetConfiguration();
	}

	/// <summary>
	/// Routers above device type 1012 are refused with a message. Otherwise the messenger is reset
	/// and switched to the router's protocol version before LoadRouterState, and a router that is
	/// not present stops after the reset. The administrator asks for the admin sections, with
	/// routing, DNAT and date-time gated by vendor id, type or link speed. Non-admins ask only for
	/// date-time on new enough versions. Options, WAN and the modem and WiFi sections follow for
	/// everyone.
	/// </summary>
	public void RequestConfiguration()
	{
		try
		{
			if (SelectedRouter.deviceType > 1012)
			{
				ShellApplication.shellWindow.mzu.nih(ShellApplication.shellWindow.mzu.nhf);
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739895090), MessageBoxImage.Asterisk);
				return;
			}
			messenger.Reset();
			messenger.SetProtocolVersion(SelectedRouter.deviceType);
			LoadRouterState();
			if (!SelectedRouter.IsPresent)
			{
				return;
			}
			DefaultStream request = CreateRequest(true);
			if (Username == ResourceStrings.blv(739822133))
			{
				// The interface name follows any login values that CreateRequest already added,
				// and it tells the router which interface to report.
				request.hmm.Add(ResourceStrings.blv(739830161));
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetNetworkRequest, request);
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetVpnRequest, CreateRequest(false));
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetInternetSharingRequest, CreateRequest(false));
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetSerialPortRequest, CreateRequest(false));
				if (SelectedRouter.GetVendorId() >= Limits.jmb)
				{
					SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetRoutingRequest, CreateRequest(false));
				}
				if (SelectedRouter.GetVendorId() >= Limits.jmp)
				{
					SendMessage(selectedRouter.GetClassGuid(), MessageType.GetDnatRequest, CreateRequest(false));
				}
				if (SelectedRouter.deviceType >= 1009 || SelectedRouter.GetLinkSpeed() >= Limits.joc)
				{
					SendMessage(selectedRouter.GetClassGuid(), MessageType.GetDateTimeRequest, CreateRequest(false));
				}
			}
			else if (ZENSATIAVersion.Parse(SelectedRouter.dje_zTHASHUT758UJPXZ_ejd) >= afh.hsj)
			{
				SendMessage(selectedRouter.GetClassGuid(), MessageType.GetDateTimeRequest, CreateRequest(false));
			}
			// A new request is built because the earlier one already went out with the LAN name in
			// it.
			request = CreateRequest(true);
			// Device type 1011 and above use the system options pair of messages, whose reply also
			// carries hostname and web server bindings.
			if (SelectedRouter.deviceType >= 1011)
			{
				SendMessage(selectedRouter.GetClassGuid(), MessageType.GetSystemOptionsRequest, CreateRequest(false));
			}
			else
			{
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetOptionsRequest, CreateRequest(false));
			}
			request.hmm.Add(ResourceStrings.blv(739830175));
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetNetworkRequest, request);
			if ((SelectedRouter.GetCapabilityFlags() & DeviceFlags.Modem) == DeviceFlags.Modem)
			{
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetModemRequest, CreateRequest(false));
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetModemStatusRequest, CreateRequest(false));
			}
			if ((SelectedRouter.GetCapabilityFlags() & DeviceFlags.WiFi) == DeviceFlags.WiFi)
			{
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.GetWiFiRequest, CreateRequest(false));
			}
		}
		catch
		{
		}
	}

	public ICommand RequestConfigurationCommand
	{
		get
		{
			if (requestConfigurationCommand == null)
			{
				requestConfigurationCommand = new RelayCommand(parameter => RequestConfiguration(), parameter => true);
			}
			return requestConfigurationCommand;
		}
	}

	/// <summary>
	/// Sends one request for each flagged section; flags stay set until the router confirms them. A
	/// failing password check or domain check shows a message, clears that flag and returns before
	/// later sections are sent and before the waiting thread starts.
	/// </summary>
	private void ApplyLanConfiguration()
	{
		if (!HasApplyPending)
		{
			return;
		}
		applyErrorMessage = null;
		bool hasChanges = false;
		if (ApplyPassword)
		{
			if (!string.IsNullOrEmpty(NewPasswordErrorMessage))
			{
				ShellApplication.shellWindow.nch(NewPasswordErrorMessage, MessageBoxImage.Asterisk);
				ApplyPassword = false;
				return;
			}
			if (NewPassword != ConfirmPassword)
			{
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739833551), MessageBoxImage.Asterisk);
				ApplyPassword = false;
				return;
			}
			// The encoded new password comes first and the target account second; on success
			// SetPasswordReply updates Password only if that account is the signed-in one.
			DefaultStream passwordRequest = CreateRequest(true);
			passwordRequest.hmm.Add(Clock.dvn(NewPassword));
			passwordRequest.hmm.Add(UsernameToUpdate);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetPasswordRequest, passwordRequest);
			hasChanges = true;
		}
		if (ApplySerialPort)
		{
			// Nesting is request, port list, one port holding a name and the mode byte, and a
			// child holding MPI address and max FDL as bytes, the same shape that
			// GetSerialPortReply reads.
			DefaultStream serialRequest = CreateRequest(true);
			DefaultStream port = new DefaultStream();
			port.hmm.Add(ResourceStrings.blv(739882691));
			port.hmm.Add((byte)SerialPortMode);
			DefaultStream mpi = new DefaultStream();
			mpi.hmm.Add((byte)MPIAddress);
			mpi.hmm.Add((byte)MaxFDL);
			port.hmn.Add(mpi);
			DefaultStream ports = new DefaultStream();
			ports.hmn.Add(port);
			serialRequest.hmn.Add(ports);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetSerialPortRequest, serialRequest);
			hasChanges = true;
		}
		// Values go in the order connection mode, connectivity mode, force port when supported,
		// then, for type 1011 and above, hostname and the three bindings. The proxy goes as a
		// nested stream: type string, address, port, username, password.
		if (ApplyOptions)
		{
			DefaultStream optionsRequest = CreateRequest(true);
			optionsRequest.hmm.Add((byte)ConnectionMode);
			DefaultStream proxy = new DefaultStream();
			if (ComboProxyType == 1)
			{
				proxy.hmm.Add(ResourceStrings.blv(739827015));
			}
			else if (ComboProxyType == 2)
			{
				proxy.hmm.Add(ResourceStrings.blv(739827039));
			}
			else
			{
				proxy.hmm.Add(ResourceStrings.blv(739809775));
			}
			proxy.hmm.Add(ProxyAddress);
			proxy.hmm.Add(ProxyPort);
			proxy.hmm.Add(ProxyUsername);
			proxy.hmm.Add(ProxyPassword);
			optionsRequest.hmn.Add(proxy);
			optionsRequest.hmm.Add((byte)ConnectivityMode);
			if (ForcePortViewModel.IsSupported)
			{
				optionsRequest.hmm.Add(ForcePortViewModel.ForcePort);
			}
			if (selectedRouter.deviceType >= 1011)
			{
				optionsRequest.hmm.Add(SystemSettings.Hostname);
				optionsRequest.hmm.Add(WebServerSettings.BoundToWiFi);
				optionsRequest.hmm.Add(WebServerSettings.BoundToWAN);
				optionsRequest.hmm.Add(WebServerSettings.BoundToLAN);
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetSystemOptionsRequest, optionsRequest);
			}
			else
			{
				SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetOptionsRequest, optionsRequest);
			}
			hasChanges = true;
		}
		if (ApplyLan)
		{
			DefaultStream lanRequest = CreateRequest(true);
			lanRequest.hmm.Add(ResourceStrings.blv(739830161));
			lanRequest.hmm.Add(LANConfiguration.EnableDHCP);
			// LAN has no gateway or DNS, so three empty strings keep the value positions the same
			// as in the WAN request.
			lanRequest.hmm.Add(string.Empty);
			lanRequest.hmm.Add(string.Empty);
			lanRequest.hmm.Add(string.Empty);
			DefaultStream addresses = new DefaultStream();
			foreach (HostAddress address in LANConfiguration.Addresses)
			{
				addresses.hmm.Add(address.IpAddress);
				addresses.hmm.Add(address.SubnetMask);
			}
			lanRequest.hmn.Add(addresses);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetNetworkRequest, lanRequest);
			hasChanges = true;
		}
		if (ApplyWan)
		{
			DefaultStream wanRequest = CreateRequest(true);
			wanRequest.hmm.Add(ResourceStrings.blv(739830175));
			wanRequest.hmm.Add(WANConfiguration.EnableDHCP);
			wanRequest.hmm.Add(WANConfiguration.Gateway);
			wanRequest.hmm.Add(WANConfiguration.Dns1);
			wanRequest.hmm.Add(WANConfiguration.Dns2);
			DefaultStream wanAddress = new DefaultStream();
			wanAddress.hmm.Add(WANConfiguration.IpAddress);
			wanAddress.hmm.Add(WANConfiguration.SubnetMask);
			wanRequest.hmn.Add(wanAddress);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetNetworkRequest, wanRequest);
			hasChanges = true;
		}
		if (ApplyWiFi)
		{
			DefaultStream wifiRequest = CreateRequest(true);
			wifiRequest.hmm.Add((byte)WiFiConfiguration.Mode);
			wifiRequest.hmm.Add(WiFiConfiguration.SSID);
			wifiRequest.hmm.Add(WiFiConfiguration.EnableDHCP);
			wifiRequest.hmm.Add(WiFiConfiguration.Gateway);
			wifiRequest.hmm.Add(WiFiConfiguration.Dns1);
			wifiRequest.hmm.Add(WiFiConfiguration.Dns2);
			wifiRequest.hmm.Add((byte)WiFiConfiguration.SecurityMode);
			wifiRequest.hmm.Add(WiFiConfiguration.SecurityKey);
			wifiRequest.hmm.Add(WiFiConfiguration.SecurityUsername);
			wifiRequest.hmm.Add(WiFiConfiguration.AccessPointPassword);
			DefaultStream wifiAddress = new DefaultStream();
			wifiAddress.hmm.Add(WiFiConfiguration.IpAddress);
			wifiAddress.hmm.Add(WiFiConfiguration.SubnetMask);
			wifiRequest.hmn.Add(wifiAddress);
			// The value list and the nested list are separate, so the NAT flag lands right after
			// AccessPointPassword among the values even though it is added after the address
			// stream.
			wifiRequest.hmm.Add(WiFiConfiguration.IsEnableNATWiFiToLAN);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetWiFiRequest, wifiRequest);
			hasChanges = true;
		}
		if (ApplyRoutingMode)
		{
			DefaultStream routes = new DefaultStream();
			// Only entries with valid addresses are sent; a parse failure or an unknown interface
			// in InterfaceLabels drops that entry alone, while the request with the enabled flag
			// is still sent.
			foreach (NetworkSettings route in RoutingModeConfiguration.RoutingTableEntries)
			{
				if (route.HasValidAddresses())
				{
					try
					{
						IPAddress address = IPAddress.Parse(route.IpAddress);
						IPAddress mask = IPAddress.Parse(route.SubnetMask);
						DefaultStream entry = new DefaultStream();
						entry.hmm.Add(NetworkSettings.InterfaceLabels[route.NetworkInterface]);
						entry.hmm.Add(address.GetAddressBytes());
						entry.hmm.Add(mask.GetAddressBytes());
						routes.hmn.Add(entry);
					}
					catch
					{
					}
				}
			}
			DefaultStream routingRequest = CreateRequest(true);
			routingRequest.hmm.Add(RoutingModeConfiguration.IsEnabled);
			routingRequest.hmn.Add(routes);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetRoutingRequest, routingRequest);
			hasChanges = true;
		}
		if (ApplyModem)
		{
			DefaultStream modemRequest = CreateRequest(true);
			modemRequest.hmm.Add(ModemConfiguration.PIN);
			modemRequest.hmm.Add(ModemConfiguration.Username);
			modemRequest.hmm.Add(ModemConfiguration.Password);
			modemRequest.hmm.Add(ModemConfiguration.Domain);
			modemRequest.hmm.Add(ModemConfiguration.PhoneNumber);
			modemRequest.hmm.Add(ModemConfiguration.APN);
			modemRequest.hmm.Add(ModemConfiguration.DataRoaming);
			modemRequest.hmm.Add(ModemConfiguration.UseServiceCenter);
			modemRequest.hmm.Add(ModemConfiguration.ServiceCenter);
			// The automatic APN flag is appended only when the router reports IsHidden.
			if (selectedRouter.IsHidden())
			{
				modemRequest.hmm.Add(ModemConfiguration.AutomaticAPNConfiguration);
			}
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetModemRequest, modemRequest);
			hasChanges = true;
		}
		if (ApplyInternetSharing)
		{
			DefaultStream sharingRequest = CreateRequest(true);
			sharingRequest.hmm.Add(InternetSharingConfiguration.LanEnabled);
			sharingRequest.hmm.Add(InternetSharingConfiguration.SharingModeWhiteList);
			DefaultStream whiteList = new DefaultStream();
			foreach (string entry in InternetSharingConfiguration.WhiteList)
			{
				whiteList.hmm.Add(entry);
			}
			sharingRequest.hmn.Add(whiteList);
			sharingRequest.hmm.Add(InternetSharingConfiguration.WiFiEnabled);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetInternetSharingRequest, sharingRequest);
			hasChanges = true;
		}
		if (ApplyVPN)
		{
			DefaultStream vpnRequest = CreateRequest(true);
			vpnRequest.hmm.Add(VPNConfiguration.VPNStaticIpPoolEnabled);
			DefaultStream pools = new DefaultStream();
			foreach (RouteEntry pool in VPNConfiguration.IPPools)
			{
				pools.hmm.Add(pool.Destination);
				pools.hmm.Add(pool.Source);
				pools.hmm.Add(pool.Mask);
			}
			vpnRequest.hmn.Add(pools);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetVpnRequest, vpnRequest);
		}
		if (ApplyDomain)
		{
			if (!ShellApplication.Manager.ServerProtocol.IsConnected)
			{
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739895027), MessageBoxImage.Asterisk);
				ApplyDomain = false;
				return;
			}
			if (string.IsNullOrWhiteSpace(RegistrationInitialName))
			{
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739894972), MessageBoxImage.Asterisk);
				ApplyDomain = false;
				return;
			}
			if (RegistrationInitialFolder == null)
			{
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739833650), MessageBoxImage.Asterisk);
				ApplyDomain = false;
				return;
			}
			// A router with no status gets a registered status matching its kind, so the Flags
			// value sent below is never None.
			if (SelectedRouter.GetDeviceStatus() == DeviceStatus.None)
			{
				if (SelectedRouter.GetDeviceKind() == DeviceKind.Gateway)
				{
					SelectedRouter.SetDeviceStatus(DeviceStatus.GatewayRegistered);
				}
				else
				{
					SelectedRouter.SetDeviceStatus(DeviceStatus.RouterRegistered);
				}
			}
			Attachment registration = default(Attachment);
			// The registration carries the name, the folder ID in Size, the encoded bytes of the
			// router's class GUID, and in Hash the MAC table of all its addresses, six bytes each.
			registration.Name = RegistrationInitialName;
			registration.Size = RegistrationInitialFolder.ID;
			registration.Data = Clock.dvn(SelectedRouter.GetClassGuid().ToByteArray());
			registration.Hash = BuildMacTable(SelectedRouter.Addresses);
			registration.Flags = (int)SelectedRouter.GetDeviceStatus();
			ShellApplication.Manager.nwg((byte[])null, RequestKind.GenerateRuntimeIndentityRequest, registration);
		}
		if (ApplyDNAT)
		{
			DefaultStream rules = new DefaultStream();
			// A rule that fails to convert, for example a protocol missing from ProtocolNames, is
			// skipped and the other rules are still sent.
			foreach (PortMappingRule rule in DNATConfiguration.TableEntries)
			{
				try
				{
					DefaultStream entry = new DefaultStream();
					entry.hmm.Add(rule.Name);
					entry.hmm.Add(PortMappingRule.GetAdapterLabel(rule.ExternalAdapter));
					entry.hmm.Add(rule.ExternalPort);
					entry.hmm.Add(PortMappingRule.GetAdapterLabel(rule.InternalAdapter));
					entry.hmm.Add(rule.InternalIp);
					entry.hmm.Add(rule.InternalPort);
					entry.hmm.Add(PortMappingRule.ProtocolNames[rule.Protocol]);
					entry.hmm.Add(rule.TranslateSource);
					entry.hmm.Add(rule.Enable);
					rules.hmn.Add(entry);
				}
				catch
				{
				}
			}
			DefaultStream dnatRequest = CreateRequest(true);
			dnatRequest.hmn.Add(rules);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetDnatRequest, dnatRequest);
			hasChanges = true;
		}
		if (ApplyDateTime)
		{
			DefaultStream dateTimeRequest = CreateRequest(true);
			// Date and time parts and the zone id go as strings, while the DST flag, sync mode and
			// NTP interface flags go as typed values.
			dateTimeRequest.hmm.Add(DateTimeConfiguration.Date.Year.ToString());
			dateTimeRequest.hmm.Add(DateTimeConfiguration.Date.Month.ToString());
			dateTimeRequest.hmm.Add(DateTimeConfiguration.Date.Day.ToString());
			dateTimeRequest.hmm.Add(DateTimeConfiguration.Hour.ToString());
			dateTimeRequest.hmm.Add(DateTimeConfiguration.Minute.ToString());
			dateTimeRequest.hmm.Add(DateTimeConfiguration.SelectedTimeZone.dje_zAVTJZ2Q2_ejd.ToString());
			dateTimeRequest.hmm.Add(DateTimeConfiguration.AutoAdjustDst);
			dateTimeRequest.hmm.Add((int)DateTimeConfiguration.Mode);
			dateTimeRequest.hmm.Add(DateTimeConfiguration.NTPServerAddress);
			dateTimeRequest.hmm.Add(DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWiFi);
			dateTimeRequest.hmm.Add(DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWAN);
			dateTimeRequest.hmm.Add(DateTimeConfiguration.LocalNTPServerInterfaceEnabledToLAN);
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetDateTimeRequest, dateTimeRequest);
			hasChanges = true;
		}
		// The thread gets hasChanges as it stands after all sends, so the final message knows
		// whether anything was sent.
		applyThread = new Thread(() => WaitForApplyAndNotify(hasChanges));
		applyThread.IsBackground = true;
		applyThread.Start();
	}

	/// <summary>
	/// Polls every 100 ms until no section is pending or Clock.dus has moved more than 40000 past
	/// its start, then posts the result to the application dispatcher.
	/// </summary>
	private void WaitForApplyAndNotify(bool hasChanges)
	{
		try
		{
			int start = Clock.dus();
			while (HasApplyPending && Clock.dus() - start <= 40000)
			{
				Thread.Sleep(100);
			}
			AppDispatcher.bnk().BeginInvoke(new Action(() => ShowApplyResult(hasChanges)));
		}
		catch
		{
		}
	}

	/// <summary>
	/// A still-pending apply gets one message; otherwise sent changes lead to a question and a
	/// reboot if confirmed, then the stored error message if any, and a last message when nothing
	/// was sent.
	/// </summary>
	private void ShowApplyResult(bool hasChanges)
	{
		if (HasApplyPending)
		{
			ShellApplication.shellWindow.nch(string.Concat(ResourceStrings.blv(739901374), AppResources.RouterDisplayName, ResourceStrings.blv(739807519)), MessageBoxImage.Asterisk);
			return;
		}
		if (hasChanges)
		{
			if (ShellApplication.shellWindow.nci(ResourceStrings.blv(739901275), string.Concat(ResourceStrings.blv(739901253), AppResources.RouterDisplayName, ResourceStrings.blv(739901215)), MessageBoxImage.Question))
			{
				Reboot();
			}
			return;
		}
		if (!string.IsNullOrEmpty(applyErrorMessage))
		{
			ShellApplication.shellWindow.nch(applyErrorMessage, MessageBoxImage.Asterisk);
			return;
		}
		ShellApplication.shellWindow.nch(ResourceStrings.blv(739901240), MessageBoxImage.Asterisk);
	}

	public ICommand RebootCommand
	{
		get
		{
			if (rebootCommand == null)
			{
				rebootCommand = new RelayCommand(parameter => Reboot(), parameter => true);
			}
			return rebootCommand;
		}
	}

	/// <summary>
	/// Does nothing without a selected router; the reply is handled in the RebootReply branch.
	/// </summary>
	private void Reboot()
	{
		if (SelectedRouter != null)
		{
			SendMessage(SelectedRouter.GetClassGuid(), MessageType.RebootRequest, CreateRequest(false));
		}
	}

	/// <summary>
	/// USB mode has no router replies, so every flagged section is written into the builder and its
	/// flag cleared at once. Domain registration ends the call: on a failed check, or after passing
	/// the folder ID to the server protocol, it returns without reaching SaveConfigurationFile.
	/// </summary>
	private void ApplyUsbConfiguration()
	{
		configurationBuilder = new XmlDocumentBuilder(Username, Password);
		if (ApplyOptionsAndDateTime)
		{
			ushort forcePort = ForcePortViewModel.ForcePort;
			configurationBuilder.AddServiceEntry(ConnectionMode, forcePort.ToString(), ComboProxyType, ProxyAddress, ProxyPort, ProxyUsername, ProxyPassword, ConnectivityMode);
			configurationBuilder.AddFlaggedEntry(DateTimeConfiguration.UseRemoteNTPServer, DateTimeConfiguration.NTPServerAddress, DateTimeConfiguration.SelectedTimeZone, DateTimeConfiguration.UseLocalNTPServer, DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWiFi, DateTimeConfiguration.LocalNTPServerInterfaceEnabledToWAN, DateTimeConfiguration.LocalNTPServerInterfaceEnabledToLAN);
			// Hostname and web server bindings go into the file only for the administrator.
			if (IsAdmin)
			{
				configurationBuilder.AddTextEntry(SystemSettings.Hostname);
				configurationBuilder.AddFlagElements(WebServerSettings.BoundToWiFi, WebServerSettings.BoundToWAN, WebServerSettings.BoundToLAN);
			}
			ApplyOptions = false;
			ApplyDateTime = false;
		}
		if (ApplyLan)
		{
			configurationBuilder.AddHostAddresses(LANConfiguration.EnableDHCP, LANConfiguration.Addresses.ToList());
			ApplyLan = false;
		}
		if (ApplyWan)
		{
			configurationBuilder.AddEndpoint(WANConfiguration.EnableDHCP, WANConfiguration.Gateway, WANConfiguration.Dns1, WANConfiguration.Dns2, WANConfiguration.IpAddress, WANConfiguration.SubnetMask);
			ApplyWan = false;
		}
		if (ApplyWiFi)
		{
			configurationBuilder.AddPolicyRule((XmlDocumentBuilder.ef)WiFiConfiguration.Mode, WiFiConfiguration.SSID, (XmlDocumentBuilder.ee)WiFiConfiguration.SecurityMode, WiFiConfiguration.SecurityKey, WiFiConfiguration.SecurityUsername, WiFiConfiguration.AccessPointPassword, WiFiConfiguration.EnableDHCP, WiFiConfiguration.Gateway, WiFiConfiguration.Dns1, WiFiConfiguration.Dns2, WiFiConfiguration.IpAddress, WiFiConfiguration.SubnetMask, WiFiConfiguration.IsEnableNATWiFiToLAN);
			ApplyWiFi = false;
		}
		if (ApplyExportConnectionLog)
		{
			configurationBuilder.AddDateRange(exportLogConfig.DateFrom, exportLogConfig.DateTo);
			ApplyExportConnectionLog = false;
		}
		if (ApplyVPN)
		{
			configurationBuilder.AddParameterEntries(VPNConfiguration.VPNStaticIpPoolEnabled, VPNConfiguration.IPPools.ToList());
			ApplyVPN = false;
		}
		if (ApplyInternetSharing)
		{
			configurationBuilder.AddStringList(InternetSharingConfiguration.LanEnabled, InternetSharingConfiguration.WiFiEnabled, InternetSharingConfiguration.SharingModeWhiteList, InternetSharingConfiguration.WhiteList.ToList());
			ApplyInternetSharing = false;
		}
		if (ApplyRoutingMode)
		{
			configurationBuilder.AddInterfaceAddresses(routingConfig.IsEnabled, routingConfig.RoutingTableEntries.ToList());
			ApplyRoutingMode = false;
		}
		if (ApplyDNAT)
		{
			configurationBuilder.AddPortForwards(dnatConfig.TableEntries.ToList());
			ApplyDNAT = false;
		}
		if (ApplyModem)
		{
			configurationBuilder.AddRecord(ModemConfiguration.PIN, ModemConfiguration.AutomaticAPNConfiguration, ModemConfiguration.Username, ModemConfiguration.Password, ModemConfiguration.Domain, ModemConfiguration.PhoneNumber, ModemConfiguration.APN, ModemConfiguration.DataRoaming, ModemConfiguration.UseServiceCenter, ModemConfiguration.ServiceCenter);
			ApplyModem = false;
		}
		if (ApplySerialPort)
		{
			configurationBuilder.AddTypedEntry(SerialPortMode, MPIAddress.ToString(), MaxFDL.ToString());
			ApplySerialPort = false;
		}
		if (ApplyPassword)
		{
			// An empty new password adds nothing, but the flag is still cleared.
			if (!string.IsNullOrEmpty(NewPassword))
			{
				configurationBuilder.AddEncodedValue(UsernameToUpdate, NewPassword);
			}
			ApplyPassword = false;
		}
		if (ApplyDomain)
		{
			if (!ShellApplication.Manager.ServerProtocol.IsConnected)
			{
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739895027), MessageBoxImage.Asterisk);
				return;
			}
			if (string.IsNullOrWhiteSpace(RegistrationInitialName))
			{
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739894972), MessageBoxImage.Asterisk);
				return;
			}
			if (RegistrationInitialFolder == null)
			{
				ShellApplication.shellWindow.nch(ResourceStrings.blv(739833650), MessageBoxImage.Asterisk);
				return;
			}
			ShellApplication.Manager.ServerProtocol.gui(RegistrationInitialFolder.ID);
			return;
		}
		SaveConfigurationFile();
	}

	/// <summary>
	/// Runs the write synchronously on the shell window's dispatcher, so the file is written before
	/// this returns.
	/// </summary>
	private void SaveConfigurationFile()
	{
		ShellApplication.shellWindow.Dispatcher.Invoke(new Action(WriteConfigurationFile));
	}

	/// <summary>
	/// The identity goes first, then a nested list of two server addresses read from settings with
	/// the application's defaults as fallback.
	/// </summary>
	private void SendServerRegistration()
	{
		DefaultStream request = CreateRequest(true);
		request.hmm.Add(identity);
		DefaultStream servers = new DefaultStream();
		servers.hmm.Add(AppSettings.bts().buc(ResourceStrings.blv(739808273), AppResources.ConnectServer1));
		servers.hmm.Add(AppSettings.bts().buc(ResourceStrings.blv(739808261), AppResources.ConnectServer2));
		request.hmn.Add(servers);
		SendMessage(SelectedRouter.GetClassGuid(), MessageType.SetServerRegistrationRequest, request);
	}

	private bool HasRegistrationFile()
	{
		return File.Exists(Path.Combine(LocalStore.GetInstance().GetFolderPath(), ResourceStrings.blv(739817121)));
	}

	/// <summary>
	/// Does nothing without the file; otherwise the request nests a file list holding one file
	/// stream with the file name and its full bytes.
	/// </summary>
	private void SendRegistrationFile()
	{
		if (!HasRegistrationFile())
		{
			return;
		}
		string filePath = Path.Combine(LocalStore.GetInstance().GetFolderPath(), ResourceStrings.blv(739817121));
		byte[] content = File.ReadAllBytes(filePath);
		DefaultStream request = CreateRequest(true);
		DefaultStream files = new DefaultStream();
		request.hmn.Add(files);
		DefaultStream file = new DefaultStream();
		files.hmn.Add(file);
		file.hmm.Add(Path.GetFileName(filePath));
		file.hmm.Add(content);
		SendMessage(SelectedRouter.GetClassGuid(), MessageType.UploadFileRequest, request);
	}

	/// <summary>
	/// Lays out six bytes per address back to back: two addresses give a 12-byte table with the
	/// second at offset 6. Buffer.BlockCopy throws an ArgumentException for an address shorter than
	/// six bytes.
	/// </summary>
	private byte[] BuildMacTable(List<byte[]> addresses)
	{
		byte[] table = new byte[addresses.Count * 6];
		for (int index = 0; index < addresses.Count; index++)
		{
			Buffer.BlockCopy(addresses[index], 0, table, index * 6, 6);
		}
		return table;
	}

	/// <summary>
	/// All outgoing messages pass through here to the messenger with the target GUID and type.
	/// </summary>
	private void SendMessage(Guid target, MessageType messageType, DefaultStream request)
	{
		messenger.Send(target, messageType, request);
	}

	protected void RaisePropertyChanged(string[] propertyNames)
	{
		foreach (string propertyName in propertyNames)
		{
			RaisePropertyChanged(propertyName);
		}
	}

	protected void RaisePropertyChanged(string propertyName)
	{
		// The handler is copied to a local first, so an unsubscribe between the null check and the
		// call cannot leave a null delegate.
		PropertyChangedEventHandler handler = PropertyChanged;
		if (handler == null)
		{
			return;
		}
		handler(this, new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// Only the Username field is validated, and only for an empty value. Every lookup also calls
	/// CommandManager.InvalidateRequerySuggested so the commands' can-execute state is checked
	/// again.
	/// </summary>
	public string this[string columnName]
	{
		get
		{
			string error = string.Empty;
			if (columnName == ResourceStrings.blv(739823740) && Username.Length == 0)
			{
				error = ResourceStrings.blv(739895589);
			}
			CommandManager.InvalidateRequerySuggested();
			return error;
		}
	}

	private void LanLogin(object parameter)
	{
		try
		{
			messenger.Reset();
			AllRoutersShortDescriptions.Clear();
			// Discovery is broadcast with a login payload made by CreateLoginRequest directly,
			// since no router and so no protocol version is known yet.
			SendMessage(UdpMessenger.GetBroadcastId(), MessageType.DiscoveryRequest, CreateLoginRequest());
		}
		catch
		{
		}
	}

	private void OnApplyLanConfiguration(object parameter)
	{
		ApplyLanConfiguration();
	}

	private void OnApplyUsbConfiguration(object parameter)
	{
		ApplyUsbConfiguration();
	}

	private void OnSelectRegistrationInitialFolder(object parameter)
	{
		ieb();
	}

	/// <summary>
	/// Writes the builder's content to the configured path; any exception while saving is ignored.
	/// </summary>
	private void WriteConfigurationFile()
	{
		try
		{
			configurationBuilder.SaveToFile(UbiquityRouterConfigFile);
		}
		catch
		{
		}
	}
}
