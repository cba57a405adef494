namespace App.Management
{
    // Defines the type of an operation limit.
    internal enum ControlCommandType : int
    {
        // No value defined.
        NoValue = -1,

        // All operations.
        All = 0,
        
        // Kills a process.
        KillProcess = 1,

        // Starts a process.
        StartProcess = 2,
        
        // Delivers a chat message.
        ChatMessage = 3,

        // Start a remote desktop session.
        RemoteDesktopStart = 4,

        // Terminates a remote desktop session.
        RemoteDesktopEnd = 5,

        // Sends a file.
        FileSend = 6,
        
        // Deletes a file or directory.
        FileDelete = 7,

        // Copies a file or directory.
        FileCopy = 8,

        // Renames a file or directory.
        FileRename = 9,

        // Reboots the device.
        DeviceReboot = 10,

        // Start a VPN connection.
        VPNConnectionStart = 11,

        // Stops a VPN connection.
        VPNConnectionEnd = 12,

        // Sends data over a VPN connection.
        VPNCommunication = 13,

        // Start a serial connection.
        SerialConnectionStart = 14,

        // Stops a serial connection.
        SerialConnectionStop = 15,

        // The operations limit of the owner of the device was exceeded.
        OperationLimitExceeded = 16,
    }
}
