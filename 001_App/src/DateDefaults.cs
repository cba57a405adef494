using System;

/// <summary>
/// The date a licence record carries when it has no expiry (DomainLicense, LicenseSettings). 005's copy of
/// the domain settings calls it DateValues.MaxDate, so it is the largest date; DomainLicense takes a record's
/// DateTime.MinValue as the same "no expiry".
/// </summary>
internal static class DateDefaults
{
  public static readonly DateTime Unset = DateTime.MaxValue;
}
