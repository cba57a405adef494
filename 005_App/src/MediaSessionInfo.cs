[Record]
internal struct MediaSessionInfo
{
    [Order(0)]
    public int Id;

    [Order(1)]
    public int Kind;

    [Order(2)]
    public int Flags;

    [Order(3)]
    public int Version;

    [Order(4)]
    public int Options;

    [Order(5)]
    public ConnectionSettings Settings;

    [Order(6)]
    public string Description;
}
