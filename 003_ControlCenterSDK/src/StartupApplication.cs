/*
 * Sets up the process hosting the Control Center SDK: it finds the install folder from the
 * registry, checks that the required files are there, and runs a WPF dispatcher on its own thread.
 * StartDispatcherThread first adds the install folder to PATH and registers a resolver that loads
 * missing assemblies from that folder. It then starts an STA thread and blocks until that thread
 * has published its dispatcher. Callers read the shared dispatcher and the cached install path
 * through the static accessors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using ControlCenterSDK;
using LocalizationResources;
using Microsoft.Win32;

internal sealed class StartupApplication : System.Windows.Application
{
    /// <summary>
    /// Stays null until the dispatcher thread, or a caller of SetDispatcher, stores a dispatcher.
    /// </summary>
    static Dispatcher appDispatcher = null;
    /// <summary>
    /// Caches the registry lookup; while the value is absent it stays null and each GetInstallPath
    /// call reads the registry again.
    /// </summary>
    static string localPath;

    static readonly Version version = GetProductVersion();
    /// <summary>
    /// Static initializers run in textual order, so version is already set here; both values come
    /// from the product major, minor and build parts.
    /// </summary>
    public static readonly uint VersionHash = VersionCodes.BuildVersionCode((uint)version.Major, (uint)version.Minor, (uint)version.Build);
    public static readonly string VersionTag = VersionCodes.FormatVersion((uint)version.Major, (uint)version.Minor, (uint)version.Build);
    public static readonly Guid ComponentGuid = new Guid("bf614b19-93d4-465a-ae25-2790b88e278b");

    static string[] componentsList = new string[]
    {
        "ControlCenter.exe",
        "SDK/SDKSupport/ControlCenterSDK.dll"
    };

    /// <summary>
    /// Returns false when there is no install path or any listed component is missing; relative
    /// entries are resolved against the install folder.
    /// </summary>
    public static bool AreFilesInstalled()
    {
        if (GetInstallPath() == null)
        {
            return false;
        }

        foreach (var component in componentsList)
        {
            if (!File.Exists(Path.Combine(GetInstallPath(), component)))
            {
                return false;
            }
        }

        return true;
    }

    private sealed class DispatcherThreadHost
    {
        public ManualResetEvent ReadyEvent;

        internal void RunDispatcher()
        {
            // The dispatcher is stored before the event is set, so a caller released by WaitOne
            // sees a non-null GetDispatcher.
            SetDispatcher(Dispatcher.CurrentDispatcher);
            ReadyEvent.Set();
            // Blocks this thread, processing work items until the dispatcher is shut down.
            Dispatcher.Run();
        }
    }

    public static void StartDispatcherThread()
    {
        var appHandle = new DispatcherThreadHost();
        // Each call appends the folder to PATH again and adds another resolve handler.
        SetupEnvironment();

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'ManualResetEvent' is unsupported on: 'ios', 'maccatalyst'
        appHandle.ReadyEvent = new ManualResetEvent(false);
#pragma warning restore CA1416

        var thread = new Thread(appHandle.RunDispatcher) { Name = "DispatcherSetUp", IsBackground = true };
        // WPF objects need an STA thread; IsBackground keeps this thread from holding the process
        // open.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();

        // Waits at most 30 seconds for RunDispatcher to signal.
        if (!appHandle.ReadyEvent.WaitOne(30000))
        {
            throw new SDKException("App thread start timeout expired");
        }
    }

    public static void RegisterAssemblyResolver()
    {
        AppDomain.CurrentDomain.AssemblyResolve += LoadEmbeddedAssembly;
    }

    public static Dispatcher GetDispatcher()
    {
        return appDispatcher;
    }

    public static void SetDispatcher(Dispatcher dispatcher)
    {
        appDispatcher = dispatcher;
    }

    // The names the Control Center's files call (as AppDispatcher): the UI dispatcher that MainWindow
    // hands over, the install folder, and the key of the one running instance.
    public static Dispatcher bnk() => GetDispatcher();
    public static Dispatcher Current() => GetDispatcher();
    public static Dispatcher Get() => GetDispatcher();
    public static Dispatcher hqa() => GetDispatcher();
    public static void bnl(Dispatcher dispatcher) => SetDispatcher(dispatcher);
    public static void bat(Dispatcher dispatcher) => SetDispatcher(dispatcher);
    public static string bnm() => GetInstallPath();
    public static Guid InstanceKey => ComponentGuid;

    public static string GetInstallPath()
    {
        if (localPath == null)
        {
            // Reads InstallPath under HKLM\SOFTWARE\<CompanyName>\<ProductName>\SDK; null results
            // when the key or value is absent.
            localPath = (string)Registry.GetValue(Path.Combine("HKEY_LOCAL_MACHINE\\SOFTWARE", LocalizationResources.AppResources.CompanyName, LocalizationResources.AppResources.ProductName, "SDK"), "InstallPath", null);

            if (localPath != null) // installed
            {
                // A stored value such as "...\SDK\" becomes "...\SDK", giving Path.Combine callers
                // a uniform form.
                localPath = localPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
        }

        return localPath;
    }

    static void SetupEnvironment()
    {
        SetupEnvironment(GetInstallPath());
        AppDomain.CurrentDomain.AssemblyResolve += LocalAssemblyResolveHandler;
    }

    static void SetupEnvironment(string installPath)
    {
        var environmentPath = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
        // Appended last, so folders already on PATH are searched before the install folder.
        environmentPath = environmentPath + ";" + installPath;

        Environment.SetEnvironmentVariable("PATH", environmentPath);
    }

    static Assembly LocalAssemblyResolveHandler(object sender, ResolveEventArgs args)
    {
        // Maps the requested simple name to "<name>.dll" in the install folder; returning null
        // lets other handlers try.
        var localPath = Path.Combine(GetInstallPath(), new AssemblyName(args.Name).Name + ".dll");
        if (!File.Exists(localPath))
        {
            return null;
        }
        return System.Reflection.Assembly.LoadFrom(localPath);
    }

    static Version GetProductVersion()
    {
        var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        return new Version(versionInfo.ProductMajorPart, versionInfo.ProductMinorPart, versionInfo.ProductBuildPart);
    }

    internal static Assembly LoadEmbeddedAssembly(object sender, ResolveEventArgs args)
    {
        string assemblyResourceName = "ControlCenterResources.dll";
        Assembly embeddedAssembly = Assembly.GetExecutingAssembly();

        // Any failure while reading or loading, including the missing-resource case, surfaces as
        // SDKException.
        try
        {
            using (Stream stream = embeddedAssembly.GetManifestResourceStream(assemblyResourceName))
            {
                if (stream == null)
                    throw new Exception(assemblyResourceName + " is not found in EmbeddedAssembly.");

                // The resource is copied into memory and loaded from bytes, not from a file path.
                byte[] buf = new byte[stream.Length];
                stream.Read(buf, 0, (int)stream.Length);
                return Assembly.Load(buf);
            }
        }
        catch
        {
            throw new SDKException("External dependency CANNOT be loaded: " + assemblyResourceName);
        }
    }
}
