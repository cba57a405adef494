/*
 * Declares platform-invoke entry points into a native USB sharing library loaded from
 * UEC/u2ec_32.dll, and reads two registry values that gate a feature. The Server functions take a
 * handle produced by ServerCreateEnumUsbDev together with per-device handles. The Client functions
 * take a handle from one of the ClientEnumAvailRemoteDev calls plus an integer device id. Every
 * native call reports its outcome as a bool. The registry helpers catch every exception and fall
 * back to false or 0.
 */
using System;
using System.Runtime.InteropServices;

public sealed class UsbNativeApi
{
	/// <summary>
	/// A delegate passed to SetCallBackOnChangeDevList is turned into a native function pointer.
	/// The caller must keep a reference to it for as long as native code may call it, or the
	/// garbage collector can reclaim it.
	/// </summary>
	public delegate void DevListChangedCallback();

	/// <summary>
	/// No CharSet or CallingConvention is given, so the defaults apply throughout: bool is
	/// marshaled as a 4-byte Win32 BOOL and object parameters as COM VARIANTs, and the native
	/// exports must match these layouts.
	/// </summary>
	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerCreateEnumUsbDev")]
	public static extern bool ServerCreateEnumUsbDev(out nint phServerEnumDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerRemoveEnumUsbDev")]
	public static extern bool ServerRemoveEnumUsbDev(nint hServerEnumDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevFromHub")]
	public static extern bool ServerGetUsbDevFromHub(nint hServerEnumDev, nint hServerUsbHub, int nPortNumber, out nint phServerUsbDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUsbDevIsHub")]
	public static extern bool ServerUsbDevIsHub(nint hServerEnumDev, nint hServerUsbDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUsbDevIsShared")]
	public static extern bool ServerUsbDevIsShared(nint hServerEnumDev, nint hServerUsbDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUsbDevIsConnected")]
	public static extern bool ServerUsbDevIsConnected(nint hServerEnumDev, nint hServerUsbDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevName")]
	public static extern bool ServerGetUsbDevName(nint hServerEnumDev, nint hServerUsbDev, out object pDevName);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerShareUsbDev")]
	public static extern bool ServerShareUsbDev(nint hServerEnumDev, nint hServerUsbDev, object pwDeviceDescription, object wDeviceShortcutGuid, bool bQuickBind, object pDeviceLocationInformation, bool bLock, bool bPlugIn);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUnshareUsbDev")]
	public static extern bool ServerUnshareUsbDev(nint hServerEnumDev, nint hServerUsbDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerDisconnectRemoteDev")]
	public static extern bool ServerDisconnectRemoteDev(nint hServerEnumDev, nint hServerUsbDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevStatus")]
	public static extern bool ServerGetUsbDevStatus(nint hServerEnumDev, nint hServerUsbDev, out int pnDevState, out object pbBlockIfDisconnected);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetSharedUsbDevNetSettings")]
	public static extern bool ServerGetSharedUsbDevNetSettings(nint hServerEnumDev, nint hServerUsbDev, out object lppNetSettings);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevClassCode")]
	public static extern bool ServerGetUsbDevClassCode(nint hServerEnumDev, nint hServerUsbDev, out byte pbBaseClass, out byte pbSubClass, out byte pbProtocol);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUnshareAllUsbDev")]
	public static extern bool ServerUnshareAllUsbDev();

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientAddRemoteDev")]
	public static extern bool ClientAddRemoteDev(nint hClientEnumDev, int nRemoteDevId);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientStartRemoteDev")]
	public static extern bool ClientStartRemoteDev(nint hClientEnumDev, int nRemoteDevId, bool bExclusive, object lppNetSettings);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientStopRemoteDev")]
	public static extern bool ClientStopRemoteDev(nint hClientEnumDev, int nRemoteDevId);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientRemoveRemoteDev")]
	public static extern bool ClientRemoveRemoteDev(nint hClientEnumDev, int nRemoteDevId);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetStateRemoteDev")]
	public static extern bool ClientGetStateRemoteDev(nint hClientEnumDev, int nRemoteDevId, out int pnState, out object pbExclusive);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetStateSharedDevice")]
	public static extern bool ClientGetStateSharedDevice(nint hClientEnumDev, int nRemoteDevId, out int pnState, out object pbShared);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientEnumAvailRemoteDevOnServer")]
	public static extern bool ClientEnumAvailRemoteDevOnServer(object pLocalServer, out nint phClientEnumDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientEnumAvailRemoteDev")]
	public static extern bool ClientEnumAvailRemoteDev(out nint phClientEnumDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientRemoveEnumOfRemoteDev")]
	public static extern bool ClientRemoveEnumOfRemoteDev(nint hClientEnumDev);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetRemoteDevNetSettings")]
	public static extern bool ClientGetRemoteDevNetSettings(nint hClientEnumDev, int nRemoteDevId, out object lppNetSettings);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetRemoteDevName")]
	public static extern bool ClientGetRemoteDevName(nint hClientEnumDev, int nRemoteDevId, out object pDevName);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetRemoteDevValueByName")]
	public static extern bool ClientGetRemoteDevValueByName(nint hClientEnumDev, int nRemoteDevId, object strName, out object strValue);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "SetCallBackOnChangeDevList")]
	public static extern bool SetCallBackOnChangeDevList(DevListChangedCallback callbackMethodOnChangedDevList);

	[DllImport("UEC/u2ec_32.dll", EntryPoint = "CheckUsbService")]
	public static extern bool CheckUsbService();

	public static bool IsRegistryFlagSet()
	{
		try
		{
			// Only an integer value of exactly 1 counts. A missing key makes GetValue return null,
			// and a non-integer value fails the int cast; either way an exception lands in the
			// catch and gives false. A missing value name yields the default 0.
			return (int)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\" + LocalizationResources.AppResources.RelativeApplicationDataPath, "wifiLedMusicComputeCore", 0) == 1;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static bool IsFeatureEnabled()
	{
		if (!IsRegistryFlagSet())
		{
			// Without the registry flag, the result depends on SystemState.GetOsVersion() reaching
			// 10 or more. With the flag set, the feature is enabled regardless of version.
			return SystemState.GetOsVersion() >= 10;
		}
		return true;
	}

	public static int GetRegistryIntValue()
	{
		try
		{
			// A nonzero stored value is returned unchanged, so 5 gives 5. A zero or missing value
			// name falls back to the flag, giving 1 if it is set and 0 otherwise. A missing key or
			// a non-integer value fails the cast and returns 0.
			int result = (int)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\" + LocalizationResources.AppResources.RelativeApplicationDataPath, "wifiLedMusicCopySN", 0);
			if (result != 0)
			{
				return result;
			}
			if (!IsRegistryFlagSet())
			{
				return 0;
			}
			return 1;
		}
		catch (Exception)
		{
			return 0;
		}
	}
}
