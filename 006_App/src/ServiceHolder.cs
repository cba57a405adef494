using LegacyRouterConfigurator.APIClient;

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

    /// <summary>The domain's root folder with the other folders, or null when the request fails.</summary>
    public DirectoryFolderResponse GetDirectoryFolders()
    {
        ApiErrorKind errorKind;
        return WebApiRequest.Send<DirectoryFolderResponse>(_factory, WebApiRequest.DirectoryFoldersPath, null, out errorKind);
    }
}
