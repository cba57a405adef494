using System.Reflection;

/// <summary>Facts about the running application. Other members live in the other partial halves.</summary>
internal static partial class AppInfo
{
    /// <summary>The running program's name and version, e.g. "ControlCenter 1.2.3.4".</summary>
    public static string GetInfo()
    {
        AssemblyName name = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
        return name.Name + " " + name.Version;
    }
}
