/*
 * Operation outcome: Failure, Success or Unauthorized, plus NoValue at -1 and All at 0.
 */
namespace App.Device
{
    internal enum OperationResult
    {
        NoValue = -1,
        All = 0,
        Failure = 1,
        Success = 2,
        Unauthorized = 3,
    }
}
