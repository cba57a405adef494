/// <summary>
/// Serializes a message packet into one array sized PayloadLength plus PrefixLength (11), holding
/// the serialized header followed by PayloadLength payload bytes, and serializes any struct through
/// the same Serializer.
/// </summary>
internal static class SerializationHelper
{
    public static int PrefixLength = 11;

    public static byte[] SerializeWithPayload(MessagePacket pkt)
    {
        var header = new byte[pkt.Header.PayloadLength + PrefixLength];
        var serialize = Serializer.ObjectToByteArray(pkt.Header, false);
        System.Buffer.BlockCopy(serialize, 0, header, 0, serialize.Length);
        if (pkt.Header.PayloadLength > 0)
        {
            System.Buffer.BlockCopy(pkt.Payload, 0, header, serialize.Length, pkt.Header.PayloadLength);
        }

        return header;
    }

    public static byte[] SerializeStruct<T>(T arg) where T : struct
    {
        var a = arg;
        var serialize = Serializer.ObjectToByteArray(a, false);
        return serialize;
    }
}
