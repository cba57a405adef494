/*
 * Names eight licence warning items as uint values 0 to 7, numbered implicitly in declaration
 * order, so inserting a member shifts later ones.
 */
using System.Windows;

namespace ControlCenter
{
    internal enum ItemVisibilityId : uint
    {
        DomainLicenseCloudDemoWarning,
        DomainLicenseCloudExpiredWarning,
        DomainLicenseUbiquityDemoWarning,
        DomainLicenseUbiquityDemoCloudDemoWarning,
        DomainLicenseUbiquityExpiredWarning,
        DomainLicenseUbiquityExpiredCloudExpiredWarning,
        DomainLicenseUbiquityExpiringWarning,
        DomainLicenseUbiquityGracePeriodWarning
    }
}
