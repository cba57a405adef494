[Record]
internal struct AuthenticationMessage
{
    [Order(0)]
    public byte[] Payload;

    [Order(1)]
    public string Address;

    [Order(2)]
    public int Port;

    [Order(3)]
    public IpFamily AddressFamily;
}
