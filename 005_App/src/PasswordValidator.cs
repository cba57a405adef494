internal sealed class PasswordValidator
{
    /// <summary>
    /// Throws NullReferenceException on null; the same holds in HasComplexity.
    /// </summary>
    public static bool IsLongEnough(string password)
    {
      return password.Length >= 8;
    }
    
    /// <summary>
    /// Needs 8 or more characters and at least 3 of 4 kinds: upper, lower, digit, symbol. Example:
    /// "abcdefg1" has only 2 and fails, "Abcdefg1" has 3 and passes.
    /// </summary>
    public static bool HasComplexity(string password) 
    {
      if (password.Length < 8)
        return false;

      int categories_approved = 0;
      bool hasUpper = false;
      bool hasLower = false;
      bool hasDigit = false;
      bool hasSpecial = false;

      foreach (char c in password)
      {
        // The else-if chain counts at most one new kind per character, and each kind is counted
        // only once.
        if (!hasUpper && char.IsUpper(c))
        {
          hasUpper = true;
          categories_approved++;
        }
        else if (!hasLower && char.IsLower(c))
        {
          hasLower = true;
          categories_approved++;
        }
        else if (!hasDigit && System.Char.IsDigit(c))
        {
          hasDigit = true;
          categories_approved++;
        }
        else if (!hasSpecial && IsSpecialCharacter(c))
        {
          hasSpecial = true;
          categories_approved++;
        }
        
        // Returns as soon as the third kind is seen, without scanning the rest.
        if (categories_approved >= 3)
          return true;
      }

      return false;
    }
    
    /// <summary>
    /// The new password and its confirmation are the same text (the user editor checks this before
    /// it sends a new password).
    /// </summary>
    public static bool PasswordsMatch(string password, string confirmation)
    {
      return string.Equals(password, confirmation, System.StringComparison.Ordinal);
    }

    public static bool IsValidEmail(string email) => Utilities.IsValidEmail(email);

    /// <summary>
    /// Readies a window that will not be activated when shown (ServerManager's device windows): a
    /// minimized one is restored, so that showing it puts it on the screen.
    /// </summary>
    public static void PrepareWindow(System.Windows.Window window)
    {
      if (window.WindowState == System.Windows.WindowState.Minimized)
        window.WindowState = System.Windows.WindowState.Normal;
    }

    /// <summary>
    /// Spaces and letters of other kinds, such as separators or marks, do not count as symbols.
    /// </summary>
    private static bool IsSpecialCharacter(char c)
    {
      var category = char.GetUnicodeCategory(c);
      bool special = category == System.Globalization.UnicodeCategory.ConnectorPunctuation ||
                     category == System.Globalization.UnicodeCategory.DashPunctuation ||
                     category == System.Globalization.UnicodeCategory.OpenPunctuation ||
                     category == System.Globalization.UnicodeCategory.ClosePunctuation ||
                     category == System.Globalization.UnicodeCategory.OtherPunctuation ||
                     category == System.Globalization.UnicodeCategory.MathSymbol ||
                     category == System.Globalization.UnicodeCategory.CurrencySymbol ||
                     category == System.Globalization.UnicodeCategory.ModifierSymbol ||
                     category == System.Globalization.UnicodeCategory.OtherSymbol;
      return special;
    }
}
