using System.Collections.Generic;

/// <summary>
/// One of VirtualAdapterDetector's groups (005_App/src/VirtualAdapterDetector.cs): a name (cmk) and the
/// names that stand for it (cmm), so that the name counts as found when any of them is in the WMI list.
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
