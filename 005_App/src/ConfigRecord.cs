/*
 * Holds one configuration record with sequential layout; each field is tagged with an Order
 * number, zero through six, matching declaration order.
 */
using System.Runtime.InteropServices;

[Record]
[StructLayout(LayoutKind.Sequential)]
internal struct ConfigRecord
{
  [Order(0)]
  public byte[] Payload;

  [Order(1)]
  public int Offset;

  [Order(2)]
  public string Label;

  [Order(3)]
  public string Source;

  [Order(4)]
  public int Retries;
  [Order(5)]
  public uint Checksum;
  [Order(6)]
  public int Revision;
}
