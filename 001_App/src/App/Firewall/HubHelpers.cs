using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using LocalizationResources;

// Small helpers the server hub (App.Firewall.ServerManager) calls.

/// <summary>
/// The server port and mode given to the program from outside: zero means not given.
/// ServerManager.ApplyRegistrySettings stores a given value in the settings.
/// </summary>
internal static class ProxyEnvironment
{
    public static int cxb;

    public static AuthMode cwy;
}

/// <summary>
/// The central servers besides the two default ones (ConnectServer1/2): the hub treats a configured server
/// that is none of them as private, and the test ones as test servers. The addresses are resources of 002.
/// </summary>
internal static class RemoteServers
{
    public static string PilotServer => AppResources.PilotServer;

    public static string OptServer => AppResources.OptServer;

    public static string TestServer => AppResources.TestServer;

    public static string TestWebUrl => AppResources.TestWebUrl;
}

/// <summary>The texts the hub puts in front of, or shows for, a server error.</summary>
internal static class ErrorFormatter
{
    /// <summary>The product's name, which the version messages start with.</summary>
    public static string GetText()
    {
        return AppResources.ProductName;
    }

    /// <summary>Where the user gets support: the product's web address.</summary>
    public static string GetDetails()
    {
        return AppResources.ProductWeb;
    }
}

/// <summary>
/// What an uploaded error log says about where it was written: the machine's name, the OS version, the
/// program's version and the program file.
/// </summary>
internal static class LogFileReader
{
    /// <summary>The program file the log belongs to: its name, file version and date.</summary>
    internal sealed class ReportFile
    {
        public string gie;
        public string gig;
        public DateTime gii;
    }

    public static string ghr()
    {
        return Environment.MachineName;
    }

    public static string ghu()
    {
        return Environment.OSVersion.VersionString;
    }

    public static string ghv()
    {
        return Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    public static ReportFile ghm()
    {
        string path = Assembly.GetExecutingAssembly().Location;
        return new ReportFile
        {
            gie = Path.GetFileName(path),
            gig = FileVersionInfo.GetVersionInfo(path).FileVersion,
            gii = File.GetLastWriteTime(path)
        };
    }
}

/// <summary>Which licences, when removed from a device, leave it without a licence type.</summary>
internal static class LicenseTypeHelper
{
    /// <summary>The software licences: the ones that make a device licensed (RemoteDevice.HasSoftwareLicense counts them).</summary>
    public static bool ReleasesDevice(LicenseKind kind)
    {
        return kind == LicenseKind.SoftwarePremium || kind == LicenseKind.SoftwareStandard;
    }
}

/// <summary>The panels of the main window the hub switches to: pages of its main menu (MainWindow.ShowPanel).</summary>
internal static class PanelKind
{
    public enum DeviceGroup
    {
        Home,
        Reports,
    }
}

/// <summary>The text the directory tree shows when the domain has no products.</summary>
internal static class ProductsTreeViewResources
{
    public static string msgNoProduct => AppResources.msgNoProduct;
}

/// <summary>
/// The texts the main window shows for the hub's sign-in check (ServerManager.ShowLoginResult): two hidden
/// strings, for an accepted and a refused sign-in.
/// </summary>
internal static class One_EULA
{
    public static string ACCEPTED => StringTable.Get(-1248954921);

    public static string ERR => StringTable.Get(-1248955087);
}

/// <summary>
/// The server hub's hidden-string accessor; it forwards to the one decoder, StringDecoder.DecodeString. It
/// stands here rather than in HiddenStrings.cs, which the router configurator links and which has a
/// Resources2 of its own (006_App/src/Resources2.cs).
/// </summary>
internal static class Resources2
{
    public static string GetString(int id) => StringDecoder.DecodeString(id);

    public static string ehy(int id) => StringDecoder.DecodeString(id);
}
