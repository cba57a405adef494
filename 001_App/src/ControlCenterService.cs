using System;
using ControlCenter;

/// <summary>
/// Which notices of the Control Center the user hid (the domain licence warnings, by ItemVisibilityId):
/// LicenseSettings asks whether one is visible and hears when that changes, and the hub's hide command
/// hides one. A hidden item stays hidden across runs (the settings store keeps it).
/// </summary>
internal sealed class ControlCenterService
{
    private static readonly ControlCenterService instance = new ControlCenterService();

    private EventHandler itemVisibilityChanged;

    public static ControlCenterService GetInstance()
    {
        return instance;
    }

    public void AddItemVisibilityChangedHandler(EventHandler handler)
    {
        itemVisibilityChanged += handler;
    }

    public bool IsItemVisible(ItemVisibilityId id)
    {
        return AppConfig.GetInstance().GetInt(SettingKey(id), 1) != 0;
    }

    public void HideItem(ItemVisibilityId id)
    {
        AppConfig.GetInstance().SetValue(SettingKey(id), "0");
        AppConfig.GetInstance().Save();
        EventHandler handler = itemVisibilityChanged;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    private static string SettingKey(ItemVisibilityId id)
    {
        return "ItemVisibility" + ((uint)id).ToString();
    }
}
