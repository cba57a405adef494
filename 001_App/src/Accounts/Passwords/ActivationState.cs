/*
 * Three states with implicit values zero to two; Deactivated is the default.
 */
namespace Accounts.Passwords
{
    enum ActivationState
    {
        Deactivated,
        ToBeActivated,
        Activated
    }
}
