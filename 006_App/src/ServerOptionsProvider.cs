using System;

using App.Network;

internal sealed class ServerOptionsProvider : IValueResolver
{
  public ServerOptions Resolve()
  {
    var sValue = new ServerOptions();
    sValue.SetProxyType((ProxyType)AppConfig.GetInstance().GetInt("OCXRequestMethod1", 1));
    sValue.SetProxyHost(AppConfig.GetInstance().GetString("OCXProxyName1", String.Empty));
    sValue.SetProxyPort(AppConfig.GetInstance().GetInt("OCXProxyPort1", 80));
    sValue.SetProxyUser(AppConfig.GetInstance().GetString("OCXProxyUser1", String.Empty));
    sValue.SetProxyPassword(AppConfig.GetInstance().GetString("OCXProxyPassword1", String.Empty));

    if (sValue.GetProxyPort() == 0) sValue.SetProxyPort(80);

    return sValue;
  }
}
