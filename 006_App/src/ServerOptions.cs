using App.Network;

/// <summary>
/// The proxy that the token request goes through, as ServerOptionsProvider reads it from the settings.
/// </summary>
internal sealed class ServerOptions
{
    private ProxyType proxyType;
    private string proxyHost;
    private int proxyPort;
    private string proxyUser;
    private string proxyPassword;

    public ProxyType GetProxyType() => proxyType;

    public void SetProxyType(ProxyType value) => proxyType = value;

    public string GetProxyHost() => proxyHost;

    public void SetProxyHost(string value) => proxyHost = value;

    public int GetProxyPort() => proxyPort;

    public void SetProxyPort(int value) => proxyPort = value;

    public string GetProxyUser() => proxyUser;

    public void SetProxyUser(string value) => proxyUser = value;

    public string GetProxyPassword() => proxyPassword;

    public void SetProxyPassword(string value) => proxyPassword = value;
}
