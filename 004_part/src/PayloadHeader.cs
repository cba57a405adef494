/// <summary>
/// Header of a <see cref="CipherEnvelope"/>: the magic number 636490665, the AES-GCM IV and tag, the
/// message kind and the length of the body that follows.
/// </summary>
[BinaryContract]
internal struct PayloadHeader
{
    [FieldId(0)]
    public int magicNumber;
    [FieldId(1)]
    public byte[] iv;
    [FieldId(2)]
    public byte[] tag;
    [FieldId(3)]
    public int pktType;
    [FieldId(4)]
    public int payloadSize;
    [FieldId(5)]
    public MessageType aesKeyID;
    [FieldId(6)]
    public int nextPktLen;
}
