// The small enums the server hub's records carry.

/// <summary>
/// The one two-valued enum the hub's records use for the kind of object they name, under the names each
/// caller reads it by. The requests tag a folder target Explicit (folder) and a device target Inherited
/// (drive); the replies name them folder or ou, and machine. A principal is a user (the requests'
/// Disabled) or a group (Enabled).
/// </summary>
internal enum BoolFlag
{
    Explicit,
    Inherited,
    Enabled = Inherited,
    Disabled = Explicit,
    folder = Explicit,
    drive = Inherited,
    ou = Explicit,
    machine = Inherited,
    user = Explicit,
    group = Inherited,
}

/// <summary>
/// The EtherType field of a packet-filter rule as the server carries it; the hub and the rule editors cast
/// EthernetFrameType.EthernetType to it, so the two keep the same numbers.
/// </summary>
internal enum EthernetProtocol
{
}
