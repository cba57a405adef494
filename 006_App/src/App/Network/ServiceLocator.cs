/*
 * Lazily creates one shared AnyTrueConverter on the first read of Current and returns that
 * instance on every later read.
 */
namespace App.Network;

internal sealed class ServiceLocator
{
	private static AnyTrueConverter current;

	public static AnyTrueConverter Current
	{
		get
		{
			if (current == null)
			{
				current = new AnyTrueConverter();
			}
			return current;
		}
	}
}
