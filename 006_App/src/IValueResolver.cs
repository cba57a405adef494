/// <summary>
/// Supplies ServerOptions on demand through a single parameterless Resolve call.
/// </summary>
internal interface IValueResolver
{
    ServerOptions Resolve();
}
