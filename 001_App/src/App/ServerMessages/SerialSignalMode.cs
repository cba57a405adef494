/*
 * Serial signal modes coded 0 to 2; DataOnly is 0x00 and therefore the default value.
 */
namespace App.ServerMessages {
 internal enum SerialSignalMode {
  DataOnly = 0x00,
  DataPortConfigCtrlSignals = 0x01,
  DataPortConfig = 0x02
 }
}
