/*
 * Serial flow control choice, coded 0 to 2: none, software XON/XOFF, or hardware.
 */
namespace App.ServerMessages {
 internal enum SerialFlowControl {
  None = 0x00,
  XonXoff = 0x01,
  Hardware = 0x02
 }
}
