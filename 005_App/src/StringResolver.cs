/// <summary>
/// The hidden-string accessor of 005's files; each member forwards to the one decoder,
/// <see cref="StringDecoder.DecodeString"/>.
/// </summary>
internal static class StringResolver
{
    public static string fgm(int id) => StringDecoder.DecodeString(id);
    public static string Get(int id) => StringDecoder.DecodeString(id);
    public static string GetString(int id) => StringDecoder.DecodeString(id);
    public static string StringConstant(int id) => StringDecoder.DecodeString(id);
    public static string Resolve(uint id) => StringDecoder.DecodeString((int)id);
}
