/// <summary>
/// Pairs a jn value with a display name; the constructor routes both through SetPort and the
/// DisplayName setter, which only store them.
/// </summary>
internal sealed class PortEntry
{
	private jn port;

	private string displayName;

	public jn GetPort()
	{
		return port;
	}

	public void SetPort(jn value)
	{
		port = value;
	}

	public string DisplayName
	{
		get
		{
			return displayName;
		}
		set
		{
			displayName = value;
		}
	}

	public PortEntry(jn port, string displayName)
	{
		SetPort(port);
		DisplayName = displayName;
	}
}
