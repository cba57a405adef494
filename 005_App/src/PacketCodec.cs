/*
 * Builds a packet byte array by serializing a header object and appending its payload after it.
 */
using System;

internal static class PacketCodec
{
    public static int HeaderSize = 11;

    /// <summary>
    /// The buffer holds cee plus HeaderSize bytes, so cee 5 gives 16. The payload follows
    /// header.Length bytes and is copied only when cee is positive.
    /// </summary>
    public static byte[] BuildPacket(Packet packet)
    {
        byte[] buffer = new byte[packet.cqh.cee + HeaderSize];
        byte[] header = ObjectSerializer.ead(packet.cqh, false);
        Buffer.BlockCopy(header, 0, buffer, 0, header.Length);

        if (packet.cqh.cee > 0)
        {
            Buffer.BlockCopy(packet.cqi, 0, buffer, header.Length, packet.cqh.cee);
        }

        return buffer;
    }

    public static byte[] StructToBytes<T>(T value) where T : struct
    {
        byte[] bytes = ObjectSerializer.ead(value, false);
        return bytes;
    }
}
