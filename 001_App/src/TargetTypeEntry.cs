using App.Views;

/// <summary>
/// Pairs a log target type with the text shown for it, as ProductOption does for an action and
/// LicenseOption for a result.
/// </summary>
internal sealed class TargetTypeEntry
{
    public AuditTargetType Type { get; set; }

    public string DisplayName { get; set; }

    public TargetTypeEntry(AuditTargetType type, string displayName)
    {
        this.Type = type;
        this.DisplayName = displayName;
    }
}
