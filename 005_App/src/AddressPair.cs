/// <summary>
/// Holds an address and a mask that are set once in the constructor, since both setters are
/// private. Display joins them with a slash.
/// </summary>
public sealed class AddressPair
{
  private string address;
  private string mask;
  public AddressPair(string address, string mask)
  {
      SetAddress(address);
      SetMask(mask);
  }
  public string GetAddress()
  {
      return address;
  }

  private void SetAddress(string address)
    {
        this.address = address;
    }

    public string GetMask() {
        return mask;
    }

    private void SetMask(string mask) {
      this.mask = mask;
  }

    public string Display
    {
      get
      {
        string format = "{0}/{1}";
        string currentAddress = GetAddress();
        return string.Format(format, currentAddress, GetMask());
      }
    }
}
