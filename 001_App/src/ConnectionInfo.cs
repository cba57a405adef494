using System;

/// <summary>
/// One row of the connection history (ConnectionLogPage): who connected to which device, when,
/// from which supervisor address, and the comment the row may carry. The manager builds the rows
/// from the server's connection records.
/// </summary>
internal sealed class ConnectionInfo
{
    public int ConnectionID { get; set; }

    public int UserID { get; set; }

    public string UserName { get; set; }

    public int DeviceID { get; set; }

    public string DeviceName { get; set; }

    public DateTimeOffset ConnectionTime { get; set; }

    public DateTimeOffset DisconnectionTime { get; set; }

    public bool HasComment { get; set; }

    public string Comment { get; set; }

    public string SupervisorPublicIP { get; set; }

    /// <summary>How long the session lasted, from connection to disconnection.</summary>
    public TimeSpan ConnectionSpan => DisconnectionTime - ConnectionTime;

    /// <summary>The session's whole hours: a session of 1 day 2 h 5 min is 26.</summary>
    public int ConnectionSpanTotalHours => (int)ConnectionSpan.TotalHours;
}
