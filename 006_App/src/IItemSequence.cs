/// <summary>
/// Typed sequence giving IItemEnumerator&lt;T&gt;, while still offering untyped cursors through
/// ICursorSource.
/// </summary>
internal interface IItemSequence<T> : ICursorSource
{
    IItemEnumerator<T> GetEnumerator();
}
