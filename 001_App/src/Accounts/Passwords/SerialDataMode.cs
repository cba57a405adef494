/*
 * Three modes numbered zero to two; DataOnly is the default value.
 */
namespace Accounts.Passwords
{
    enum SerialDataMode
    {
        DataOnly,
        DataPortConfigCtrlSignals,
        DataPortConfig
    }
}
