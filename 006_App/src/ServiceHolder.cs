/// <summary>
/// Only holds the factory. No null check is done here.
/// </summary>
internal sealed class ServiceHolder
{
    private readonly IEntityFactory _factory;

    public ServiceHolder(IEntityFactory factory)
    {
        _factory = factory;
    }
}
