/// <summary>
/// Attaches a single integer to a field, at most once, which GetOrder returns unchanged.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
internal sealed class OrderAttribute : System.Attribute
{
	private int order;

	public OrderAttribute(int order)
	{
		SetOrder(order);
	}

	public int GetOrder()
	{
		return order;
	}

	private void SetOrder(int value)
	{
		order = value;
	}
}
