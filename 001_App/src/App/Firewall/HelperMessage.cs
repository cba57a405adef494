/// <summary>
/// The message texts the device node (App.Firewall.DeviceViewModel) shows under names. They are hidden
/// strings: each name reads its text through ResourceStrings.Get.
/// </summary>
internal static class HelperMessage
{
    public static string UBIQUITY_LICENSE_EXPIRED => ResourceStrings.Get(739783663);
    public static string UBIQUITY_LICENSE_MISSING => ResourceStrings.Get(739783262);
    public static string UBIQUITY_DEVICE_VPN_NOT_CONNECTED => ResourceStrings.Get(739775047);
    public static string MSG_DELETE_ROUTER_CAPTION => ResourceStrings.Get(739783974);
    public static string MSG_DELETE_ROUTER => ResourceStrings.Get(739783898);
    public static string MSG_DELETE_DEVICE_CAPTION => ResourceStrings.Get(739783809);
    public static string MSG_DELETE_DEVICE => ResourceStrings.Get(739783861);
    public static string MSG_UPDATE_DEVICE_CAPTION => ResourceStrings.Get(739819711);
    public static string MSG_UPDATE_DEVICE_PATCH => ResourceStrings.Get(739783149);
    public static string MSG_UPDATE_DEVICE_UPDATE => ResourceStrings.Get(739783080);
    public static string MSG_UNREGISTER_LICENSE_CAPTION => ResourceStrings.Get(739782846);
    public static string MSG_UNREGISTER_UBIQUITY_LICENSE_1 => ResourceStrings.Get(739783008);
    public static string MSG_UNREGISTER_LICENSE_2_SINGLE => ResourceStrings.Get(739782891);
    public static string MSG_UNREGISTER_LICENSE_2_MULTIPLE => ResourceStrings.Get(739782900);
    public static string MSG_UNREGISTER_UBIQUITY_LICENSE_3 => ResourceStrings.Get(739782809);
    public static string MSG_UNREGISTER_UBIQUITY_LICENSE => ResourceStrings.Get(739782736);
    public static string MSG_UNREGISTER_LICENSE_1 => ResourceStrings.Get(739782719);
    public static string MSG_PERMISSION_EXISTS => ResourceStrings.Get(739783776);
    public static string MSG_PERMISSION_EXISTS_GROUP => ResourceStrings.Get(739783738);
    public static string MSG_ROUTERPRIVATESUBNET_DELETE_CAPTION => ResourceStrings.Get(739774005);
    public static string MSG_ROUTERPRIVATESUBNET_DELETE => ResourceStrings.Get(739783123);
}
