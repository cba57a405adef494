/// <summary>
/// The hidden-string accessor of 005's files; each member forwards to the one decoder,
/// <see cref="StringDecoder.DecodeString"/>.
/// </summary>
internal static class StringResolver
{
    public static string fgm(int id) => StringDecoder.DecodeString(id);
}
