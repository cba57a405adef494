/// <summary>
/// A parameterless Initialize step, which IItemEnumerator inherits alongside cursor movement.
/// </summary>
internal interface IInitializable
{
    void Initialize();
}
