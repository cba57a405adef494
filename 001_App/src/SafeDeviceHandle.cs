using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Handle values 0 and -1 are treated as invalid by the base class, so ReleaseHandle runs only for
/// real handles; it reports success whatever the native close does.
/// </summary>
internal sealed class SafeDeviceHandle : SafeHandleZeroOrMinusOneIsInvalid
{
	// The handle is owned: PHMINative_CreateHandle returns it, and it is closed here.
	public SafeDeviceHandle() : base(true)
	{
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
	protected override bool ReleaseHandle()
	{
		PhmiNative.PHMINative_CloseHandle(handle);
		return true;
	}
}
