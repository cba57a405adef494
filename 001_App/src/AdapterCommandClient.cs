/*
 * Sends adapter, address, routing and service commands through a pipe client, then blocks the
 * caller until a reply sets one of two events or a time limit passes. Instance builds one shared
 * object under a lock and runs Init, which creates every event pair and registers OnProcessCommand
 * as the pipe's message handler. On every call, Instance then runs WaitRDPServer, which connects
 * the pipe. Each public command method sends its CommandCode, with a request object when it has
 * arguments, and waits with WaitAny on its own Finish/Error pair. Finish gives true, Error gives
 * false and a timeout throws; incoming messages reach OnProcessCommand, which picks a handler by
 * message id.
 */
using System;
using System.Collections.Generic;
using System.Threading;

sealed partial class AdapterCommandClient
{
    /// <summary>
    /// Guards creation of the single instance, so only the first caller that finds the field null
    /// inside the lock builds it.
    /// </summary>
    static private Object s_oConnectionsLock = new object();
    /// <summary>
    /// Volatile, so a thread that reads it outside the lock sees the reference only after the
    /// writes Init made to that instance.
    /// </summary>
    static private volatile AdapterCommandClient m_oIPv8Manager;

    /// <summary>
    /// Carries every command out and every reply in; Init creates it and adds the handler, and
    /// WaitRDPServer connects it.
    /// </summary>
    PipeClient m_Hras;
    /// <summary>
    /// Each command owns one pair, waited on with Finish at index 0 and Error at index 1. The
    /// fields are private, so only code in this class can set them. As AutoResetEvents, one set
    /// releases one wait. A set made while no call is waiting stays signaled until the next wait on
    /// that pair.
    /// </summary>
    System.Threading.AutoResetEvent m_vClearARPCacheFinish;
    System.Threading.AutoResetEvent m_vClearARPCacheError;

    System.Threading.AutoResetEvent m_vClearUEAAddressesFinish;
    System.Threading.AutoResetEvent m_vClearUEAAddressesError;

    System.Threading.AutoResetEvent m_vAddUEAAddressesFinish;
    System.Threading.AutoResetEvent m_vAddUEAAddressesError;

    System.Threading.AutoResetEvent m_vSetAdapterIPFinish;
    System.Threading.AutoResetEvent m_vSetAdapterIPError;

    System.Threading.AutoResetEvent m_vDeleteAdapterAllDnsAddressesFinish;
    System.Threading.AutoResetEvent m_vDeleteAdapterAllDnsAddressesError;

    System.Threading.AutoResetEvent m_vDeleteAdapterAllWinsAddressesFinish;
    System.Threading.AutoResetEvent m_vDeleteAdapterAllWinsAddressesError;

    System.Threading.AutoResetEvent m_vStartSecFinish;
    System.Threading.AutoResetEvent m_vStartSecError;

    System.Threading.AutoResetEvent m_vStartUSBFinish;
    System.Threading.AutoResetEvent m_vStartUSBError;

    System.Threading.AutoResetEvent m_vSetUEANdisDeviceTypeFinish;
    System.Threading.AutoResetEvent m_vSetUEANdisDeviceTypeError;

    System.Threading.AutoResetEvent m_vAddRoutingFinish;
    System.Threading.AutoResetEvent m_vAddRoutingError;

    System.Threading.AutoResetEvent m_vDeleteRoutingFinish;
    System.Threading.AutoResetEvent m_vDeleteRoutingError;

    /// <summary>
    /// Returns the shared client and creates it on first use. The null check runs twice: outside
    /// the lock for the common path, and inside so that two threads racing past the first check
    /// build only one instance. The Connect in WaitRDPServer runs on every call, not only on the
    /// first.
    /// </summary>
    public static AdapterCommandClient Instance()
    {
        if (m_oIPv8Manager == null)
        {
            lock (s_oConnectionsLock)
            {
                if (m_oIPv8Manager == null)
                {
                    AdapterCommandClient oManager = new AdapterCommandClient();

                    // Init runs before the field is assigned, so a thread that passes the outer
                    // null check only ever sees an instance whose events and pipe are set.
                    oManager.Init();
                    m_oIPv8Manager = oManager;
                }
            }
        }

        // Open Connection
        m_oIPv8Manager.WaitRDPServer();

        return m_oIPv8Manager;
    }

    /// <summary>
    /// Sends ClearARPCache with no payload and waits up to 30 000 ms. It returns true if Finish is
    /// set first and false if Error is. When neither is set in time, WaitAny reports
    /// WaitHandle.WaitTimeout, and that becomes an exception, not a false result.
    /// </summary>
    public bool ClearArpCache()
    {
        Logger.Log("ClearARPCache Start.");

        m_Hras.SendMessage(CommandCode.ClearARPCache);

        // WaitAny returns the array index of the event that released it, so this array order
        // (Finish, then Error) fixes what 0 and 1 mean below.
        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vClearARPCacheFinish, m_vClearARPCacheError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("ClearARPCache Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739878288));
        }
    }

