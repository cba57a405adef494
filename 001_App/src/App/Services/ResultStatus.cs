/*
 * Outcome codes Failure, Success and Unauthorized, with NoValue (-1) and All (0) below them.
 */
namespace App.Services {
    internal enum ResultStatus {
        NoValue = -1,
        All = 0,
        Failure = 1,
        Success = 2,
        Unauthorized = 3
    }
}
