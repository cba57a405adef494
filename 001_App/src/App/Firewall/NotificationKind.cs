/// <summary>
/// What the server hub (App.Firewall.ServerManager) tells the main window through its StatusEvents
/// event: the session was reset, the connection was lost, the domain info (and with it the licence
/// status) was updated, or the logo's blinking state changed (data: a boxed bool).
/// </summary>
internal enum NotificationKind
{
    SessionReset,
    ConnectionLost,
    DomainInfoUpdated,
    PolicyStateChanged,
}

/// <summary>The shape of the server hub's StatusEvents: the kind and its data (null for most kinds).</summary>
internal delegate void NotificationHandler(NotificationKind kind, object data);
