namespace LocalizationResources {
    /// <summary>
    ///   Looks up a string of AppResources by its name, for the callers that name their strings
    ///   (001's log export page).
    /// </summary>
    public static class ControlCenterResourceManager {
        public static string GetString(string name) {
            return AppResources.ResourceManager.GetString(name, AppResources.Culture);
        }
    }
}
