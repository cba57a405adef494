/// <summary>
/// Untyped cursor: MoveNext advances and reports success, Current yields object, Reset rewinds.
/// </summary>
internal interface ISequenceCursor
{
    bool MoveNext();

    object Current { get; }

    void Reset();
}
