/// <summary>
/// Plain mutable holder for three unsigned words and a signed count; it checks no values and gives
/// them no meaning, and a new instance starts with all four at zero.
/// </summary>
internal sealed class RecordHeader
{
	private uint wordOne;

	private uint wordTwo;

	private uint wordThree;

	private int count;

	public uint GetWordOne()
	{
		return wordOne;
	}

	public void SetWordOne(uint p)
	{
		wordOne = p;
	}

	public uint GetWordTwo()
	{
		return wordTwo;
	}

	public void SetWordTwo(uint p)
	{
		wordTwo = p;
	}

	public uint GetWordThree()
	{
		return wordThree;
	}

	public void SetWordThree(uint p)
	{
		wordThree = p;
	}

	public int GetCount()
	{
		return count;
	}

	public void SetCount(int p)
	{
		count = p;
	}
}
