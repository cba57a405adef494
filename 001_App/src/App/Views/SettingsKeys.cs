namespace App.Views
{
    /// <summary>
    /// Settings keys of the start. The silent-mode flag's value 0 lets the start check for a running
    /// instance.
    /// </summary>
    internal static class CheckSettingsStrings
    {
        public static string UseSilentMode => StringResources.inz(-2001912901);
    }

    /// <summary>
    /// The machine GUID that the start writes to the log; with no value stored the log gets an empty
    /// GUID.
    /// </summary>
    internal static class SettingsString
    {
        public const string WireLessGUIDKey = "WireLessGUID";
        public const string WireLessGUIDDefault = "";
    }
}
