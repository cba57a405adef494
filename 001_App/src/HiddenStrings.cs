// The hidden-string accessors that the files of 001 and 005 call under their passes' names. Each member
// forwards to the one decoder, StringDecoder.DecodeString; no string is decoded or written here.

internal static class ResourceStrings
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string blv(int id) => StringDecoder.DecodeString(id);
    public static string hqf(int id) => StringDecoder.DecodeString(id);
    public static string hzb(int id) => StringDecoder.DecodeString(id);
}

internal static class StringTable
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string ahn(int id) => StringDecoder.DecodeString(id);
    public static string blv(int id) => StringDecoder.DecodeString(id);
    public static string ckx(int id) => StringDecoder.DecodeString(id);
    public static string ehy(int id) => StringDecoder.DecodeString(id);
    public static string gei(int id) => StringDecoder.DecodeString(id);
}

internal static class Strings
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string dwt(int id) => StringDecoder.DecodeString(id);
}

internal static class ResourceLookup
{
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string cbu(int id) => StringDecoder.DecodeString(id);
    public static string fix(int id) => StringDecoder.DecodeString(id);
}

internal static class StringResources
{
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string htg(int id) => StringDecoder.DecodeString(id);
    public static string inz(int id) => StringDecoder.DecodeString(id);
}
