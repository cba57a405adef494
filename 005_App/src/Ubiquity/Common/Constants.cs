/*
 * Shared limits: maximum lengths for domain, password and directory item names, plus email
 * validation minutes.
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
