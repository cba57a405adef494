/// <summary>The half of NetworkConfigurator that the source lacks: the name its command channel
/// opens and that prefixes its error messages.</summary>
internal sealed partial class NetworkConfigurator
{
    private readonly string m_strLanguageKey = nameof(NetworkConfigurator);
}
