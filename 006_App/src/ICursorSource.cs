/// <summary>
/// Produces an untyped ISequenceCursor through its single CreateCursor method.
/// </summary>
internal interface ICursorSource
{
    ISequenceCursor CreateCursor();
}
