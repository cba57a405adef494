/*
 * Holds one cached payload with its key and an expiry time, and answers expiry questions about it.
 * A DateTime.MinValue expiry given to the constructor is replaced by DateValues.ayl, which
 * HasExpiry treats as meaning no expiry.
 */
using System;

internal sealed class CacheEntry
{
  private PayloadData payload;
  private string key;
  private DateTime expiry;

  public CacheEntry(PayloadData payload, string key, DateTime expiry)
  {
    this.SetPayload(payload);
    this.SetKey(key);
    this.SetExpiry(expiry == DateTime.MinValue ? DateValues.ayl : expiry);
  }

  public CacheEntry(EntrySource source)
    : this(source.evr, source.evs, source.evu)
  {
  }

  public string SerializePayload()
  {
    return LicenseBoxRules.csx(this.GetPayload());
  }

  public bool HasExpiry()
  {
    return this.GetExpiry() != DateValues.ayl;
  }

  public int GetDaysRemaining()
  {
    // Counts whole days from today's UTC midnight to the expiry, truncated toward zero. An expiry
    // 36 hours after that midnight gives 1.5, so 1, while one 12 hours before it gives -0.5, so 0.
    return (int) this.GetExpiry().Subtract(DateTime.UtcNow.Date).TotalDays;
  }

  public bool IsExpired()
  {
    return this.HasExpiry() && (int) this.GetExpiry().Subtract(DateTime.Now).TotalSeconds <= 0;
  }

  public bool IsPayloadValid()
  {
    return LicenseBoxRules.ctw(this.GetPayload());
  }

  public bool ExpiresToday()
  {
    return this.GetDaysRemaining() == 0;
  }

  public PayloadData GetPayload() => this.payload;

  public void SetPayload(PayloadData value) => this.payload = value;

  public string GetKey() => this.key;

  public void SetKey(string value) => this.key = value;

  public DateTime GetExpiry() => this.expiry;

  public void SetExpiry(DateTime value) => this.expiry = value;
}
