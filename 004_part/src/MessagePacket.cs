/// <summary>
/// A framed packet: <see cref="SerializationHelper.SerializeWithPayload"/> writes the serialized
/// <see cref="Header"/> (SerializationHelper.PrefixLength bytes) followed by PayloadLength bytes of
/// <see cref="Payload"/>.
/// </summary>
internal sealed class MessagePacket
{
    public MessageHeader Header;
    public byte[] Payload;
}

[BinaryContract]
internal struct MessageHeader
{
    [FieldId(0)]
    public int MessageId;
    [FieldId(1)]
    public int PayloadLength;
}
