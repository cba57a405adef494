/// <summary>
/// Holds a flag and a label that are set once through the constructor; outside the struct they can
/// only be read.
/// </summary>
internal struct FlagLabel
{
	private bool enabled;

	private string label;

	public FlagLabel(bool p, string @as) : this()
	{
		SetEnabled(p);
		SetLabel(@as);
	}

	internal bool IsEnabled()
	{
		return enabled;
	}

	private void SetEnabled(bool p)
	{
		enabled = p;
	}

	internal string GetLabel()
	{
		return label;
	}

	private void SetLabel(string p)
	{
		label = p;
	}
}
