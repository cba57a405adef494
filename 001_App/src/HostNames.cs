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
// other files give them.
global using ControlCenterView = App.Views.MainWindow;
global using MainApplication = App.Views.ShellApplication;
// The base of the hub's tree items (DeviceLeaf, DeviceViewModel, UserEditor, FirewallRulesFolder): the hub
// holds its tree as DirectoryItems and its dispatcher and ClipboardItemViewModel take them as ClipboardItem.
global using ClipboardItem = TreeItem;
// The device window's pieces under the names other files give them: its full-screen window
// (CommandPlayerWindow), its device session (the hub's ChatDevice, DeviceInfo2), the device's
// record (DeviceDetails, which the device tree calls DeviceInfo) and the VPN adapter's address mode
// (NetworkInterfaceOption's AssignmentMode).
global using RemoteDisplayWindow = App.Views.CommandPlayerWindow;
global using ChatDevice = DeviceModel;
global using DeviceInfo2 = DeviceModel;
global using DeviceDetails = RemoteDevice;
global using AssignmentMode = App.SettingsScope;
global using DialogHelper = App.Views.MainWindow;
// The server hub's protocol types under the names its files give them: the message kinds and command codes
// are the SDK's MessageType, a pipe command is the SDK's MessagePacket, the send options are RequestFlags,
// the protocol client is ProtocolClient, and the hub itself is also called ServerMessageHandler.
global using MessageKind = MessageType;
global using CommandCode = MessageType;
global using CommandMessage = MessagePacket;
global using SendOptions = RequestFlags;
global using ServerProtocolClient = ProtocolClient;
global using ServerConnection = ProtocolClient;
global using MessageEventArgs = MessageReceivedArgs;
global using ServerMessageHandler = App.Firewall.ServerManager;
global using ProxyKind = App.Views.ProxyType;
global using SessionKeyStore = System.Windows.Window;
// The "session" a remote-session request names (RequestRemoteSession, which keeps it under the device's GUID
// until the window opens) is the page the device window opens on.
global using SessionKey = App.Views.DeviceWindow.PageKind;
// The hub's UI dispatcher (003's StartupApplication) and its message readers (003's Serializer).
global using Dispatcher2 = StartupApplication;
global using UiDispatcher = StartupApplication;
global using MessageParser = Serializer;
global using MessageDecoder = Serializer;
// The kinds of directory object the tree's editor opens are the audit target types (the same list).
global using DirectoryObjectType = App.Views.AuditTargetType;
// The hub's certificate import (ServerManager.ImportConfigFile): the folder of local files and the import
// of the proxy settings program (007's ImportService, compiled here by Link).
global using Bootstrapper = LocalStore;
global using ConfigFileManager = ImportService;
// The hub compares device GUIDs with 003's ByteArrayComparer.
global using AddressHelper = ByteArrayComparer;
global using xf = ByteArrayComparer;
// The domain's properties the hub holds (CurrentDomainProperties) are 001's LicenseSettings, and the licence
// records they load are the SDK's LicenseData.
global using DomainProperties = LicenseSettings;
global using LicenseRecord = LicenseData;
// A device's routing rule, App.Firewall.RoutingRule: the hub's rule updaters call it wr. The route that
// AdapterCommandClient hands the local network service is the SDK's RoutingRule struct, which the device
// window's VPN client calls Bibliography.
global using wr = App.Firewall.RoutingRule;
global using Bibliography = RoutingRule;
// A place found by address (LocationSearchControl, LocationPickerDialog): the device map's GeoLocation.
global using GeoPoint = LabeledPoint;
// The serializer's marks as 005's records name them: a record ([Record]) and a field's place in it ([Order]).
global using RecordAttribute = BinaryContractAttribute;
global using OrderAttribute = FieldIdAttribute;
