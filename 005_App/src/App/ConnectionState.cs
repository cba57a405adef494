/*
 * Names three connection states with fixed integer values starting at zero.
 */
namespace App
{
  internal enum ConnectionState
  {
    Disconnected = 0,
    Connected = 1,
    Waiting = 2,
  }
}
