using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class StringResources
{
    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager(StringDecoder.eai(-1160710924), typeof(StringResources).Assembly);
        }
        return resourceManager;
    }

    internal static System.Globalization.CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(System.Globalization.CultureInfo culture)
    {
        resourceCulture = culture;
    }

    private static ResourceManager resourceManager;

    private static System.Globalization.CultureInfo resourceCulture;
}
