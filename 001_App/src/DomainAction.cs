/// <summary>
/// The status of the domain's Ubiquity licence (LicenseSettings.UbiquityLicenseStatus, from the server's
/// domain info). NoStatus, UbiquityX and UbiquityPlus count as licensed (AccessEntry). The code shows no
/// values, so they follow the order in which its callers name them.
/// </summary>
internal enum DomainAction
{
    Old,
    Lite,
    Service,
    Expired,
    Demo,
    NoStatus,
    UbiquityX,
    UbiquityPlus,
}
