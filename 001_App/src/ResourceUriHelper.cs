/*
 * Builds a resource URI for a named page part by joining two resource strings around this
 * assembly's simple name, which is computed once and cached.
 */
using System;

internal static class ResourceUriHelper
{
    private static string assemblyName;

    private static string GetAssemblyName()
    {
        if (assemblyName == null)
            assemblyName = typeof(ResourceUriHelper).Assembly.ToString().Split(new char[] { ',' })[0];
        return assemblyName;
    }

    public static Uri BuildResourceUri(string pagePartName)
    {
        return new Uri(ResourceStrings.GetString(739788573) + GetAssemblyName() + ResourceStrings.GetString(739788607) + pagePartName);
    }
}
