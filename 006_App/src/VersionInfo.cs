using ZENSATIA.Common;

internal sealed class VersionInfo
{
  public static readonly ZENSATIAVersion MinimumVersion = ZENSATIAVersion.Parse("1.0.2.0460");
  public static readonly ZENSATIAVersion MaximumVersion = ZENSATIAVersion.Parse("1.0.4.0000");
}
