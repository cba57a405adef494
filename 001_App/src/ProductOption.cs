/*
 * Pairs an AuditActionType value with a display name; the constructor sets both, the properties
 * stay writable, and neither value is checked.
 */
using App.Views;

internal sealed class ProductOption
{
    private AuditActionType type;

    private string displayName;

    public AuditActionType Type
    {
        get
        {
            return this.type;
        }
        set
        {
            this.type = value;
        }
    }

    public string DisplayName
    {
        get
        {
            return this.displayName;
        }
        set
        {
            this.displayName = value;
        }
    }

    public ProductOption(AuditActionType type, string displayName)
    {
        this.Type = type;
        this.DisplayName = displayName;
    }
}
