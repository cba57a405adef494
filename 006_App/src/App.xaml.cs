using LegacyRouterConfigurator.APIClient;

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

    /// <summary>Registers a router found on the LAN in the signed-in domain's folder.</summary>
    public LanRegisteredDeviceResponse Register(LanRegistrationDeviceRequest request, out ApiErrorKind errorKind)
    {
        return WebApiRequest.Send<LanRegisteredDeviceResponse>(_entityFactory, WebApiRequest.LanRegistrationPath, request, out errorKind);
    }

    /// <summary>Registers a router that will read its configuration from a USB stick.</summary>
    public UsbRegisteredDeviceResponse Register(UsbRegistrationDeviceRequest request, out ApiErrorKind errorKind)
    {
        return WebApiRequest.Send<UsbRegisteredDeviceResponse>(_entityFactory, WebApiRequest.UsbRegistrationPath, request, out errorKind);
    }
}
