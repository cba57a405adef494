/// <summary>
/// The kind of a connection's logged event (ConnectionEvent.Operation). The values come with the
/// server's records; no caller names one.
/// </summary>
internal enum ConnectionOperation
{
}
