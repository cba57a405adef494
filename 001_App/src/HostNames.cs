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
// The base of the hub's tree items (DeviceLeaf, DeviceViewModel, UserEditor, FirewallRulesFolder): the hub
// holds its tree as DirectoryItems and its dispatcher and ClipboardItemViewModel take them as ClipboardItem.
global using ClipboardItem = DirectoryItem;
// The device window's pieces under the names other passes give them: its full-screen window
// (CommandPlayerWindow), its device session (the hub's ChatDevice, the older DeviceInfo2), the device's
// record (DeviceDetails, which the device tree calls DeviceInfo) and the VPN adapter's address mode
// (NetworkInterfaceOption's AssignmentMode).
global using RemoteDisplayWindow = App.Views.CommandPlayerWindow;
global using ChatDevice = DeviceModel;
global using DeviceInfo2 = DeviceModel;
global using DeviceDetails = DeviceInfo;
global using AssignmentMode = App.Views.IpAssignmentMode;
global using DialogHelper = App.Views.MainWindow;
