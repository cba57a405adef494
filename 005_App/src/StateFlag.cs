internal readonly partial struct StateFlag
{
    /// <summary>
    /// Pairs a queue result mode with a flag saying whether the timeout retry threshold was
    /// exceeded. GetMode and GetFlag return these values unchanged.
    /// </summary>
    private readonly StateMode FileTransferMessageQueueResult;
    private readonly bool ExceedsTimeoutRetryThreshold;

    public StateFlag(StateMode state, bool exceedsTimeoutRetriesThreshold)
    {
        FileTransferMessageQueueResult = state;
        ExceedsTimeoutRetryThreshold = exceedsTimeoutRetriesThreshold;
    }
    public StateMode GetMode()
    {
        return FileTransferMessageQueueResult;
    }
    public bool GetFlag()
    {
        return ExceedsTimeoutRetryThreshold;
    }
    /// <summary>
    /// Depends only on the mode being ReceivedMessage; the threshold flag has no effect.
    /// </summary>
    public bool IsActive()
    {
        return GetMode() == StateMode.ReceivedMessage;
    }
}
