// The small enums the server hub's records carry.

/// <summary>
/// The one enum the hub's records use for both of their two-way markers (a value set on the item,
/// Explicit, or taken from above, Inherited; a limit Enabled or Disabled) and for the kind of object a
/// record names (a folder or a drive, an organisational unit, a machine, a user or a group).
/// </summary>
internal enum BoolFlag
{
    Explicit,
    Inherited,
    Enabled,
    Disabled,
    folder,
    drive,
    ou,
    machine,
    user,
    group,
}

/// <summary>
/// The EtherType field of a packet-filter rule as the server carries it; the hub and the rule editors cast
/// EthernetFrameType.EthernetType to it, so the two keep the same numbers.
/// </summary>
internal enum EthernetProtocol
{
}
