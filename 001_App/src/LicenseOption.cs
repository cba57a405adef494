/*
 * Pairs an AuditResult value with a display string, both held in plain get/set properties that
 * raise no change notification and do no validation.
 */
using App.Views;

internal sealed class LicenseOption
{
  private string displayName;
  private AuditResult type;

  public LicenseOption(AuditResult type, string displayName)
  {
    this.Type = type;
    this.DisplayName = displayName;
  }

  public AuditResult Type
  {
    get => this.type;
    set => this.type = value;
  }

  public string DisplayName
  {
    get => this.displayName;
    set => this.displayName = value;
  }
}
