namespace App.Management
{
    // Describes the level of an audit log.
    internal enum CommandResult : int
    {
        // No value defined.
        NoValue = -1,

        // All log levels.
        All = 0,

        // A failed action.
        Failure = 1,

        // A successed action.
        Success = 2,

        // An unauthorized action.
        Unauthorized = 3,
    }
}
