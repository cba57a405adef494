/*
 * Remote device operations: processes, chat, remote desktop, files, reboot, VPN, serial sessions
 * and an operation limit.
 */
namespace App.Device
{
    internal enum RemoteAction
    {
        /// <summary>
        /// NoValue (-1) and All (0) sit outside the concrete actions 1 to 16.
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
}
