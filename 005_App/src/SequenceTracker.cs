/// <summary>
/// Gathers the entries of one request, keyed and sorted by message id, and tracks whether they form
/// a complete sequence. The expiry is fixed at ten seconds after construction and is never extended
/// by new entries. A duplicate message id throws away everything gathered so far and also turns off
/// tunneling on the owning client if it was on. Completeness is recomputed after every entry and is
/// read through IsReady.
/// </summary>
internal sealed class SequenceTracker
{
    private long Timestamp;
    private ushort RequestId;
    private bool CompleteMessage = false;
    private readonly System.Collections.Generic.SortedList<ushort, SequenceEntry> FileTransferRequestMessages;
    public SequenceTracker(ISequenceOwner client, ushort requestId)
    {
        FileTransferRequestMessages = new System.Collections.Generic.SortedList<ushort, SequenceEntry>();
        SetIsMessageQueueComplete(false);

        System.DateTime now = System.DateTime.UtcNow;
        System.DateTime timeoutTime = now.AddSeconds(10);
        SetTimestamp(timeoutTime.Ticks);

        SetRequestId(requestId);

        FileTransferClient = client;
    }
    public void AddEntry(SequenceEntry message)
    {
        // Treats the duplicate as a restart of the sequence, so the earlier entries are dropped
        // rather than merged.
        if (FileTransferRequestMessages.ContainsKey(message.GetMessageId()))
        {
            if(FileTransferClient.Tunneling())
            {
                Logger.LogWarning(StringResolver.Resolve(1213840751));
                FileTransferClient.Tunneling(false);
            }
            FileTransferRequestMessages.Clear();
        }

        FileTransferRequestMessages.Add(message.GetMessageId(), message);

        SetIsMessageQueueComplete(IsMessageQueueComplete());
    }
    public long GetExpiry()
    {
        return Timestamp;
    }
    private void SetTimestamp(long t)
    {
        Timestamp = t;
    }
    public ushort GetVersion()
    {
        return RequestId;
    }
    private void SetRequestId(ushort t)
    {
        RequestId = t;
    }
    public System.Collections.Generic.IList<SequenceEntry> GetEntries()
    {
        return FileTransferRequestMessages.Values;
    }
    public bool IsExpired()
    {
        return System.DateTime.UtcNow.Ticks > GetExpiry();
    }
    public bool IsReady()
    {
        return CompleteMessage;
    }
    private void SetIsMessageQueueComplete(bool messageComplete)
    {
        CompleteMessage = messageComplete;
    }
    /// <summary>
    /// For example, id 0 with size 4 followed by id 4 with size 6, where the second entry is
    /// flagged as last, is complete. A gap, such as a second id of 5, returns false.
    /// </summary>
    private bool IsMessageQueueComplete()
    {
        if(FileTransferRequestMessages.Count == 0)
        {
            return false;
        }

        if(FileTransferRequestMessages.Values[0].GetMessageId() != 0) //the first message first 0 messageId
        {
            return false;
        }

        if(FileTransferRequestMessages.Values[FileTransferRequestMessages.Count - 1].IsLastMessage() == false) //the last message should have "is last message" flag set to terminate the message
        {
            return false;
        }

        int messageId = 0;
        foreach(System.Collections.Generic.KeyValuePair<ushort, SequenceEntry> message in FileTransferRequestMessages)
        {
            if (message.Value.GetMessageId() != messageId) //messageIds should incrementally count up in the size of the packets
            {
                return false;
            }

            // The next expected id is the current id plus its size, so ids act as offsets.
            messageId = message.Value.GetMessageId() + message.Value.GetMessageSize();
        }

        return true;
    }
    private ISequenceOwner FileTransferClient;
}
