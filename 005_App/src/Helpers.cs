/*
 * Static helpers that share no state: one raises a WPF window to the foreground, two cut
 * semicolon-separated strings down to chosen pieces, and the rest validate password entries and
 * email addresses. The short ValidatePassword overload delegates to the full one, and
 * AreAllValidEmails runs IsValidEmail on each segment.
 */
using System;
using System.Windows;

static class Helpers
{
    /// <summary>
    /// The window is shown if hidden and restored if minimized before Activate; setting Topmost to
    /// true and straight back to false lifts it above other windows without leaving it pinned on
    /// top.
    /// </summary>
    public static void BringToFront(Window window)
    {
        if (!window.IsVisible)
        {
            window.Show();
        }
        if (window.WindowState == WindowState.Minimized)
        {
            window.WindowState = WindowState.Normal;
        }
        window.Activate();
        window.Topmost = true;
        window.Topmost = false;
        window.Focus();
    }

    public static string StripPipeSuffixes(string str)
    {
        if (str == null)
        {
            return string.Empty;
        }
        // Each ';' segment keeps only the text before its first ordinal "0x", and a segment
        // without it stays whole. Example: "ab0x12;cd" gives "ab;cd". Empty segments are kept, so
        // the separator count stays the same.
        string[] tempList = str.Split(';');
        var result = new System.Text.StringBuilder();
        bool next = false;
        foreach (string line in tempList)
        {
            if (next)
            {
                result.Append(';');
            }
            if (line.IndexOf("0x", StringComparison.Ordinal) != -1)
            {
                result.Append(line, 0, line.IndexOf("0x", StringComparison.Ordinal));
            }
            else
            {
                result.Append(line);
            }
            next = true;
        }
        return result.ToString();
    }

    public static string GetPrimaryValue(string filePath)
    {
        if (filePath == null)
        {
            return string.Empty;
        }
        // Takes the text before the first ';', then the text before the first '|' within that;
        // "a|b;c" gives "a", and a string with neither separator comes back whole.
        string fileName = filePath.Split(';')[0].Split('|')[0];
        return fileName;
    }

    public static bool ValidatePassword(string newPassword, string confirmNewPassword)
    {
        string outNewPasswordErrorMessage;
        string outCurrentPasswordErrorMessage;
        string outConfirmNewPasswordErrorMessage;

        // Runs the full overload with the strong policy off and an empty current password, and
        // discards the messages; if both passwords are empty the result is false.
        return ValidatePassword(false, string.Empty, newPassword, confirmNewPassword, out outNewPasswordErrorMessage,
            out outCurrentPasswordErrorMessage, out outConfirmNewPasswordErrorMessage);
    }

    public static bool ValidatePassword(
        bool strongPasswordPolicyEnabled, string currentPassword, string newPassword, string confirmNewPassword, out string outNewPasswordErrorMessage,
        out string outCurrentPasswordErrorMessage, out string outConfirmNewPasswordErrorMessage)
    {
        outNewPasswordErrorMessage = string.Empty;
        outCurrentPasswordErrorMessage = string.Empty;
        outConfirmNewPasswordErrorMessage = string.Empty;
        if (string.IsNullOrEmpty(currentPassword) && string.IsNullOrEmpty(newPassword) && string.IsNullOrEmpty(confirmNewPassword))
        {
            return false;
        }

        // Only the first failing check sets a message. Example: with the policy off, "abc" gets
        // the minimum-length message, while "abcdefgh" confirmed as "abcdefgH" gets the mismatch
        // message, because != compares case-sensitively.
        if (strongPasswordPolicyEnabled && string.IsNullOrWhiteSpace(currentPassword))
        {
            outCurrentPasswordErrorMessage = LocalizationResources.Strings.PasswordsCurrentRequired;
        }
        else if (string.IsNullOrWhiteSpace(newPassword))
        {
            outNewPasswordErrorMessage = LocalizationResources.Strings.PasswordsNewRequired;
        }
        else if (newPassword.Length < 8)
        {
            outNewPasswordErrorMessage = LocalizationResources.Strings.PasswordsMinRequirement;
        }
        else if (newPassword != confirmNewPassword)
        {
            outConfirmNewPasswordErrorMessage = LocalizationResources.Strings.PasswordsDoNotMatch;
        }
        else
        {
            return true;
        }
        return false;
    }

    public static bool IsValidEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            return true;
        }
        try
        {
            var eml = new System.Net.Mail.MailAddress(email);
            return eml.Address == email;
        }
        catch
        {
            // ignored.
        }
        return false;
    }

    public static bool AreAllValidEmails(string emailList)
    {
        // emailList must not be null. Any failing segment returns false at once, and an empty
        // segment, such as one from a trailing ';', passes.
        string[] addresses = emailList.Split(';');
        foreach (string address in addresses)
        {
            if (!IsValidEmail(address))
            {
                return false;
            }
        }
        return true;
    }
}
