/*
 * Activation stages with explicit values 0 to 2, with ToBeActivated between Deactivated and
 * Activated.
 */
namespace App.Services {
    internal enum ActivationState {
        Deactivated = 0,
        ToBeActivated = 1,
        Activated = 2
    }
}
