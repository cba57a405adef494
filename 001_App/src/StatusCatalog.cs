/*
 * Serves a fixed catalog of four entries, keyed by name and built on first use. GetDisplayName
 * maps an id and kind to a name, and GetCodeInfo maps a name to its id and kind.
 */
using System.Collections.Generic;
using System.Linq;

internal static class StatusCatalog
{
    static private Dictionary<string, CatalogEntry> _activityTypes;

    static void Load_Resources()
    {
        // Builds the dictionary only on the first call, and every public method calls this first.
        if (_activityTypes == null)
        {
            _activityTypes = new Dictionary<string, CatalogEntry>();

            CatalogEntry maximized = new CatalogEntry() { DisplayName = "Window_Maximized" };
            maximized.SetActivityId(502);
            maximized.SetContentType(EntryKind.TEXT_INFORMATION);
            _activityTypes.Add("Window_Maximized", maximized);

            CatalogEntry incrementHeight = new CatalogEntry() { DisplayName = "Window_Increment_Height" };
            incrementHeight.SetActivityId(10651);
            incrementHeight.SetContentType(EntryKind.TEXT_INFORMATION);
            _activityTypes.Add("Window_Increment_Height", incrementHeight);

            CatalogEntry decrementHeight = new CatalogEntry() { DisplayName = "Window_Decrement_Height" };
            decrementHeight.SetActivityId(12233);
            decrementHeight.SetContentType(EntryKind.TEXT_INFORMATION);
            _activityTypes.Add("Window_Decrement_Height", decrementHeight);

            CatalogEntry incrementWidth = new CatalogEntry() { DisplayName = "Window_Increment_Width" };
            incrementWidth.SetActivityId(1234);
            incrementWidth.SetContentType(EntryKind.LINK);
            _activityTypes.Add("Window_Increment_Width", incrementWidth);
        }
    }

    static public List<CatalogEntry> GetAll()
    {
        Load_Resources();
        return StatusCatalog._activityTypes.Values.ToList();
    }

    static public string GetDisplayName(int Id, EntryKind Target_Type)
    {
        Load_Resources();
        // Scans every entry, and both id and kind must match. (1234, LINK) gives
        // "Window_Increment_Width", while (1234, TEXT_INFORMATION) gives an empty string.
        CatalogEntry _mData = StatusCatalog._activityTypes.Values.Where(w => w.GetActivityId() == Id && w.GetContentType() == Target_Type).FirstOrDefault();
        if (_mData != null)
            return _mData.DisplayName;

        return string.Empty;
    }

    static public void GetCodeInfo(string Key, out int Target_Numerated_Id, out EntryKind Target_Type)
    {
        Load_Resources();
        CatalogEntry _mData = null;
        try
        {
            // An unknown or null key throws, and the catch lets the outputs fall through to 0 and
            // TEXT_INFORMATION.
            _mData = StatusCatalog._activityTypes[Key];
            if (_mData != null)
            {
                Target_Numerated_Id = _mData.GetActivityId();
                Target_Type = _mData.GetContentType();
                return;
            }
        }
        catch
        {
        }

        Target_Numerated_Id = 0;
        Target_Type = EntryKind.TEXT_INFORMATION;
    }
}
