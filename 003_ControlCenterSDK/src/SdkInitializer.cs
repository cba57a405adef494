/*
 * Provides one lazily created shared instance that runs SDK start-up once. Start-up registers the
 * assembly resolver, throws if the install check fails or another instance is running, writes a
 * log banner, and starts the dispatcher thread. One lock object guards both instance creation and
 * Initialize, so concurrent callers run the steps at most once.
 */
using System;
using System.Reflection;

internal sealed class SdkInitializer
{
    private bool mInitialized;
    /// <summary>
    /// volatile makes the unlocked first null check in GetInstance see the instance written under
    /// the lock.
    /// </summary>
    private static volatile SdkInitializer sInstance = null;
    private static object sLock = new object();

    public static SdkInitializer GetInstance()
    {
        if (sInstance == null)
        {
            lock (sLock)
            {
                if (sInstance == null)
                {
                    sInstance = new SdkInitializer();
                }
            }
        }
        return sInstance;
    }

    public bool IsInitialized()
    {
        return this.mInitialized;
    }

    public void Initialize()
    {
        lock (sLock)
        {
            if (this.mInitialized)
            {
                return;
            }

            StartupApplication.RegisterAssemblyResolver();
            if (!StartupApplication.AreFilesInstalled())
            {
                throw new ControlCenterSDK.SDKException(StringDecoder.DecodeString(1400937858));
            }
            if (ApplicationLifecycle.IsAnotherInstanceRunning(StartupApplication.ComponentGuid))
            {
                throw new ControlCenterSDK.SDKException(StringDecoder.DecodeString(1400937956));
            }
            this.WriteStartupLog();
            StartupApplication.StartDispatcherThread();
            // Set only after every step succeeds, so a thrown SDKException leaves the flag false
            // and a later call repeats the steps.
            this.mInitialized = true;
        }
    }

    private void WriteStartupLog()
    {
        Logger.Initialize(SettingsStore.GetInstance().GetDataFolder(), StringDecoder.DecodeString(1400937790));
        Version version = Assembly.GetExecutingAssembly().GetName().Version;
        // Only Major, Minor and Build go into the version text; Revision is left out.
        string versionText = string.Format(StringDecoder.DecodeString(1400937745), version.Major, version.Minor, version.Build);
        Logger.Info(StringDecoder.DecodeString(1400937735));
        Logger.Info(StringDecoder.DecodeString(1400937837) + versionText + StringDecoder.DecodeString(1400937800));
        Logger.Info(StringDecoder.DecodeString(1400937735));
    }
}
