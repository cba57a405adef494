using System.Windows.Input;

/// <summary>
/// The character a key types without modifiers, as the address boxes and the file list's type-ahead read
/// it: digits from the top row and the number pad, letters in lower case, '.' from the period and decimal
/// keys, '-' from the minus keys, ' ' from the space bar; '\0' for every other key.
/// </summary>
internal static class KeyCharConverter
{
    public static char ToChar(Key key)
    {
        if (key >= Key.D0 && key <= Key.D9)
        {
            return (char)('0' + (key - Key.D0));
        }
        if (key >= Key.NumPad0 && key <= Key.NumPad9)
        {
            return (char)('0' + (key - Key.NumPad0));
        }
        if (key >= Key.A && key <= Key.Z)
        {
            return (char)('a' + (key - Key.A));
        }
        switch (key)
        {
            case Key.OemPeriod:
            case Key.Decimal:
                return '.';
            case Key.OemMinus:
            case Key.Subtract:
                return '-';
            case Key.Space:
                return ' ';
            default:
                return '\0';
        }
    }
}