    /// <summary>
    /// Follows the same send-and-wait flow as ClearArpCache for ClearUEAIPAddresses, on its own
    /// event pair and with the same 30 000 ms limit.
    /// </summary>
    public bool ClearUeaIpAddresses()
    {
        Logger.Log("ClearUEAIPAddresses Start.");

        m_Hras.SendMessage(CommandCode.ClearUEAIPAddresses);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vClearUEAAddressesFinish, m_vClearUEAAddressesError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("ClearUEAIPAddresses Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739878186));
        }
    }

    /// <summary>
    /// Sends both lists in one NameSet, with lstIPAddress as Names and lstSubMask as Aliases. The
    /// method does not read the lists itself, so their contents and lengths go into the request as
    /// given.
    /// </summary>
    public bool AddIpAddressesToUea(List<string> lstIPAddress, List<string> lstSubMask)
    {
        Logger.Log("AddIPAddressesToUEA Start.");

        NameSet oIPAddressCommandUnit = new NameSet();

        oIPAddressCommandUnit.Names = lstIPAddress;
        oIPAddressCommandUnit.Aliases = lstSubMask;

        m_Hras.SendMessageWithPayload<NameSet>(CommandCode.AddIPAddressesToUEA, oIPAddressCommandUnit);

        // Waits 90 000 ms, three times the 30 000 ms most commands here use. A timeout still
        // throws instead of returning false.
        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vAddUEAAddressesFinish, m_vAddUEAAddressesError }, 90000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("AddIPAddressesToUEA Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739877918));
        }
    }

    /// <summary>
    /// Fills the AdapterIpRequest with all four values whatever bUseDHCP is. Only the log line
    /// depends on the flag: it names the address and mask only when DHCP is off. The wait lasts up
    /// to 90 000 ms.
    /// </summary>
    public bool SetAdapterIp(string sAdapterName, bool bUseDHCP, string sIPAddress, string sSubMask)
    {
        if (bUseDHCP == true)
        {
            Logger.Log("SetAdapterIP Start. [sAdapterName]=[" + sAdapterName + "] [bUseDHCP]=[" + bUseDHCP.ToString());
        }
        else
        {
            Logger.Log("SetAdapterIP Start. [sAdapterName]=[" + sAdapterName + "] [sIPAddress]=[" + sIPAddress + "] [sSubMask]=[" + sSubMask);
        }

        AdapterIpRequest oSetAdapterIPCommandUnit = new AdapterIpRequest();

        oSetAdapterIPCommandUnit.m_sAdapterName = sAdapterName;
        oSetAdapterIPCommandUnit.m_sIPAddress = sIPAddress;
        oSetAdapterIPCommandUnit.m_sSubMask = sSubMask;
        oSetAdapterIPCommandUnit.m_bUseDHCP = bUseDHCP;

        m_Hras.SendMessageWithPayload<AdapterIpRequest>(CommandCode.SetAdapterIP, oSetAdapterIPCommandUnit);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vSetAdapterIPFinish, m_vSetAdapterIPError }, 90000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            // Both this message and the one for an unexpected index include sAdapterName, so the
            // adapter that failed appears in the exception text.
            throw new Exception(ResourceStrings.blv(739878797) + sAdapterName + "] Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739878797) + sAdapterName + ResourceStrings.blv(739878722));
        }
    }
     
    /// <summary>
    /// Sends the adapter name in a DnsDeleteRequest and waits up to 30 000 ms on the DNS event
    /// pair.
    /// </summary>
    public bool DeleteAdapterDnsAddresses(string sAdapterName)
    {
        Logger.Log("DeleteAdapterAllDnsAddresses Start. [sAdapterName]=[" + sAdapterName + "]");

        DnsDeleteRequest oDeleteAdapterGatewayCommandUnit = new DnsDeleteRequest();

        oDeleteAdapterGatewayCommandUnit.m_sAdapterName = sAdapterName;

        m_Hras.SendMessageWithPayload<DnsDeleteRequest>(CommandCode.DeleteAdapterAllDnsAddresses, oDeleteAdapterGatewayCommandUnit);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vDeleteAdapterAllDnsAddressesFinish, m_vDeleteAdapterAllDnsAddressesError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception(ResourceStrings.blv(739878715) + sAdapterName + "] Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739878715) + sAdapterName + ResourceStrings.blv(739878653));
        }
    }

    /// <summary>
    /// Follows the same flow as DeleteAdapterDnsAddresses, but with a WinsDeleteRequest and a
    /// separate WINS event pair. Both methods use the same exception prefix, and their messages for
    /// an unexpected index differ only in the suffix.
    /// </summary>
    public bool DeleteAdapterWinsAddresses(string sAdapterName)
    {
        Logger.Log("DeleteAdapterAllWinsAddresses Start. [sAdapterName]=[" + sAdapterName + "]");

        WinsDeleteRequest oDeleteAdapterGatewayCommandUnit = new WinsDeleteRequest();

        oDeleteAdapterGatewayCommandUnit.m_sAdapterName = sAdapterName;

        m_Hras.SendMessageWithPayload<WinsDeleteRequest>(CommandCode.DeleteAdapterAllWinsAddresses, oDeleteAdapterGatewayCommandUnit);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vDeleteAdapterAllWinsAddressesFinish, m_vDeleteAdapterAllWinsAddressesError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception(ResourceStrings.blv(739878715) + sAdapterName + "] Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739878715) + sAdapterName + ResourceStrings.blv(739878524));
        }
    }

    /// <summary>
    /// Sends StartSECService with no payload. Unlike most methods here, both failure messages are
    /// literals: "Timeout" for an elapsed wait and a bare message otherwise.
    /// </summary>
    public bool StartSecService()
    {
        Logger.Log("StartSecService Start.");

        m_Hras.SendMessage(CommandCode.StartSECService);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vStartSecFinish, m_vStartSecError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("StartSecService Timeout");
        }
        else
        {
            throw new Exception("StartSecService!");
        }
    }

    /// <summary>
    /// Sends StartUSBService with no payload and waits 30 000 ms on its own pair, so a reply meant
    /// for StartSecService cannot release this wait.
    /// </summary>
    public bool StartUsbService()
    {
        Logger.Log("StartUSBService Start.");

        m_Hras.SendMessage(CommandCode.StartUSBService);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vStartUSBFinish, m_vStartUSBError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("StartUSBService Timeout");
        }
        else
        {
            throw new Exception("StartUSBService!");
        }
    }

    /// <summary>
    /// Wraps the integer in a DeviceTypeRequest with no range check here. The result follows the
    /// same rule as the other commands: true on Finish, false on Error, an exception on timeout.
    /// </summary>
    public bool SetUeaDeviceType(int iUEANdisDeviceType)
    {
        Logger.Log("SetUEANdisDeviceType Start.");

        DeviceTypeRequest oSetUEANdisDeviceTypeCommandUnit = new DeviceTypeRequest();

        oSetUEANdisDeviceTypeCommandUnit.m_iUEANdisDeviceType = iUEANdisDeviceType;

        m_Hras.SendMessageWithPayload<DeviceTypeRequest>(CommandCode.SetUEANdisDeviceType, oSetUEANdisDeviceTypeCommandUnit);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vSetUEANdisDeviceTypeFinish, m_vSetUEANdisDeviceTypeError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("SetUEANdisDeviceType Timeout");
        }
        else
        {
            throw new Exception("SetUEANdisDeviceType Error");
        }
    }

    /// <summary>
    /// Sends the rules as the Blocks of a BlockList and waits 30 000 ms on the add event pair.
    /// </summary>
    public bool AddRoutingRules(List<Bibliography> listRoutingRules)
    {
        Logger.Log("AddRoutingRules Start.");

        BlockList oRoutingCommandUnit = new BlockList();

        oRoutingCommandUnit.Blocks = listRoutingRules;

        m_Hras.SendMessageWithPayload<BlockList>(CommandCode.AddRoutingRules, oRoutingCommandUnit);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vAddRoutingFinish, m_vAddRoutingError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("AddRoutingRules Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739879887));
        }
    }

    /// <summary>
    /// Sends the rules in a RoutingRuleDeleteRequest rather than the BlockList that AddRoutingRules
    /// uses. It waits on a separate delete pair, so a reply to an add cannot release a delete wait.
    /// </summary>
    public bool DeleteRoutingRules(List<Bibliography> listRoutingRules)
    {
        Logger.Log("DeleteRoutingRules Start.");

        RoutingRuleDeleteRequest oRoutingCommandUnit = new RoutingRuleDeleteRequest();

        oRoutingCommandUnit.m_listRoutingRules = listRoutingRules;

        m_Hras.SendMessageWithPayload<RoutingRuleDeleteRequest>(CommandCode.DeleteRoutingRules, oRoutingCommandUnit);

        int iEventIndex = System.Threading.WaitHandle.WaitAny(new System.Threading.AutoResetEvent[] { m_vDeleteRoutingFinish, m_vDeleteRoutingError }, 30000);

        if (iEventIndex == 0)
        {
            return true;
        }
        else if (iEventIndex == 1)
        {
            return false;
        }
        else if (iEventIndex == System.Threading.WaitHandle.WaitTimeout)
        {
            throw new Exception("DeleteRoutingRules Timeout");
        }
        else
        {
            throw new Exception(ResourceStrings.blv(739879780));
        }
    }

    /// <summary>
    /// Creates every event pair unsignaled, so no command can see a result before it has sent
    /// anything; then it creates the pipe client and registers the handler. Instance calls this
    /// once, before it publishes the object and before any Connect.
    /// </summary>
    void Init()
    {
        // Event
        m_vClearARPCacheFinish = new System.Threading.AutoResetEvent(false);
        m_vClearARPCacheError = new System.Threading.AutoResetEvent(false);

        m_vClearUEAAddressesFinish = new System.Threading.AutoResetEvent(false);
        m_vClearUEAAddressesError = new System.Threading.AutoResetEvent(false);

        m_vAddUEAAddressesFinish = new System.Threading.AutoResetEvent(false);
        m_vAddUEAAddressesError = new System.Threading.AutoResetEvent(false);

        m_vSetAdapterIPFinish = new System.Threading.AutoResetEvent(false);
        m_vSetAdapterIPError = new System.Threading.AutoResetEvent(false);

        m_vDeleteAdapterAllDnsAddressesFinish = new System.Threading.AutoResetEvent(false);
        m_vDeleteAdapterAllDnsAddressesError = new System.Threading.AutoResetEvent(false);

        m_vDeleteAdapterAllWinsAddressesFinish = new System.Threading.AutoResetEvent(false);
        m_vDeleteAdapterAllWinsAddressesError = new System.Threading.AutoResetEvent(false);

        m_vStartSecFinish = new System.Threading.AutoResetEvent(false);
        m_vStartSecError = new System.Threading.AutoResetEvent(false);

        m_vStartUSBFinish = new System.Threading.AutoResetEvent(false);
        m_vStartUSBError = new System.Threading.AutoResetEvent(false);

        m_vSetUEANdisDeviceTypeFinish = new System.Threading.AutoResetEvent(false);
        m_vSetUEANdisDeviceTypeError = new System.Threading.AutoResetEvent(false);

        m_vAddRoutingFinish = new System.Threading.AutoResetEvent(false);
        m_vAddRoutingError = new System.Threading.AutoResetEvent(false);

        m_vDeleteRoutingFinish = new System.Threading.AutoResetEvent(false);
        m_vDeleteRoutingError = new System.Threading.AutoResetEvent(false);

        m_Hras = new PipeClient("Melon_C#_Hras");

        // The handler is added here, before WaitRDPServer ever calls Connect on this client.
        m_Hras.AddHandler(new PipeClient.MessageHandler(OnProcessCommand));
    }

    /// <summary>
    /// Instance calls this on every access, so each call to Instance triggers a Connect on the same
    /// shared pipe client.
    /// </summary>
    void WaitRDPServer()
    {
        m_Hras.Connect();
    }

    /// <summary>
    /// Casts the header's MessageId to CommandCode and passes the payload to the matching On
    /// method. Each matched case returns at once, so the error log below runs only for an id with
    /// no case, and such a message gets no other handling here.
    /// </summary>
    void OnProcessCommand(MessagePacket oMsg)
    {
        switch ((CommandCode)oMsg.Header.MessageId)
        {
            case CommandCode.ClearARPCache:
                OnClearARPCache(oMsg.Payload);
                return;


            case CommandCode.ClearUEAIPAddresses:
                OnClearUEAIPAddresses(oMsg.Payload);
                return;


            case CommandCode.AddIPAddressesToUEA:
                OnAddIPAddressesToUEA(oMsg.Payload);
                return;


            case CommandCode.SetAdapterIP:
                OnSetAdapterIP(oMsg.Payload);
                return;


            case CommandCode.DeleteAdapterAllDnsAddresses:
                OnDeleteAdapterAllDnsAddresses(oMsg.Payload);
                return;

            case CommandCode.DeleteAdapterAllWinsAddresses:
                OnDeleteAdapterAllWinsAddresses(oMsg.Payload);
                return;

            case CommandCode.StartSECService:
                OnStartSECService(oMsg.Payload);
                return;

            case CommandCode.StartUSBService:
                OnStartUSBService(oMsg.Payload);
                return;

            case CommandCode.SetUEANdisDeviceType:
                OnSetUEANdisDeviceType(oMsg.Payload);
                return;

            case CommandCode.AddRoutingRules:
                OnAddRoutingRules(oMsg.Payload);
                return;

            case CommandCode.DeleteRoutingRules:
                OnDeleteRoutingRules(oMsg.Payload);
                return;

            default:
                break;
        }

        // Reached only through the default case, that is, for a message id that no case above
        // matches.
        Logger.LogError(ResourceStrings.blv(739879628));
    }
}
