// The router configurator's own string resources, read as the generated resource classes read them:
// by name from Resources2's ResourceManager. Its base name is a hidden string, so these strings stay
// hidden (a read stops at the hidden name).

internal static class SynchClass
{
    private static string Get(string name) => Resources2.GetResourceManager().GetString(name, Resources2.GetResourceCulture());

    public static string DataModem_Carrier_DCHSPAPLUS => Get(nameof(DataModem_Carrier_DCHSPAPLUS));
    public static string DataModem_Carrier_EDGE => Get(nameof(DataModem_Carrier_EDGE));
    public static string DataModem_Carrier_GPRS => Get(nameof(DataModem_Carrier_GPRS));
    public static string DataModem_Carrier_GSM => Get(nameof(DataModem_Carrier_GSM));
    public static string DataModem_Carrier_HSDPA => Get(nameof(DataModem_Carrier_HSDPA));
    public static string DataModem_Carrier_HSDPA16QAMHSUPA16QAM => Get(nameof(DataModem_Carrier_HSDPA16QAMHSUPA16QAM));
    public static string DataModem_Carrier_HSDPA16QAMHSUPA16QAMHSPAPLUS => Get(nameof(DataModem_Carrier_HSDPA16QAMHSUPA16QAMHSPAPLUS));
    public static string DataModem_Carrier_HSDPA16QAMHSUPA64QAM64QAM => Get(nameof(DataModem_Carrier_HSDPA16QAMHSUPA64QAM64QAM));
    public static string DataModem_Carrier_HSDPA64QAMHSUPA64QAMHSPAPLUS => Get(nameof(DataModem_Carrier_HSDPA64QAMHSUPA64QAMHSPAPLUS));
    public static string DataModem_Carrier_HSDPAHSUPA16QAM => Get(nameof(DataModem_Carrier_HSDPAHSUPA16QAM));
    public static string DataModem_Carrier_HSDPAHSUPA64QAM => Get(nameof(DataModem_Carrier_HSDPAHSUPA64QAM));
    public static string DataModem_Carrier_HSPA16QAM64QAM16QAM16QAMDCHSPAPLUS => Get(nameof(DataModem_Carrier_HSPA16QAM64QAM16QAM16QAMDCHSPAPLUS));
    public static string DataModem_Carrier_HSPA16QAM64QAM16QAM16QAMHSPAPLUS => Get(nameof(DataModem_Carrier_HSPA16QAM64QAM16QAM16QAMHSPAPLUS));
    public static string DataModem_Carrier_HSPAPLUS => Get(nameof(DataModem_Carrier_HSPAPLUS));
    public static string DataModem_Carrier_HSPAPLUS16QAM => Get(nameof(DataModem_Carrier_HSPAPLUS16QAM));
    public static string DataModem_Carrier_HSPAPLUS64QAM => Get(nameof(DataModem_Carrier_HSPAPLUS64QAM));
    public static string DataModem_Carrier_HSPAPPLUS => Get(nameof(DataModem_Carrier_HSPAPPLUS));
    public static string DataModem_Carrier_HSUPA => Get(nameof(DataModem_Carrier_HSUPA));
    public static string DataModem_Carrier_LTE => Get(nameof(DataModem_Carrier_LTE));
    public static string DataModem_Carrier_LTEFDD => Get(nameof(DataModem_Carrier_LTEFDD));
    public static string DataModem_Carrier_LTEMIMO => Get(nameof(DataModem_Carrier_LTEMIMO));
    public static string DataModem_Carrier_LTEMUX => Get(nameof(DataModem_Carrier_LTEMUX));
    public static string DataModem_Carrier_LTEOIP => Get(nameof(DataModem_Carrier_LTEOIP));
    public static string DataModem_Carrier_LTETDD => Get(nameof(DataModem_Carrier_LTETDD));
    public static string DataModem_Carrier_LTEULT => Get(nameof(DataModem_Carrier_LTEULT));
    public static string DataModem_Carrier_Mode50 => Get(nameof(DataModem_Carrier_Mode50));
    public static string DataModem_Carrier_Mode51 => Get(nameof(DataModem_Carrier_Mode51));
    public static string DataModem_Carrier_Mode52 => Get(nameof(DataModem_Carrier_Mode52));
    public static string DataModem_Carrier_Mode53 => Get(nameof(DataModem_Carrier_Mode53));
    public static string DataModem_Carrier_TDCDMATDSHSDPATDSHSPA => Get(nameof(DataModem_Carrier_TDCDMATDSHSDPATDSHSPA));
    public static string DataModem_Carrier_TDCDMATDSHSDPATDSHSPAPLUS => Get(nameof(DataModem_Carrier_TDCDMATDSHSDPATDSHSPAPLUS));
    public static string DataModem_Carrier_TDCDMATDSHSPA => Get(nameof(DataModem_Carrier_TDCDMATDSHSPA));
    public static string DataModem_Carrier_TDCDMATDSHSPATDSHSDPATDSHSPA => Get(nameof(DataModem_Carrier_TDCDMATDSHSPATDSHSDPATDSHSPA));
    public static string DataModem_Carrier_TDCDMATDSHSPATDSHSPAPLUS => Get(nameof(DataModem_Carrier_TDCDMATDSHSPATDSHSPAPLUS));
    public static string DataModem_Carrier_TDCDMATDSHSPATDSHSPAPLUSTDSHSDPA => Get(nameof(DataModem_Carrier_TDCDMATDSHSPATDSHSPAPLUSTDSHSDPA));
    public static string DataModem_Carrier_TDS => Get(nameof(DataModem_Carrier_TDS));
    public static string DataModem_Carrier_TDSCDMA => Get(nameof(DataModem_Carrier_TDSCDMA));
    public static string DataModem_Carrier_TDSCDMATDS => Get(nameof(DataModem_Carrier_TDSCDMATDS));
    public static string DataModem_Carrier_TDSHSDPA => Get(nameof(DataModem_Carrier_TDSHSDPA));
    public static string DataModem_Carrier_TDSHSPA => Get(nameof(DataModem_Carrier_TDSHSPA));
    public static string DataModem_Carrier_TDSHSPAPLUS => Get(nameof(DataModem_Carrier_TDSHSPAPLUS));
    public static string DataModem_Carrier_TDSHSUPA => Get(nameof(DataModem_Carrier_TDSHSUPA));
    public static string DataModem_Carrier_TDSMIMO => Get(nameof(DataModem_Carrier_TDSMIMO));
    public static string DataModem_Carrier_TDSUPA => Get(nameof(DataModem_Carrier_TDSUPA));
    public static string DataModem_Carrier_UMTS => Get(nameof(DataModem_Carrier_UMTS));
    public static string DataModem_ConnexionFailed => Get(nameof(DataModem_ConnexionFailed));
    public static string DataModem_Error10 => Get(nameof(DataModem_Error10));
    public static string DataModem_Error11 => Get(nameof(DataModem_Error11));
    public static string DataModem_Error12 => Get(nameof(DataModem_Error12));
    public static string DataModem_Error13 => Get(nameof(DataModem_Error13));
    public static string DataModem_Error9 => Get(nameof(DataModem_Error9));
    public static string DataModem_NoServiceAvailable => Get(nameof(DataModem_NoServiceAvailable));
    public static string DataModem_NotRegistered => Get(nameof(DataModem_NotRegistered));
    public static string DataModem_PinRequired => Get(nameof(DataModem_PinRequired));
    public static string DataModem_PukLocked => Get(nameof(DataModem_PukLocked));
    public static string DataModem_PukRequired => Get(nameof(DataModem_PukRequired));
    public static string DataModem_Status_Connected => Get(nameof(DataModem_Status_Connected));
    public static string DataModem_Status_Disconnected => Get(nameof(DataModem_Status_Disconnected));
    public static string DataModem_Status_Error => Get(nameof(DataModem_Status_Error));
    public static string DataModem_Status_Initialization => Get(nameof(DataModem_Status_Initialization));
    public static string DataModem_Status_Unknown => Get(nameof(DataModem_Status_Unknown));
    public static string Doc_CantFindFile => Get(nameof(Doc_CantFindFile));
    public static string ReadMeFile => Get(nameof(ReadMeFile));
    public static string SubFolderName_Doc => Get(nameof(SubFolderName_Doc));
    public static string VPN_IPFromInvalid => Get(nameof(VPN_IPFromInvalid));
    public static string VPN_IPFromLessThanIPTo => Get(nameof(VPN_IPFromLessThanIPTo));
    public static string VPN_IPNotWithinSubnet => Get(nameof(VPN_IPNotWithinSubnet));
    public static string VPN_IPToInvalid => Get(nameof(VPN_IPToInvalid));
    public static string VPN_SubnetMaskInvalid => Get(nameof(VPN_SubnetMaskInvalid));
}

