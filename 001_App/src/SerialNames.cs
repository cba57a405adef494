// The serial bridge of a device session (App.Views.SerialPortConfig, DeviceModel.serialCtrl) and what it rests
// on, under the names other files give them. Its states and 003's EncapsulationModes name it without its
// namespace. Its base SerialPortBase is 005's SerialDeviceBase, whose IsVersion2 asks for it as
// ExplorerController; the bridge's state is SerialState (005: SerialConnectionState) and its setup error
// SerialErrorCode (SerialPortConfig: StartupStatus). The encapsulation options (DataPortMapper, DataPortItem)
// are 003's EncapsulationModes and LabeledValue, and their mode (DataFlowMode) is the driver's EncapsulationMode.
// The record to the device tags a request or an answer with 003's SettingsField (AccountInfo); the SDK's
// ClientRole is the driver's ConnectionRole. The settings store is AudioDeviceSettings in 005, and the version
// constants (VersionCodes) are Limits in 001.
global using SerialPortConfig = App.Views.SerialPortConfig;
global using SerialPortBase = SerialDeviceBase;
global using ExplorerController = App.Views.SerialPortConfig;
global using SerialConnectionState = SerialState;
global using StartupStatus = SerialErrorCode;
global using DataPortMapper = EncapsulationModes;
global using DataPortItem = LabeledValue;
global using DataFlowMode = EncapsulationMode;
global using AccountInfo = SettingsField;
global using ClientRole = ConnectionRole;
global using AudioDeviceSettings = SettingsStore;
global using Limits = VersionCodes;
