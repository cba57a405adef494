/*
 * Identifies license warning items, covering demo, expired, expiring and grace-period cases, some
 * combining two license kinds.
 */
namespace ControlCenter
{
  /// <summary>
  /// Backed by uint, so every id is an unsigned 32-bit value.
  /// </summary>
  internal enum ItemVisibilityId : uint
  {
    DomainLicenseCloudDemoWarning = 0,
    DomainLicenseCloudExpiredWarning = 1,
    DomainLicenseUbiquityDemoWarning = 2,
    DomainLicenseUbiquityDemoCloudDemoWarning = 3,
    DomainLicenseUbiquityExpiredWarning = 4,
    DomainLicenseUbiquityExpiredCloudExpiredWarning = 5,
    DomainLicenseUbiquityExpiringWarning = 6,
    DomainLicenseUbiquityGracePeriodWarning = 7,
  }
}
