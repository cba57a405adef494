/// <summary>
/// Mutable record; State starts Blocked, other fields at defaults.
/// </summary>
sealed class TrafficPolicy
{
    public ResultKind Endpoint;
    public string Label;
    public int Retries;
    public int Timeout;
    public int Limit;
    public NatType State = NatType.Blocked;
}
