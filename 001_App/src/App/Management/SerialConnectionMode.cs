namespace App.Management
{
    /// <summary>
    /// Defines the connection type.
    /// </summary>
    internal enum SerialConnectionMode : int
    {
        /// <summary>
        /// Sets the bits per second to 0. The following settings are not relevant: Parity, StopBits, DataOverhead, FlowControl, Port name.
        /// </summary>
        DataOnly = 0,
        
        /// <summary>
        /// Forces each control signal for each data packet to always be submitted. Use this setting carefully because every required data packet via the network is also marked with all the other control signals. This increases the amount of data that has to be send.
        /// </summary>
        DataPortConfigCtrlSignals = 1,

        /// <summary>
        /// In this case only changes of the port config (ctrl signals, line settings) are transfered. This saves network traffic and performance on all PCs.
        /// </summary>
        DataPortConfig = 2,
    }
}
