/*
 * Kinds of remote operations, numbered from 1 to 16 across process, chat, remote desktop, file,
 * reboot, VPN and serial actions.
 */
namespace App.Services {
    internal enum RemoteAction {
        /// <summary>
        /// NoValue and All sit below the concrete actions, at -1 and 0.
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
        OperationLimitExceeded = 16
    }
}
