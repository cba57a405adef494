using System.Net;

/// <summary>An IP address with its subnet mask, as IpAddressParser reads them from lists.</summary>
internal sealed class AddressAndMask
{
	public IPAddress Address { get; }

	public IPAddress Mask { get; }

	public AddressAndMask(IPAddress address, IPAddress mask)
	{
		Address = address;
		Mask = mask;
	}

	/// <summary>Throws FormatException when either text is not an address.</summary>
	public AddressAndMask(string address, string mask)
		: this(IPAddress.Parse(address), IPAddress.Parse(mask))
	{
	}
}
