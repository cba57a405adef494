/// <summary>
/// A framed packet: <see cref="SerializationHelper.SerializeWithPayload"/> writes the serialized
/// <see cref="Header"/> (SerializationHelper.PrefixLength bytes) followed by PayloadLength bytes of
/// <see cref="Payload"/>.
/// </summary>
internal sealed class MessagePacket
{
    public MessageHeader Header;
    public byte[] Payload;

    /// <summary>The header under the name AdapterCommandClient reads it by.</summary>
    public MessageHeader m_oHeader
    {
        get { return Header; }
    }

    /// <summary>
    /// The result a reply of the local service pipe carries (AdapterCommandClient): its payload is the
    /// serialized state; a reply without one counts as failed.
    /// </summary>
    public SECCommon.SECState m_eResult
    {
        get { return Payload != null && Payload.Length > 0 ? (SECCommon.SECState)Serializer.Deserialize<int>(Payload) : SECCommon.SECState.Failed; }
    }
}

[BinaryContract]
internal struct MessageHeader
{
    [FieldId(0)]
    public int MessageId;
    [FieldId(1)]
    public int PayloadLength;

    /// <summary>The message id as the command it names (PipeClient writes it as Command).</summary>
    public MessageType Command
    {
        get { return (MessageType)MessageId; }
        set { MessageId = (int)value; }
    }

    public MessageType m_eCommand
    {
        get { return Command; }
    }

    /// <summary>The payload length under the name PipeClient writes it by.</summary>
    public int Length
    {
        get { return PayloadLength; }
        set { PayloadLength = value; }
    }
}
