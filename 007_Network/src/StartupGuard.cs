using System;

namespace App.Network
{
    /// <summary>What the single-instance check asks of the application: to bring its window to the front.</summary>
    internal interface IStartupHook
    {
        void ActivateMainWindow();
    }

    /// <summary>
    /// The single-instance check of the start, through ApplicationLifecycle as the Control Center's start
    /// does it: the first start takes the key, and a later start then brings the first one's window to the
    /// front and ends.
    /// </summary>
    internal sealed class StartupGuard
    {
        private readonly IStartupHook hook;

        public StartupGuard(IStartupHook hook)
        {
            this.hook = hook;
        }

        /// <summary>
        /// True when this start goes on: no other start holds <paramref name="key"/> (the text of a GUID, the
        /// form of ApplicationLifecycle's keys). False when another does; that one is then brought forward.
        /// </summary>
        public bool __n60e1c4ab76636a5b55348400(string key)
        {
            if (ApplicationLifecycle.IsAnotherInstanceRunning(new Guid(key)))
            {
                return false;
            }
            ApplicationLifecycle.RegisterActivationHandler((sender, args) => hook.ActivateMainWindow());
            return true;
        }
    }
}
