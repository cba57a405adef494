/*
 * Holds compile-time limits: maximum lengths of 60, 32 and 90, and a 60-minute email validation
 * period.
 */
namespace Ubiquity.Common
{
    internal class Constants
    {
        public const int DomainNameMaxLength = 60;
        public const int PasswordMaxLength = 32;
        public const int DirectoryItemNameMaxLength = 90;
        public const int EmailValidationTimePeriodMinutes = 60;
    }
}
