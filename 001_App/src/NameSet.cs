using System.Collections.Generic;

/// <summary>
/// The payload of AdapterCommandClient's AddIPAddressesToUEA command: the IPv4 addresses to add to the
/// adapter and, at the same index, the mask of each.
/// </summary>
[BinaryContract]
internal struct NameSet
{
    [FieldId(0)]
    public List<string> Names;
    [FieldId(1)]
    public List<string> Aliases;
}