internal static class ApplicationCommands
{
    private static string Get(string name) => Resources2.GetResourceManager().GetString(name, Resources2.GetResourceCulture());

    public static string ARGUMENT_SEPARATOR => Get(nameof(ARGUMENT_SEPARATOR));
    public static string CRYPTO_FILE_HASH_DOES => Get(nameof(CRYPTO_FILE_HASH_DOES));
    public static string CRYPTO_HASH_DOES => Get(nameof(CRYPTO_HASH_DOES));
    public static string CRYPTO_HASH_PASSED => Get(nameof(CRYPTO_HASH_PASSED));
    public static string CRYPTO_HASH_VALUE => Get(nameof(CRYPTO_HASH_VALUE));
    public static string FACTORY_PARAM => Get(nameof(FACTORY_PARAM));
    public static string FileName => Get(nameof(FileName));
    public static string HOST_NOT_RESOLVED => Get(nameof(HOST_NOT_RESOLVED));
    public static string HashSeparator => Get(nameof(HashSeparator));
    public static string Quote => Get(nameof(Quote));
    public static string ROUTER_ADDRESS_PARAM => Get(nameof(ROUTER_ADDRESS_PARAM));
    public static string TOKEN_INVALID_MIDDLE => Get(nameof(TOKEN_INVALID_MIDDLE));
    public static string TOKEN_INVALID_PREFIX => Get(nameof(TOKEN_INVALID_PREFIX));
    public static string TOKEN_INVALID_SUFFIX => Get(nameof(TOKEN_INVALID_SUFFIX));
    public static string TOKEN_MISSING => Get(nameof(TOKEN_MISSING));
    public static string TOKEN_SCHEME => Get(nameof(TOKEN_SCHEME));
    public static string TOOL_EXIT_CODE => Get(nameof(TOOL_EXIT_CODE));
    public static string TOOL_FAILED => Get(nameof(TOOL_FAILED));
    public static string TOOL_NOT_FOUND => Get(nameof(TOOL_NOT_FOUND));
    public static string TOOL_PREFIX => Get(nameof(TOOL_PREFIX));
    public static string TOOL_VERB => Get(nameof(TOOL_VERB));
}

namespace LegacyRouterConfiguratorResources
{
    internal static class Resources
    {
        public static string HashCalc => global::Resources2.GetResourceManager().GetString(nameof(HashCalc), global::Resources2.GetResourceCulture());
    }
}
