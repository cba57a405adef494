/*
 * Flow control options: None as the zero default, XON/XOFF software flow, or hardware.
 */
namespace App.Device
{
    internal enum FlowControl
    {
        None = 0,
        XonXoffFlow = 1,
        Hardware = 2,
    }
}
