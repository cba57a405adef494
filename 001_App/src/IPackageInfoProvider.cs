/// <summary>
/// Implementers supply package information as an IValueSource through GetPackageInfo.
/// </summary>
internal interface IPackageInfoProvider
{
    IValueSource GetPackageInfo();
}
