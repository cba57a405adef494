namespace App.Management
{
    /// <summary>
    /// Defines the type of the proxy.
    /// </summary>
    internal enum ProxyType : int
    {
        /// <summary>
        /// The auto.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// The none.
        /// </summary>
        None = 1,

        /// <summary>
        /// The socks 5.
        /// </summary>
        SOCKS5 = 2,

        /// <summary>
        /// The HTTP proxy.
        /// </summary>
        HTTP = 3,

        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = 4,
    }
}
