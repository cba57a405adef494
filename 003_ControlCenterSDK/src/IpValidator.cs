/// <summary>Tells whether a text is an IPv4 address in dotted-decimal form.</summary>
internal static class IpValidator
{
    public static bool IsValid(string text)
    {
        string[] parts = text == null ? new string[0] : text.Split('.');
        if (parts.Length != 4)
        {
            return false;
        }
        foreach (string part in parts)
        {
            if (part.Length == 0 || part.Length > 3 || !byte.TryParse(part, out _))
            {
                return false;
            }
        }
        return true;
    }
}
