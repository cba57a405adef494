/*
 * Helpers for WPF windows, for ';'-separated address strings, and for validating form passwords
 * and e-mail fields. The validators return a bool, and ValidatePairDetailed also reports which
 * localized message applies.
 */
using System.Net.Mail;
using System.Text;
using System.Windows;

internal static class Utilities
{
	/// <summary>
	/// Brings a window to the foreground and gives it focus.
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
		// Setting Topmost and then clearing it lifts the window above others without leaving it
		// pinned on top.
		window.Topmost = true;
		window.Topmost = false;
		window.Focus();
	}

	/// <summary>
	/// Cuts each ';' segment at its first questionMark. For example, the segments "a", marker, "x"
	/// and "b" give "a;b". Empty segments are kept, so "a;;b" stays unchanged.
	/// </summary>
	public static string TrimSegments(string list)
	{
		if (list == null)
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		string[] array = list.Split(';');
		bool flag = false;
		string[] array2 = array;
		foreach (string text in array2)
		{
			if (flag)
			{
				stringBuilder.Append(';');
			}
			if (text.IndexOf(LocalizationLookup.questionMark) != -1)
			{
				stringBuilder.Append(text, 0, text.IndexOf(LocalizationLookup.questionMark));
			}
			else
			{
				stringBuilder.Append(text);
			}
			flag = true;
		}
		return stringBuilder.ToString();
	}

	public static string FirstAddress(string list)
	{
		if (list == null)
		{
			return string.Empty;
		}
		// Takes the text before '|' in the first segment: "h1|x;h2" gives "h1", and "" gives "".
		string text = list.Split(';')[0].Split('|')[0];
		return text;
	}

	public static bool ValidatePair(string password, string confirmation)
	{
		bool error = false;
		string error2 = string.Empty;
		// Calls with username checking off and an empty name, so only the password rules and the
		// match rule apply.
		return ValidatePairDetailed(error, error2, password, confirmation, out var _, out var _, out var _);
	}

	public static bool ValidatePairDetailed(bool checkForUsername, string uName, string password, string confirmation, out string out_password_error, out string out_username_error, out string out_repeat_error)
	{
		out_password_error = string.Empty;
		out_username_error = string.Empty;
		out_repeat_error = string.Empty;
		// All three inputs empty gives false with no message set.
		if (string.IsNullOrEmpty(uName) && string.IsNullOrEmpty(password) && string.IsNullOrEmpty(confirmation))
		{
			return false;
		}
		// Rules are checked in order and only the first failure sets a message. A whitespace-only
		// password gets the length message, and passwords must be at least 8 characters.
		if (checkForUsername && string.IsNullOrWhiteSpace(uName))
		{
			out_username_error = LocalizationLookup.USERFORM_ERROR_INVALID_USER_NAME_INPUT;
		}
		else if (string.IsNullOrWhiteSpace(password))
		{
			out_password_error = LocalizationLookup.USERFORM_ERROR_PASSWORD_LENGTH_TOO_SHORT;
		}
		else if (password.Length < 8)
		{
			out_password_error = LocalizationLookup.USERFORM_ERROR_PASSWORD_LENGTH_TOO_SHORT;
		}
		else if (confirmation != password)
		{
			out_repeat_error = LocalizationLookup.USERFORM_ERROR_NO_MATCH;
		}
		else
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Basic validation for a email address
	/// </summary>
	public static bool IsValidEmail(string text)
	{
		// Null or empty counts as valid, so an optional field passes.
		if (string.IsNullOrEmpty(text))
		{
			return true;
		}
		try
		{
			MailAddress mailAddress = new MailAddress(text);
			return mailAddress.Address == text;
		}
		catch
		{
		}
		return false;
	}

	/// <summary>The pages' name for IsValidEmail (DomainSettingsViewModel's admin e-mail).</summary>
	public static bool IsEmailValid(string text) => IsValidEmail(text);

	/// <summary>The pages' name for AreValidEmails: a notification field holds addresses separated by ';'.</summary>
	public static bool IsValidNotificationEmail(string notificationMail) => AreValidEmails(notificationMail);

	public static bool AreValidEmails(string notificationMail)
	{
		// A trailing ';' produces an empty segment, which IsValidEmail accepts.
		string[] array = notificationMail.Split(';');
		foreach (string text in array)
		{
			if (!IsValidEmail(text))
			{
				return false;
			}
		}
		return true;
	}
}
