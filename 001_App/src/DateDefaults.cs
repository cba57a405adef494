using System;

/// <summary>
/// The date a licence record carries when it has no expiry (DomainLicense, LicenseSettings): the largest
/// date; DomainLicense takes a record's DateTime.MinValue as the same "no expiry".
/// </summary>
internal static class DateDefaults
{
  public static readonly DateTime Unset = DateTime.MaxValue;

  /// <summary>
  /// The date a device record (RemoteDevice) carries when it has none: what Serializer reads for an absent
  /// date (the hub compares the same dates with Serializer.EmptyTime). InvalidDate is the other end, which
  /// the device record shows as no date either.
  /// </summary>
  public static readonly DateTime NoDate = Serializer.EmptyTime;

  public static readonly DateTime InvalidDate = DateTime.MaxValue;
}
