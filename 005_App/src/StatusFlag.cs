/// <summary>
/// Wraps a single active flag as a record with one ordered field.
/// </summary>
[Record]
internal struct StatusFlag
{
  [Order(0)]
  public bool IsActive;
}
