/*
 * Value type pairing a Guid with bytes; a copied KeyRecord shares the same array.
 */
using System;

internal struct KeyRecord
{
    public Guid Id;
    public byte[] Data;
}
