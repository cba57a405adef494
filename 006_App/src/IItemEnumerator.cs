/// <summary>
/// Typed cursor whose Current hides the object-typed ISequenceCursor.Current with T.
/// </summary>
internal interface IItemEnumerator<T> : ISequenceCursor, IInitializable
{
    new T Current { get; }
}
