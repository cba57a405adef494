/// <summary>
/// The utility class Clock's check of a domain name the domain pages create or rename
/// (DomainSettingsViewModel), before its length rules.
/// </summary>
internal static partial class Clock
{
    /// <summary>
    /// A domain name is one word of letters, digits, '-', '_' and '.': blank text, spaces and other
    /// signs are refused.
    /// </summary>
    public static bool IsOperatorStringValid(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return false;
        }
        foreach (char c in name)
        {
            if (!char.IsLetterOrDigit(c) && c != '-' && c != '_' && c != '.')
            {
                return false;
            }
        }
        return true;
    }
}
