// The names the Control Center's files give to classes that are built under another name: the settings
// store (003's SettingsStore, called AppSettings and AppConfig) and the holder of the UI dispatcher,
// the install folder and the instance key (003's StartupApplication, called AppDispatcher and DispatcherProvider).
global using AppSettings = SettingsStore;
global using AppConfig = SettingsStore;
global using AppDispatcher = StartupApplication;
global using DispatcherProvider = StartupApplication;
// The server hub, App.Firewall.ServerManager: MainWindow creates it as DeviceManager, and MainView,
// AccountViewModel and DomainSettingsViewModel take it as DomainManager.
global using DeviceManager = App.Firewall.ServerManager;
global using DomainManager = App.Firewall.ServerManager;
// The application, App.Views.ShellApplication, and its main window, App.Views.MainWindow, under the names
// older files give them.
global using ControlCenterView = App.Views.MainWindow;
global using MainApplication = App.Views.ShellApplication;
// The domain's properties the hub holds (CurrentDomainProperties) are 001's LicenseSettings, and the licence
// records they load are the SDK's LicenseData.
global using DomainProperties = LicenseSettings;
global using LicenseRecord = LicenseData;
