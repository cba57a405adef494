/// <summary>The members of AppInfo that the network classes (HostMonitor) use.</summary>
internal static partial class AppInfo
{
	/// <summary>Milliseconds a host probe may take before it counts as unreachable.</summary>
	internal static int RequestTimeout = 5000;

	public static int GetRequestTimeout()
	{
		return RequestTimeout;
	}
}
