namespace App.Management
{
    /// <summary>
    /// Defines the handshake.
    /// </summary>
    internal enum FlowControl : int
    {
        /// <summary>
        /// No handshake is used.
        /// </summary>
        None = 0,

        /// <summary>
        /// Software handshake (XON/XOFF).
        /// </summary>
        XonXoff = 1,

        /// <summary>
        /// Hardware handshake.
        /// </summary>
        Hardware = 2,
    }
}
