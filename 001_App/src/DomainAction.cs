/// <summary>
/// The status of the domain's Ubiquity licence (LicenseSettings.UbiquityLicenseStatus, from the server's
/// domain info). NoStatus, UbiquityX and UbiquityPlus count as licensed (AccessEntry).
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
