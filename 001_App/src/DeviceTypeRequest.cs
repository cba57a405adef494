/// <summary>
/// The helper service's SetUEANdisDeviceType command: the type of the virtual adapter to set. The
/// adapter client (AdapterCommandClient) names the field m_iUEANdisDeviceType, the SDK's
/// NetworkConfigurator Type.
/// </summary>
[BinaryContract]
internal sealed class DeviceTypeRequest
{
    [FieldId(0)]
    public int Type;

    public int m_iUEANdisDeviceType
    {
        get { return Type; }
        set { Type = value; }
    }
}
