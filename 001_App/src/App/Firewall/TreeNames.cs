// The directory tree that the server hub (App.Firewall.ServerManager) keeps and MainView shows, under the
// names its callers use. The node base is TreeNodeViewModel (the hub's DirectoryView) and the
// item base TreeItem (the hub's DirectoryItem, the Firewall items' ClipboardItem: HostNames.cs); the
// folder node is App.Views.FirewallFolder, which the hub and the Firewall items call FolderItem, and the
// user node App.Views.AccountTreeItem, which they call UserEditor. A device's location is LabeledPoint
// (GeoLocation), an allow/deny choice App.Views.AccessDecision (PolicyAction), the kind of a directory
// object App.Views.AuditTargetType (ObjectKind), the rights an account holds on a folder or a device
// App.Views.PermissionFlags (AccessPermissions), the user editor's checks PasswordValidator (Validation).
// A device's record (DeviceViewModel.DeviceInfo, the device window's DeviceDetails) is RemoteDevice.
global using DirectoryView = TreeNodeViewModel;
global using DirectoryItem = TreeItem;
global using FolderItem = App.Views.FirewallFolder;
global using UserEditor = App.Views.AccountTreeItem;
global using GeoLocation = LabeledPoint;
global using PolicyAction = App.Views.AccessDecision;
global using ObjectKind = App.Views.AuditTargetType;
global using AccessPermissions = App.Views.PermissionFlags;
global using Validation = PasswordValidator;
// The dialogs the nodes' commands open, under the names the Firewall items call them: the packet-filter
// rule editor is App.FilterRuleDialog (it loads a FirewallRule, reads the EtherType and IP protocol as
// MacAddressFormatter's, the second address's kind as IpAddressKind and the "any" bounds as DefaultValues),
// the update schedule App.Views.ScheduleDialog and the routing rule editor App.Views.NetworkSettingsDialog.
global using FirewallRuleDialog = App.FilterRuleDialog;
global using FilterRule = App.Firewall.FirewallRule;
global using EthernetTypes = MacAddressFormatter;
global using AddressType = IpAddressKind;
global using Defaults = DefaultValues;
global using UpdateConfigurationForm = App.Views.ScheduleDialog;
global using RoutingRuleForm = App.Views.NetworkSettingsDialog;
