/*
 * Three named values; None is zero and therefore the default.
 */
namespace Accounts.Passwords
{
    enum FlowControl
    {
        None,
        XonXoff,
        Hardware
    }
}
