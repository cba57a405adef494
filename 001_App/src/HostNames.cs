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
// A device's routing rule, App.Firewall.RoutingRule: the hub's rule updaters call it wr. The route that
// AdapterCommandClient hands the local network service is the SDK's RoutingRule struct, which the device
// window's VPN client calls Bibliography.
global using wr = App.Firewall.RoutingRule;
global using Bibliography = RoutingRule;
// A place found by address (LocationSearchControl, LocationPickerDialog): the device map's GeoLocation.
global using GeoPoint = GeoLocation;
