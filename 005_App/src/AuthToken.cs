[Record]
internal struct AuthToken
{
    [Order(0)]
    public string Token;
}
