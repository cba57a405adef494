// Messages the server sends unasked that the hub's dispatcher (App.Firewall.ServerManager.HandleMessage)
// reads.

/// <summary>A notice for the user, shown only when Result is ResultCode.NoticeAvailable.</summary>
[BinaryContract]
internal struct NoticeMessage
{
    [FieldId(0)]
    public ResultCode Result;
    [FieldId(1)]
    public string Title;
    [FieldId(2)]
    public string Text;
}

/// <summary>The comment given to a connection of the connection list.</summary>
[BinaryContract]
internal struct ConnectionComment
{
    [FieldId(0)]
    public int ConnectionId;
    [FieldId(1)]
    public string Comment;
}

/// <summary>
/// A user's request for assistance on a device: when it was opened (the parser's empty time when it
/// has no date), who asks, how to reach them and what for. ShowRequest asks the client to show it.
/// </summary>
[BinaryContract]
internal struct AssistanceRequest
{
    [FieldId(0)]
    public int DeviceId;
    [FieldId(1)]
    public TimeWithOffset Opened;
    [FieldId(2)]
    public string Name;
    [FieldId(3)]
    public string Contact;
    [FieldId(4)]
    public string Description;
    [FieldId(5)]
    public bool ShowRequest;
}
