/// <summary>
/// The string table the SDK helpers read their short texts from, each the plain text its name says.
/// </summary>
internal static partial class LocalizationLookup
{
    /// <summary>The marker that ends the address part of a ';'-separated entry.</summary>
    internal const char questionMark = '?';

    internal const string USERFORM_ERROR_INVALID_USER_NAME_INPUT = "Invalid user name.";

    internal const string USERFORM_ERROR_PASSWORD_LENGTH_TOO_SHORT = "The password is too short.";

    internal const string USERFORM_ERROR_NO_MATCH = "The passwords do not match.";

    internal const string CCSDK_MESSAGE_CRITICAL_PACKAGE_CONGESTION = "Critical package congestion.";
}
