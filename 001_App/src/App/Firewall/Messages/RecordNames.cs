// The names the server hub's files give to classes declared under another name: the SDK's time
// with its offset (OffsetTimestamp), the SDK's reader of Ethernet frames, whose nested EtherType and IP
// protocol enums the hub's packet-filter rules use (EthernetFrameType), a folder's or a device's
// permission entry (PermissionEntry: AccessEntry) and its rights
// (DomainBranchPermissions, App.Views.PermissionFlags), and the directory's drag handler (ConnectionLog,
// which the hub serves as DirectoryDragHandler), and the device update DeviceViewModel.ApplyDeviceUpdate
// takes (ku), which is the join reply whose handler hands it there (JoinDomainResponse).
global using OffsetTimestamp = TimeWithOffset;
global using EthernetFrameType = MacAddressFormatter;
global using PermissionEntry = AccessEntry;
global using DomainBranchPermissions = App.Views.PermissionFlags;
// The hub calls those rights ConnectionFlags where it sends them (SetBranchPermissions, a new entry's empty
// masks in SendDisplayRectangle), and an allow/deny decision DisplayFlags (a folder's default firewall
// action in SendAccessRights, an association's action in SendRemoteOptions and SendDisplayOptions).
global using ConnectionFlags = App.Views.PermissionFlags;
global using DisplayFlags = App.Views.AccessDecision;
global using ConnectionLog = FolderDragDropHandler;
global using ku = JoinDomainResponse;
