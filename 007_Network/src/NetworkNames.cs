// The names this program's files give to classes that are built under another name, each the one file the
// Control Center builds too (compiled by Link): the settings store (003's SettingsStore, which holds the keys
// the Control Center reads), the logger (005's Logger), the folder of local files where the Control Center
// takes its CA certificates from (001's LocalStore), the command (003's RelayCommand), the holder of the UI
// dispatcher (003's StartupApplication), the string resources (002's AppResources), the proxy types
// (006's App.Network.ProxyType, the numbers the Control Center reads under "ProxyType") and the message
// dialog's buttons, icons and answers (001's ButtonSet, ImageKind and ModalResult).
global using yo = SettingsStore;
global using EnvironmentInfo = SettingsStore;
global using ho = Logger;
global using ke = LocalStore;
global using tc = ImportService;
global using ij = RelayCommand;
global using DispatcherHelper = StartupApplication;
global using loc = LocalizationResources.AppResources;
global using ProxyScheme = App.Network.ProxyType;
global using DialogButtons = App.Views.ButtonSet;
global using DialogStyle = App.Views.ImageKind;
global using DialogResultCode = App.Views.ModalResult;

// The hidden-string accessor of this program's files; it forwards to the one decoder, StringDecoder.DecodeString.
internal static partial class StringDecoder
{
    internal static string eai(int id) => DecodeString(id);
}
