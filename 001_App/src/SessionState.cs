/*
 * Process-wide static slots for user name, machine id, pending records and current session, each
 * with plain get and set methods. There is no locking and no default: every getter returns null
 * until its setter runs. The list is held by reference, so changes made through it are visible to
 * every caller.
 */
using System.Collections.Generic;

internal static class SessionState
{
    private static string userName;

    private static string machineId;

    private static List<FileItem> pendingRecords;

    private static DeviceModel currentSession;

    public static string GetUserName()
    {
        return SessionState.userName;
    }

    public static void SetUserName(string value)
    {
        SessionState.userName = value;
    }

    public static string GetMachineId()
    {
        return SessionState.machineId;
    }

    public static void SetMachineId(string value)
    {
        SessionState.machineId = value;
    }

    public static List<FileItem> GetPendingRecords()
    {
        return SessionState.pendingRecords;
    }

    public static void SetPendingRecords(List<FileItem> value)
    {
        SessionState.pendingRecords = value;
    }

    public static DeviceModel GetCurrentSession()
    {
        return SessionState.currentSession;
    }

    public static void SetCurrentSession(DeviceModel value)
    {
        SessionState.currentSession = value;
    }
}
