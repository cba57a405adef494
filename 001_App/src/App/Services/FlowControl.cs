/*
 * Flow-control choices; FlowControlConverter maps them to the integer indexes 0, 1 and 2.
 */
namespace App.Services {
    internal enum FlowControl {
        None,
        XonXoff,
        Hardware
    }
}
