using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// One running instance per key (the Control Center's start and the SDK's start-up use it), and the
/// signal with which a second start brings the first to the front. The key names a mutex, which tells a
/// second start that the first runs, and an event, which the second start sets and the first waits on;
/// both are named objects of the system, so this works across processes.
/// </summary>
internal static class ApplicationLifecycle
{
    private sealed class Instance
    {
        public Mutex Mutex;
        public EventWaitHandle Signal;
        public RegisteredWaitHandle Wait;
    }

    /// <summary>The keys this process holds, until Release.</summary>
    private static readonly Dictionary<Guid, Instance> held = new Dictionary<Guid, Instance>();

    /// <summary>The activation handlers, each with the context of the thread that registered it.</summary>
    private static readonly List<KeyValuePair<EventHandler, SynchronizationContext>> handlers = new List<KeyValuePair<EventHandler, SynchronizationContext>>();

    private static string MutexName(Guid key) => key.ToString("B");

    private static string SignalName(Guid key) => key.ToString("B") + ".Activate";

    /// <summary>
    /// True when another start (in any process, or an earlier call in this one) holds
    /// <paramref name="key"/>: that start is then signalled to come to the front. False when this call
    /// took the key; from then on a later start's signal reaches the activation handlers.
    /// </summary>
    public static bool IsAnotherInstanceRunning(Guid key)
    {
        lock (held)
        {
            // The event comes first, so a start that finds the mutex always finds the event too.
            EventWaitHandle signal = new EventWaitHandle(false, EventResetMode.AutoReset, SignalName(key));
            Mutex mutex = new Mutex(false, MutexName(key), out bool createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                signal.Set();
                signal.Dispose();
                return true;
            }
            Instance instance = new Instance { Mutex = mutex, Signal = signal };
            instance.Wait = ThreadPool.RegisterWaitForSingleObject(signal, (state, timedOut) => OnActivated(), null, Timeout.Infinite, false);
            held.Add(key, instance);
            return false;
        }
    }

    /// <summary>
    /// Adds a handler that runs when a later start signals this one. It runs in the synchronization
    /// context of the registering thread (the UI dispatcher when the application registers it), or on a
    /// pool thread when that thread has none.
    /// </summary>
    public static void RegisterActivationHandler(EventHandler handler)
    {
        lock (handlers)
        {
            handlers.Add(new KeyValuePair<EventHandler, SynchronizationContext>(handler, SynchronizationContext.Current));
        }
    }

    /// <summary>Gives up every key this process holds and drops the handlers; a later start finds none.</summary>
    public static void Release()
    {
        lock (held)
        {
            foreach (Instance instance in held.Values)
            {
                instance.Wait.Unregister(null);
                instance.Signal.Dispose();
                instance.Mutex.Dispose();
            }
            held.Clear();
        }
        lock (handlers)
        {
            handlers.Clear();
        }
    }

    private static void OnActivated()
    {
        KeyValuePair<EventHandler, SynchronizationContext>[] current;
        lock (handlers)
        {
            current = handlers.ToArray();
        }
        foreach (KeyValuePair<EventHandler, SynchronizationContext> entry in current)
        {
            EventHandler handler = entry.Key;
            if (entry.Value != null)
            {
                entry.Value.Post(state => handler(null, EventArgs.Empty), null);
            }
            else
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
}
