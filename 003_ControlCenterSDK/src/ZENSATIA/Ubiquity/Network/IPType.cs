namespace ZENSATIA.Ubiquity.Network
{
    /**
     * IP addressing type.
     */
    public enum IPType : int
    {
        /**
         * Static IP address.
         */
        Static = 0,

        /**
         * IP configured automatically.
         */
        Automatic = 1,

        /**
         * IP Not available
         */
        NotAvailable = 2
    }
}
