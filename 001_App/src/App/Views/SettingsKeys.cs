namespace App.Views
{
    /// <summary>
    /// Settings keys of the start. The silent-mode flag, whose value 0 lets the start check for a
    /// running instance, is the hidden key that the older start (App/g.i.cs) reads for the same check.
    /// </summary>
    internal static class CheckSettingsStrings
    {
        public static string UseSilentMode => StringResources.inz(-2001912901);
    }

    /// <summary>
    /// The machine GUID that the start writes to the log. No other file names this key, so it is written
    /// plainly from the member's name, as this pass writes its other keys ("DeviceWindowTop",
    /// "CleaningClientOccupiedPrivatePorts"); with no value stored the log gets an empty GUID.
    /// </summary>
    internal static class SettingsString
    {
        public const string WireLessGUIDKey = "WireLessGUID";
        public const string WireLessGUIDDefault = "";
    }
}
