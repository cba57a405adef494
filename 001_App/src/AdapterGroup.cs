using System.Collections.Generic;

/// <summary>
/// One of VirtualAdapterDetector's groups (005_App/src/VirtualAdapterDetector.cs): a name and the names that
/// stand for it, so that the name counts as found when any of them is in the WMI list. No part holds the
/// class; it is written from its one caller, which builds it from the two and reads them as cmk and cmm.
/// </summary>
internal sealed class AdapterGroup
{
    private readonly string name;

    private readonly List<string> members;

    public AdapterGroup(string name, List<string> members)
    {
        this.name = name;
        this.members = members;
    }

    public string cmk()
    {
        return name;
    }

    public List<string> cmm()
    {
        return members;
    }
}
