/*
 * Shared limits: three maximum lengths for names and passwords, plus an email validation period in
 * minutes.
 */
namespace Ubiquity.Common
{
    class Constants
    {
        public const int DomainNameMaxLength = 60;
        public const int PasswordMaxLength = 32;
        public const int DirectoryItemNameMaxLength = 90;
        public const int EmailValidationTimePeriodMinutes = 60;
    }
}
