/// <summary>
/// Holds the entity factory passed in at construction.
/// </summary>
internal sealed class ServiceHolder3
{
    private readonly IEntityFactory _entityFactory;

    public ServiceHolder3(IEntityFactory entityFactory)
    {
        _entityFactory = entityFactory;
    }
}
