using System.IO;

/// <summary>
/// The folder of the program's local files: the CA certificates that the native HTTP calls are given
/// (AuthFlow) and the registration file sent to a router (RouterConfigurationViewModel,
/// XmlDocumentBuilder). It is the "crt" folder inside the program's data folder.
/// </summary>
internal sealed class LocalStore
{
    private static readonly object sync = new object();
    private static LocalStore instance;

    private readonly string folder;

    private LocalStore(string folder)
    {
        this.folder = folder;
    }

    public static LocalStore GetInstance()
    {
        lock (sync)
        {
            if (instance == null)
            {
                instance = new LocalStore(Path.Combine(SettingsStore.GetInstance().GetDataFolder(), "crt"));
            }
            return instance;
        }
    }

    public string GetFolderPath()
    {
        return this.folder;
    }

    /// <summary>Creates the folder when it is missing, so that the files put there and read from it have a place.</summary>
    public void EnsureLoaded()
    {
        if (!Directory.Exists(this.folder))
        {
            Directory.CreateDirectory(this.folder);
        }
    }

    // The names the proxy settings program calls (as ke), which puts the imported CA certificate here.
    public static LocalStore bop() => GetInstance();
    public string bos() => GetFolderPath();
    public void box() => EnsureLoaded();
    public static LocalStore Instance => GetInstance();
    public string GetDataDirectory() => GetFolderPath();
    public void ReloadConfiguration() => EnsureLoaded();
}
