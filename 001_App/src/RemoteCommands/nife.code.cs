/*
 * Declares integer-backed enumerations for command kinds, result codes, execution scopes, proxy
 * kinds, serial signal modes, object kinds and mount states, with explicit numbers fixing each
 * member's value.
 */
namespace RemoteCommands
{
    internal enum CommandType : int
    {
        /// <summary>
        /// In CommandType, ResultCode and ObjectType, NoValue is -1 and All is 0, so real kinds
        /// start at 1 and a default-initialized field reads as All, not NoValue.
        /// </summary>
        NoValue = -1,
        All = 0,
        KillProcess = 1,
        StartProcess = 2,
        ChatMessage = 3,
        RemoteDesktopStart = 4,
        RemoteDesktopEnd = 5,
        FileSend = 6,
        FileDelete = 7,
        FileCopy = 8,
        FileRename = 9,
        DeviceReboot = 10,
        VPNConnectionStart = 11,
        VPNConnectionEnd = 12,
        VPNCommunication = 13,
        SerialConnectionStart = 14,
        SerialConnectionStop = 15,
        OperationLimitExceeded = 16,
    }

    internal enum ResultCode : int
    {
        NoValue = -1,
        All = 0,
        Failure = 1,
        Success = 2,
        Unauthorized = 3,
    }

    internal enum ExecutionScope : int
    {
        /// <summary>
        /// Runtime is 0, so an unset ExecutionScope defaults to Runtime.
        /// </summary>
        Runtime = 0,
        User = 1,
    }

    internal enum ProxyType : int
    {
        Auto = 0,
        None = 1,
        SOCKS5 = 2,
        HTTP = 3,
        Undefined = 4,
    }

    internal enum SerialSignalMode : int
    {
        DataOnly = 0,
        DataPortConfigCtrlSignals = 1,
        DataPortConfig = 2,
    }

    internal enum ObjectType : int
    {
        NoValue = -1,
        All = 0,
        FirewallRule = 1,
        FirewallPolicy = 2,
        Folder = 3,
        Group = 4,
        Machine = 5,
        User = 6,
        Domain = 7,
        RoutingRule = 8,
    }

    internal enum MountState : int
    {
        /// <summary>
        /// NotAvailable is 0, the value an unassigned MountState holds; Mounting is numbered last,
        /// so numeric order does not follow the mount cycle.
        /// </summary>
        NotAvailable = 0,
        Mounted = 1,
        Unmounting = 2,
        Unmounted = 3,
        Mounting = 4,
    }
}
