/*
 * Declares two internal enums with explicit numeric values: license warning ids held as uint, and
 * the VPN transport protocol held as int.
 */
namespace ControlCenter
{
    internal enum ItemVisibilityId : uint
    {
        /// <summary>
        /// The values are sequential ids, not bit flags; for example, 3 is not made from the values
        /// of its two parts (2 and 0).
        /// </summary>
        DomainLicenseCloudDemoWarning = 0u,
        DomainLicenseCloudExpiredWarning = 1u,
        DomainLicenseUbiquityDemoWarning = 2u,
        DomainLicenseUbiquityDemoCloudDemoWarning = 3u,
        DomainLicenseUbiquityExpiredWarning = 4u,
        DomainLicenseUbiquityExpiredCloudExpiredWarning = 5u,
        DomainLicenseUbiquityExpiringWarning = 6u,
        DomainLicenseUbiquityGracePeriodWarning = 7u,
    }

    internal enum VPNTransportProtocolEnum : int
    {
        /// <summary>
        /// Because TCP is 0, a default or uninitialized VPNTransportProtocolEnum value reads as
        /// TCP.
        /// </summary>
        TCP = 0,
        UDP = 1,
    }
}
