/*
 * NoValue -1 and All 0 come before Failure 1, Success 2 and Unauthorized 3.
 */
namespace Accounts.Passwords
{
    enum ResultStatus
    {
        NoValue = -1,
        All,
        Failure,
        Success,
        Unauthorized
    }
}
