/*
 * Closes its native handle through CloseHandle when released; handle values 0 and -1 count as
 * invalid.
 */
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

sealed class SafeNativeHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    private SafeNativeHandle() : base(true)
    {
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
    protected override bool ReleaseHandle()
    {
        NativeMethods2.CloseHandle(handle);
        return true;
    }
}
