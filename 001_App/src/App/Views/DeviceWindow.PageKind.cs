namespace App.Views
{
    internal sealed partial class DeviceWindow
    {
        /// <summary>
        /// The pages of the device window (NavigateToPage), in the order its switch names them. The device
        /// tree's Connect commands open Desktop and Vpn, the PHMI view model's two ePortal links
        /// CompanionLogin and CompanionApp (upload first); the log export's Busy is the waiting page, which
        /// shows the device's busy message.
        /// </summary>
        internal enum PageKind
        {
            Remote_VPN_Configuration,
            Logger,
            ePortal_Upload,
            ePortal,
            Remote_Desktop,
            Ending_a_Connection,
            Remote_Serial_COM,
            Remote_USB,
            System_Info,
            File_Explorer,
            Logger_Setup,
            Chat_with_engineers,
            Processes,
            Connecting,
            Waiting,
            none,
            Desktop = Remote_Desktop,
            Vpn = Remote_VPN_Configuration,
            CompanionLogin = ePortal_Upload,
            CompanionApp = ePortal,
            Busy = Waiting,
        }
    }
}
