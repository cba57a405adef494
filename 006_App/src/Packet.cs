/*
 * Mutable message carrying a payload between two Guid-identified endpoints, with version, flags
 * and header.
 */
using System;

internal sealed class Packet
{
    public ushort Version;
    public Guid SourceId;
    public Guid TargetId;
    public byte[] Payload;
    public ushort Flags;
    public RouterMessage Header;
}
