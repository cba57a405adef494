/*
 * Serial data modes; DataOnly is zero, so it is the default.
 */
namespace App.Device
{
    internal enum SerialDataMode
    {
        DataOnly = 0,
        DataPortConfigCtrlSignals = 1,
        DataPortConfig = 2,
    }
}
