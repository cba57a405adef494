internal sealed partial class PhmiScreenViewModel
{
    /// <summary>
    /// What the page's message line shows (MessageState).
    /// </summary>
    public enum MessageKind
    {
        EMPTY,
        FILLED,
        ERROR,
        PHM_ERROR_MESSAGE,
    }

    /// <summary>
    /// The state of the PHMI screen session (PhmiConnectionStatus).
    /// </summary>
    public enum PhmiConnectionState
    {
        DISCONNECTED,
        CONNECTING,
        CONNECTED,
        CONNECTION_ERROR,
    }

    /// <summary>
    /// The orientation the PHMI screen is requested in; Portrait swaps the chosen width and height.
    /// </summary>
    public enum ScreenOrientation
    {
        Landscape,
        Portrait,
    }
}
