/// <summary>
/// Groups a file entry's title, owner, priority, log descriptor and long timestamp.
/// </summary>
[Record]
internal struct FileEntry
{
  [Order(0)]
  public string Title;
  [Order(1)]
  public string Owner;
  [Order(2)]
  public int Priority;
  [Order(3)]
  public LogCode Descriptor;
  [Order(4)]
  public long Timestamp;
}
