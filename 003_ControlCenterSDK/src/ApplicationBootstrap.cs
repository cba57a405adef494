using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>Start-up checks of the SDK: one running instance per component.</summary>
internal static class ApplicationBootstrap
{
    /// <summary>Mutexes this process holds, kept alive until the process ends.</summary>
    private static readonly Dictionary<Guid, Mutex> heldMutexes = new Dictionary<Guid, Mutex>();

    /// <summary>
    /// Tries to take the single-instance mutex named after <paramref name="componentGuid"/>. As its
    /// caller SdkInitializer reads it, the result says whether the acquire was refused: true when
    /// another instance (or an earlier acquire in this process) already holds it, false when this call
    /// took it.
    /// </summary>
    public static bool TryAcquireSingleInstance(Guid componentGuid)
    {
        lock (heldMutexes)
        {
            if (heldMutexes.ContainsKey(componentGuid))
            {
                return true;
            }
            Mutex mutex = new Mutex(true, componentGuid.ToString("B"), out bool createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return true;
            }
            heldMutexes.Add(componentGuid, mutex);
            return false;
        }
    }
}
