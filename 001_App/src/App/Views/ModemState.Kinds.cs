namespace App.Views
{
    // The kinds of the modem's state that the router reports (its GetModemStatus reply).
    internal sealed partial class ModemState
    {
        /// <summary>
        /// The modem's error (a uint in the reply). None is zero, the reset value; Code9 to Code13
        /// carry the numbers their names say.
        /// </summary>
        public enum ModemError : uint
        {
            None,
            ConnexionFailed,
            NoServiceAvailable,
            NotRegistered,
            PinRequired,
            PinLocked,
            PukRequired,
            PukLocked,
            Code9 = 9,
            Code10,
            Code11,
            Code12,
            Code13,
            Unknown
        }

        /// <summary>
        /// The radio technology (a uint in the reply). Zero, the reset value, names no mode; the members
        /// count from 1, so Mode50 is 50.
        /// </summary>
        public enum CarrierKind : uint
        {
            Gsm = 1,
            Gprs,
            Edge,
            Umts,
            Hsdpa,
            Hsupa,
            HsdpaHsupa,
            DcHspaPlus,
            HspaPlus64Qam,
            HspaPlus16Qam,
            HsdpaHsupa64Qam,
            HsdpaHsupa16Qam,
            HspaPlus,
            TdScdma,
            TdsHsdpa,
            TdsHsupa,
            TdsHspa,
            TdsHspaPlus,
            TdsUpa,
            TdsMimo,
            Tds,
            Lte,
            LteFdd,
            LteTdd,
            LteMimo,
            LteMux,
            LteOip,
            LteUlt,
            Hsdpa64QamHsupa64QamHspaPlus,
            Hsdpa16QamHsupa16QamHspaPlus,
            Hsdpa16QamHsupa64Qam,
            Hsdpa16QamHsupa16Qam,
            TdcdmaTdsHsdpaTdsHspaPlus,
            TdcdmaTdsHspaTdsHspaPlusTdsHsdpa,
            TdHsdpa,
            TdHsupa,
            TdHsdpaHsupa,
            TdHspaPlus64Qam,
            TdcdmaTdsHspaTdsHsdpaTdsHspa,
            TdcdmaTdsHsdpaTdsHspa,
            TdcdmaTdsHspaTdsHspaPlus,
            CdmaHsupa,
            CdmaHsdpaHsupa,
            CdmaHspaPlus64Qam,
            CdmaTdsHspaTdsHsdpaTdsHspa,
            TdcdmaTdsHspa,
            TdscdmaTds,
            Hspa16Qam64QamHspaPlus,
            Hspa16Qam64QamDcHspaPlus,
            Mode50,
            Mode51,
            Mode52,
            Mode53,
            Unknown,
        }

        /// <summary>
        /// The signal strength (a byte in the reply), shown as its number.
        /// </summary>
        public enum SignalLevel : byte
        {
        }

        /// <summary>
        /// The roaming state (a byte in the reply). Zero is the reset value, which is not roaming.
        /// </summary>
        public enum RoamingState : byte
        {
            Roaming = 1
        }
    }
}
