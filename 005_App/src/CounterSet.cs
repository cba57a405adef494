/// <summary>
/// Holds three unsigned 32-bit counters and a signed index behind plain get/set method pairs;
/// nothing is validated, wrapped or synchronized, so callers own every range rule and any
/// cross-thread access.
/// </summary>
internal sealed class CounterSet
{
	private uint firstCounter;

	private uint secondCounter;

	private uint thirdCounter;

	private int index;

	public uint GetFirstCounter()
	{
		return firstCounter;
	}

	public void SetFirstCounter(uint value)
	{
		firstCounter = value;
	}

	public uint GetSecondCounter()
	{
		return secondCounter;
	}

	public void SetSecondCounter(uint value)
	{
		secondCounter = value;
	}

	public uint GetThirdCounter()
	{
		return thirdCounter;
	}

	public void SetThirdCounter(uint value)
	{
		thirdCounter = value;
	}

	public int GetIndex()
	{
		return index;
	}

	public void SetIndex(int value)
	{
		index = value;
	}
}
