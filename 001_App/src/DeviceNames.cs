// The device record RemoteDevice (DeviceDetails) and what it rests on, under the names its file and the
// device node give them. It talks to the server through the hub's protocol client (DeviceConnection). The
// device node hands it four records, each under two names: the list record (DeviceRecord2, the node's
// SynchronizeDeviceInfo, as the hub decodes the computer details reply), the status (DeviceStatusRecord, the
// node's ku: the join reply JoinDomainResponse, RecordNames.cs), the directory entry of a folder's load
// (CatalogEntry2, the node's DeviceRecord) and the full record (DeviceFullDetails, the node's Router: 003's
// DeviceConfiguration). Its licences are 003's
// LicenseInfo (the node's LicenseGroup), its OS name 005's WindowsVersion (OsVersionInfo).
global using DeviceConnection = ProtocolClient;
global using DeviceRecord2 = SynchronizeDeviceInfo;
global using DeviceStatusRecord = JoinDomainResponse;
global using CatalogEntry2 = DeviceRecord;
global using DeviceFullDetails = DeviceConfiguration;
global using Router = DeviceConfiguration;
global using LicenseGroup = LicenseInfo;
global using OsVersionInfo = WindowsVersion;
