namespace LegacyRouterConfigurator.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.6.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));

        public static Settings GetInstance() {
            return defaultInstance;
        }

        // The identity provider of the cloud sign-in (AuthContext): its address and this program's client id there.
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:5089/")]
        public string IdentityProviderUrl {
            get {
                return ((string)(this["IdentityProviderUrl"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LegacyRouterConfigurator")]
        public string ClientId {
            get {
                return ((string)(this["ClientId"]));
            }
        }
    }
}
