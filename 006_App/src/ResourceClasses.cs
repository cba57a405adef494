// The router configurator's own string resources, read as the generated resource classes read them:
// by name from Resources2's ResourceManager. Its base name is a hidden string and the resource is in no
// part, so these strings stay hidden (a read stops at the hidden name).

internal static class SynchClass
{
    private static string Get(string name) => Resources2.GetResourceManager().GetString(name, Resources2.GetResourceCulture());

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
