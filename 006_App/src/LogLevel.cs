/// <summary>
/// Severity levels in which larger numbers mean more detail; None is zero.
/// </summary>
internal enum LogLevel
{
    None = 0,
    Error = 3,
    Warning = 4,
    Info = 6,
    Debug = 7,
    Verbose = 8
}
