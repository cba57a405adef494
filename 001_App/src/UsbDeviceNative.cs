using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

/// <summary>
/// P/Invoke bindings to the USB sharing library, resolved relative to the application's load path.
/// Handles returned by the enumeration calls must be released with the matching remove call.
/// </summary>
public sealed class UsbDeviceNative
{
  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerCreateEnumUsbDev")]
  public static extern bool ServerCreateEnumUsbDev(out IntPtr p0);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerRemoveEnumUsbDev")]
  public static extern bool ServerRemoveEnumUsbDev(IntPtr p0);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevFromHub")]
  public static extern bool ServerGetUsbDevFromHub(IntPtr p0, IntPtr p1, int p2, out IntPtr p3);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUsbDevIsHub")]
  public static extern bool ServerUsbDevIsHub(IntPtr p0, IntPtr p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUsbDevIsShared")]
  public static extern bool ServerUsbDevIsShared(IntPtr p0, IntPtr p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUsbDevIsConnected")]
  public static extern bool ServerUsbDevIsConnected(IntPtr p0, IntPtr p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevName")]
  public static extern bool ServerGetUsbDevName(IntPtr p0, IntPtr p1, out object p2);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerShareUsbDev")]
  public static extern bool ServerShareUsbDev(
    IntPtr p0,
    IntPtr p1,
    object p2,
    object p3,
    bool p4,
    object p5,
    bool p6,
    bool p7);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUnshareUsbDev")]
  public static extern bool ServerUnshareUsbDev(IntPtr p0, IntPtr p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerDisconnectRemoteDev")]
  public static extern bool ServerDisconnectRemoteDev(IntPtr p0, IntPtr p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevStatus")]
  public static extern bool ServerGetUsbDevStatus(IntPtr p0, IntPtr p1, out int p2, out object p3);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetSharedUsbDevNetSettings")]
  public static extern bool ServerGetSharedUsbDevNetSettings(IntPtr p0, IntPtr p1, out object p2);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerGetUsbDevClassCode")]
  public static extern bool ServerGetUsbDevClassCode(
    IntPtr p0,
    IntPtr p1,
    out byte p2,
    out byte p3,
    out byte p4);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ServerUnshareAllUsbDev")]
  public static extern bool ServerUnshareAllUsbDev();

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientAddRemoteDev")]
  public static extern bool ClientAddRemoteDev(IntPtr p0, int p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientStartRemoteDev")]
  public static extern bool ClientStartRemoteDev(IntPtr p0, int p1, bool p2, object p3);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientStopRemoteDev")]
  public static extern bool ClientStopRemoteDev(IntPtr p0, int p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientRemoveRemoteDev")]
  public static extern bool ClientRemoveRemoteDev(IntPtr p0, int p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetStateRemoteDev")]
  public static extern bool ClientGetStateRemoteDev(IntPtr p0, int p1, out int p2, out object p3);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetStateSharedDevice")]
  public static extern bool ClientGetStateSharedDevice(IntPtr p0, int p1, out int p2, out object p3);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientEnumAvailRemoteDevOnServer")]
  public static extern bool ClientEnumAvailRemoteDevOnServer(object p0, out IntPtr p1);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientEnumAvailRemoteDev")]
  public static extern bool ClientEnumAvailRemoteDev(out IntPtr p0);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientRemoveEnumOfRemoteDev")]
  public static extern bool ClientRemoveEnumOfRemoteDev(IntPtr p0);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetRemoteDevNetSettings")]
  public static extern bool ClientGetRemoteDevNetSettings(IntPtr p0, int p1, out object p2);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetRemoteDevName")]
  public static extern bool ClientGetRemoteDevName(IntPtr p0, int p1, out object p2);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "ClientGetRemoteDevValueByName")]
  public static extern bool ClientGetRemoteDevValueByName(IntPtr p0, int p1, object p2, out object p3);

  /// <summary>
  /// The native side keeps the delegate, so the caller must hold a reference for as long as it is
  /// registered, or the collector can free it.
  /// </summary>
  [DllImport("UEC/u2ec_32.dll", EntryPoint = "SetCallBackOnChangeDevList")]
  public static extern bool SetCallBackOnChangeDevList(UsbDeviceNative.DeviceListChangedCallback p0);

  [DllImport("UEC/u2ec_32.dll", EntryPoint = "CheckUsbService")]
  public static extern bool CheckUsbService();

  /// <summary>
  /// True only when the registry value exists and equals 1. A missing key gives null, and the cast
  /// then throws and is caught; a non-int value or a denied read also returns false.
  /// </summary>
  public static bool ReadServiceFlag()
  {
    try
    {
      return (int) Registry.GetValue(ResourceStrings.blv(739812060) + LocalizationResources.AppResources.RelativeApplicationDataPath, ResourceStrings.blv(739849103), 0) == 1;
    }
    catch (Exception)
    {
      return false;
    }
  }

  /// <summary>
  /// Uses the service when the flag is set or when bxs reports 10 or more.
  /// </summary>
  public static bool ShouldUseService() => ReadServiceFlag() || OsVersionInfo2.bgs() >= 10;

  /// <summary>
  /// Returns 0 on any read failure. A stored 0 is promoted to 1 when the service flag is set; any
  /// other stored value is returned unchanged.
  /// </summary>
  public static int GetRegistryValue()
  {
    try
    {
      int num = (int) Registry.GetValue(ResourceStrings.blv(739812060) + LocalizationResources.AppResources.RelativeApplicationDataPath, ResourceStrings.blv(739849122), 0);
      return num == 0 && ReadServiceFlag() ? 1 : num;
    }
    catch (Exception)
    {
      return 0;
    }
  }

  public delegate void DeviceListChangedCallback();
}
