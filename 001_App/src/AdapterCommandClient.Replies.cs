using System.Collections.Generic;
using System.Threading;

/// <summary>
/// The other half of AdapterCommandClient: the records its requests carry over the pipe and the reply
/// handlers OnProcessCommand routes to. The records are binary contracts like the SDK's (Serializer
/// writes structs only), with the fields in the order the requests fill them.
/// </summary>
sealed partial class AdapterCommandClient
{
    [BinaryContract]
    internal struct NameSet
    {
        [FieldId(0)]
        public List<string> Names;
        [FieldId(1)]
        public List<string> Aliases;
    }

    [BinaryContract]
    internal struct AdapterIpRequest
    {
        [FieldId(0)]
        public string m_sAdapterName;
        [FieldId(1)]
        public string m_sIPAddress;
        [FieldId(2)]
        public string m_sSubMask;
        [FieldId(3)]
        public bool m_bUseDHCP;
    }

    [BinaryContract]
    internal struct DnsDeleteRequest
    {
        [FieldId(0)]
        public string m_sAdapterName;
    }

    [BinaryContract]
    internal struct WinsDeleteRequest
    {
        [FieldId(0)]
        public string m_sAdapterName;
    }

    [BinaryContract]
    internal struct DeviceTypeRequest
    {
        [FieldId(0)]
        public int m_iUEANdisDeviceType;
    }

    /// <summary>The routes to delete; the routes to add go as the SDK's BlockList.</summary>
    [BinaryContract]
    internal struct RoutingRuleDeleteRequest
    {
        [FieldId(0)]
        public List<RoutingRule> m_listRoutingRules;
    }

    /// <summary>The outcome of a command, which the service's reply carries as its payload.</summary>
    internal enum CommandResult
    {
        Success,
        Failure,
    }

    void OnClearARPCache(byte[] payload) => SignalResult(payload, m_vClearARPCacheFinish, m_vClearARPCacheError);

    void OnClearUEAIPAddresses(byte[] payload) => SignalResult(payload, m_vClearUEAAddressesFinish, m_vClearUEAAddressesError);

    void OnAddIPAddressesToUEA(byte[] payload) => SignalResult(payload, m_vAddUEAAddressesFinish, m_vAddUEAAddressesError);

    void OnSetAdapterIP(byte[] payload) => SignalResult(payload, m_vSetAdapterIPFinish, m_vSetAdapterIPError);

    void OnDeleteAdapterAllDnsAddresses(byte[] payload) => SignalResult(payload, m_vDeleteAdapterAllDnsAddressesFinish, m_vDeleteAdapterAllDnsAddressesError);

    void OnDeleteAdapterAllWinsAddresses(byte[] payload) => SignalResult(payload, m_vDeleteAdapterAllWinsAddressesFinish, m_vDeleteAdapterAllWinsAddressesError);

    void OnStartSECService(byte[] payload) => SignalResult(payload, m_vStartSecFinish, m_vStartSecError);

    void OnStartUSBService(byte[] payload) => SignalResult(payload, m_vStartUSBFinish, m_vStartUSBError);

    void OnSetUEANdisDeviceType(byte[] payload) => SignalResult(payload, m_vSetUEANdisDeviceTypeFinish, m_vSetUEANdisDeviceTypeError);

    void OnAddRoutingRules(byte[] payload) => SignalResult(payload, m_vAddRoutingFinish, m_vAddRoutingError);

    void OnDeleteRoutingRules(byte[] payload) => SignalResult(payload, m_vDeleteRoutingFinish, m_vDeleteRoutingError);

    /// <summary>
    /// Wakes the request waiting for this command: its Finish event when the reply reports Success,
    /// its Error event otherwise, a reply without a result included.
    /// </summary>
    static void SignalResult(byte[] payload, AutoResetEvent finish, AutoResetEvent error)
    {
        if (payload != null && payload.Length > 0 && Serializer.Deserialize<CommandResult>(payload) == CommandResult.Success)
        {
            finish.Set();
        }
        else
        {
            error.Set();
        }
    }
}
