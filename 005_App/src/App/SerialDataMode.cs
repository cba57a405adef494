/*
 * Selects whether only data is carried, or also port configuration and control signals.
 */
namespace App
{
  internal enum SerialDataMode
  {
    DataOnly = 0,
    DataPortConfigCtrlSignals = 1,
    DataPortConfig = 2,
  }
}
