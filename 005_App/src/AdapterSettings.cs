/*
 * Holds a SettingsScope value and a display name string. The constructor sets both, and plain
 * setters can replace them later with any value, including null.
 */
using App;

internal sealed class AdapterSettings
{
    private SettingsScope ipAssignmentMode;
    private string displayName;

    public AdapterSettings(SettingsScope mode, string name)
    {
        IPAssignmentMode = mode;
        DisplayName = name;
    }

    public SettingsScope IPAssignmentMode
    {
        get
        {
            return ipAssignmentMode;
        }
        set
        {
            ipAssignmentMode = value;
        }
    }

    public string DisplayName
    {
        get
        {
            return displayName;
        }
        set
        {
            displayName = value;
        }
    }
}
