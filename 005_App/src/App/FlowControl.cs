/*
 * Names the flow-control choices: none, software XON/XOFF, or hardware signalling.
 */
namespace App
{
  internal enum FlowControl
  {
    None = 0,
    XonXoff = 1,
    Hardware = 2,
  }
}
