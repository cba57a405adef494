/*
 * Turns network and service requests into blocking calls on a CommandChannel that answers
 * asynchronously. Each public command method posts a ServiceCommand with SetEvent, then waits on
 * its own pair of AutoResetEvents, success first and failure second. The handler attached in Init
 * routes every reply by its SECType to an On... method, which sets the success event when State is
 * Success and the failure event otherwise. GetInstance builds the single instance and runs Init
 * before publishing it, so the events and handler exist before any command can be sent. A wait
 * that ends without either event throws an exception prefixed with m_strLanguageKey.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using SECCommon;

internal sealed partial class NetworkConfigurator
{
    /// <summary>
    /// Double-checked locking: the outer test avoids the lock once the instance exists, and the
    /// inner test keeps two threads that both saw null from building two instances and two
    /// channels.
    /// </summary>
    public static NetworkConfigurator GetInstance()
    {
        if (_instance == null)
        {
            lock (padlock)
            {
                if (_instance == null)
                {
                    NetworkConfigurator instance = new NetworkConfigurator();
                    instance.Init();
                    // The instance is stored only after Init has finished, and Volatile.Write
                    // keeps those writes from being reordered after the publish, so a caller that
                    // skips the lock never gets a half-built object.
                    Volatile.Write(ref _instance, instance);
                }
            }
        }

        // Runs on every call, not only the first, so each caller goes through the channel's
        // service check before using the instance.
        _instance.CheckSECService();

        return _instance;
    }

    /// <summary>
    /// Posts ClearARPCache with no payload and blocks the calling thread for up to 30000 ms; true
    /// and false both mean the service answered, while no answer throws.
    /// </summary>
    public bool ClearArpCache()
    {
        Logger.Log("ClearARPCache");

        _bsecHelper.SetEvent(ServiceCommand.ClearARPCache);

        int index;
        // The array order gives WaitAny's index its meaning: index 0 is the success event and
        // index 1 the failure event, so swapping them would invert the result.
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _ClearARPCacheOk, _ClearARPCacheFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            // False means the service replied with a non-success state; no failure reason is
            // passed back to the caller.
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            // The exception text starts with m_strLanguageKey, the same value passed to the
            // CommandChannel in Init.
            throw (new Exception($"{m_strLanguageKey} clearARP timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} System Error"));
        }
    }

    /// <summary>
    /// Same post-and-wait sequence as ClearArpCache, matched by the handler on ClearUEAIPAddresses
    /// and signalled on the _ClearUEAIPAddress pair, with a 30000 ms limit.
    /// </summary>
    public bool ClearUeaIpAddresses()
    {
        Logger.Log("ClearARPCache");

        _bsecHelper.SetEvent(ServiceCommand.ClearUEAIPAddresses);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _ClearUEAIPAddressOk, _ClearUEAIPAddressFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} clear UEA IP address timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} System Error"));
        }
    }

    /// <summary>
    /// Both lists go to the service unchanged in one IpAddressesRequest; nothing here checks their
    /// lengths or contents.
    /// </summary>
    public bool AddIpAddressesToUea(List<string> ip_list, List<string> mask_list)
    {
        Logger.Log("AddIPAddresses");
        IpAddressesRequest param = new IpAddressesRequest();
        param.ips = ip_list;
        param.masks = mask_list;

        // SetEvent receives the request object as the payload for this command; commands that
        // carry no data use the one-argument overload.
        _bsecHelper.SetEvent(ServiceCommand.AddIPAddressesToUEA, param);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _AddIPAddressesOk, _AddIPAddressesFail };
        // This command, like SetAdapterIp, waits 90000 ms instead of the 30000 ms used by the
        // others.
        index = WaitHandle.WaitAny(waitEvents, 90000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} AddIPAddresses timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} AddIPAddresses System Error"));
        }
    }

    /// <summary>
    /// The log line differs by bDisableManual, but the request always carries strIP, strMask and
    /// the flag together, so the service receives the address values even when manual settings are
    /// being disabled.
    /// </summary>
    public bool SetAdapterIp(string strHostName, bool bDisableManual, string strIP, string strMask)
    {
        if (bDisableManual)
            Logger.Log($"SetAdapterIPAddress:{strHostName}, disable manual:{bDisableManual}");
        else
            Logger.Log($"SetAdapterIPAddress:{strHostName}, enable manual IP:{strIP}, Mask:{strMask}");

        AdapterIpRequest param = new AdapterIpRequest();
        param.HostName = strHostName;
        param.IP = strIP;
        param.Mask = strMask;
        param.Disable = bDisableManual;

        _bsecHelper.SetEvent(ServiceCommand.SetAdapterIP, param);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _SetAdapterIPOk, _SetAdapterIPFail };
        // 90000 ms lets this call block for up to a minute and a half before the timeout
        // exception.
        index = WaitHandle.WaitAny(waitEvents, 90000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            // The adapter name is put into the message so a caller handling several adapters can
            // tell which one timed out.
            throw (new Exception($"{m_strLanguageKey} SetAdapterIPAddress {strHostName} timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} SetAdapterIPAddress {strHostName} System Error"));
        }
    }

    /// <summary>
    /// Sends the adapter name as StringInParam of a DeleteDnsRequest and waits 30000 ms for the
    /// reply the handler routes on DeleteAdapterAllDnsAddresses.
    /// </summary>
    public bool DeleteAdapterDnsAddresses(string strHostName)
    {
        Logger.Log($"DeleteAdapterAddresses:{strHostName}, Dns IP:");

        DeleteDnsRequest param = new DeleteDnsRequest();
        param.StringInParam = strHostName;

        _bsecHelper.SetEvent(ServiceCommand.DeleteAdapterAllDnsAddresses, param);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _DeleteAdapterAllDnsAddressesOk, _DeleteAdapterAllDnsAddressesFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} DeleteAdapterAddresses {strHostName} Dns timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} DeleteAdapterAddresses {strHostName} Dns System Error"));
        }
    }

    /// <summary>
    /// Mirrors DeleteAdapterDnsAddresses with a DeleteWinsRequest, the
    /// DeleteAdapterAllWinsAddresses command and its own event pair, so the two deletions never
    /// share a wait.
    /// </summary>
    public bool DeleteAdapterWinsAddresses(string strHostName)
    {
        Logger.Log($"DeleteAdapterAddresses:{strHostName}, Wins IP:");

        DeleteWinsRequest param = new DeleteWinsRequest();
        param.StringInParam = strHostName;

        _bsecHelper.SetEvent(ServiceCommand.DeleteAdapterAllWinsAddresses, param);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _DeleteAdapterAllWinsAddressesOk, _DeleteAdapterAllWinsAddressesFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} DeleteAdapterAddresses {strHostName} Wins timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} DeleteAdapterAddresses {strHostName} Wins System Error"));
        }
    }


    /// <summary>
    /// Posts StartSECService with no payload; the reply is matched on the same command value and
    /// signals the _StartSecService pair.
    /// </summary>
    public bool StartSecService()
    {
        Logger.Log($"StartSecService");

        _bsecHelper.SetEvent(ServiceCommand.StartSECService);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _StartSecServiceOk, _StartSecServiceFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} StartSecService timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} System Error"));
        }
    }

    /// <summary>
    /// Posts StartUSBService with no payload and reports the answer from the _StartUsbService pair,
    /// waiting at most 30000 ms.
    /// </summary>
    public bool StartUsbService()
    {
        Logger.Log($"StartOrRestartUsbService");

        _bsecHelper.SetEvent(ServiceCommand.StartUSBService);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _StartUsbServiceOk, _StartUsbServiceFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} StartOrRestartUsbService timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} System Error"));
        }
    }

    /// <summary>
    /// type is passed through as an int with no range check here; the service's reply alone decides
    /// between true and false.
    /// </summary>
    public bool SetUeaNdisDeviceType(int type)
    {
        Logger.Log($"SetUeaNdisDeviceType");

        DeviceTypeRequest param = new DeviceTypeRequest();
        param.Type = type;

        _bsecHelper.SetEvent(ServiceCommand.SetUEANdisDeviceType, param);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _SetUeaNdisDeviceTypeOk, _SetUeaNdisDeviceTypeFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} SetUeaNdisDeviceType timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} System Error"));
        }
    }

    /// <summary>
    /// The rules travel in a BlockList under Blocks, while DeleteRoutingRules uses a
    /// DeleteRoutingRulesRequest; the success and failure events are the _AddRoutingRoutes pair.
    /// </summary>
    public bool AddRoutingRules(List<RoutingRule> rules)
    {
        Logger.Log($"AddRoutingRules");

        BlockList param = new BlockList();
        param.Blocks = rules;

        _bsecHelper.SetEvent(ServiceCommand.AddRoutingRules, param);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _AddRoutingRoutesOk, _AddRoutingRoutesFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} AddRoutingRules timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} System Error"));
        }
    }

    /// <summary>
    /// Posts DeleteRoutingRules with the rules in a DeleteRoutingRulesRequest and waits 30000 ms on
    /// the _DeleteRoutingRule pair.
    /// </summary>
    public bool DeleteRoutingRules(List<RoutingRule> rules)
    {
        Logger.Log($"DeleteRoutingRule");

        DeleteRoutingRulesRequest param = new DeleteRoutingRulesRequest();
        param.Rules = rules;

        _bsecHelper.SetEvent(ServiceCommand.DeleteRoutingRules, param);

        int index;
        AutoResetEvent[] waitEvents = new AutoResetEvent[2] { _DeleteRoutingRuleOk, _DeleteRoutingRuleFail };
        index = WaitHandle.WaitAny(waitEvents, 30000);

        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
            return false;
        }
        else if (index == WaitHandle.WaitTimeout)
        {
            throw (new Exception($"{m_strLanguageKey} DeleteRoutingRule timeout"));
        }
        else
        {
            throw (new Exception($"{m_strLanguageKey} System Error"));
        }
    }

    /// <summary>
    /// Every event starts non-signalled, so no wait can end in success or failure before a reply
    /// has set it.
    /// </summary>
    private void Init()
    {
        _ClearARPCacheOk = new AutoResetEvent(false);
        _ClearARPCacheFail = new AutoResetEvent(false);
        _ClearUEAIPAddressOk = new AutoResetEvent(false);
        _ClearUEAIPAddressFail = new AutoResetEvent(false);
        _AddIPAddressesOk = new AutoResetEvent(false);
        _AddIPAddressesFail = new AutoResetEvent(false);
        _SetAdapterIPOk = new AutoResetEvent(false);
        _SetAdapterIPFail = new AutoResetEvent(false);
        _DeleteAdapterAllDnsAddressesOk = new AutoResetEvent(false);
        _DeleteAdapterAllDnsAddressesFail = new AutoResetEvent(false);
        _DeleteAdapterAllWinsAddressesOk = new AutoResetEvent(false);
        _DeleteAdapterAllWinsAddressesFail = new AutoResetEvent(false);
        _StartSecServiceOk = new AutoResetEvent(false);
        _StartSecServiceFail = new AutoResetEvent(false);
        _StartUsbServiceOk = new AutoResetEvent(false);
        _StartUsbServiceFail = new AutoResetEvent(false);
        _SetUeaNdisDeviceTypeOk = new AutoResetEvent(false);
        _SetUeaNdisDeviceTypeFail = new AutoResetEvent(false);
        _AddRoutingRoutesOk = new AutoResetEvent(false);
        _AddRoutingRoutesFail = new AutoResetEvent(false);
        _DeleteRoutingRuleOk = new AutoResetEvent(false);
        _DeleteRoutingRuleFail = new AutoResetEvent(false);

        // The channel and its handler are created after the events, because the handler sets those
        // events when replies arrive.
        _bsecHelper = new CommandChannel(m_strLanguageKey);
        _bsecHelper.AddEvent(new CommandChannel.CommandHandler((bsecEvent) =>
        {
            // Dispatch uses the command type carried by the reply's Event, so each case must name
            // the same ServiceCommand its sending method posted, or that method will time out.
            switch (bsecEvent.Event.SECType)
            {
                case ServiceCommand.ClearARPCache:
                    OnClearARPCacheResult(bsecEvent.Result);
                    break;
                case ServiceCommand.ClearUEAIPAddresses:
                    OnClearUEAIPAddressResult(bsecEvent.Result);
                    break;
                case ServiceCommand.AddIPAddressesToUEA:
                    OnAddIPAddressResult(bsecEvent.Result);
                    break;
                case ServiceCommand.SetAdapterIP:
                    OnSetAdapterIPResult(bsecEvent.Result);
                    break;
                case ServiceCommand.DeleteAdapterAllDnsAddresses:
                    OnDeleteAdapterAllDnsAddressesResult(bsecEvent.Result);
                    break;
                case ServiceCommand.DeleteAdapterAllWinsAddresses:
                    OnDeleteAdapterAllWinsAddressesResult(bsecEvent.Result);
                    break;
                case ServiceCommand.StartSECService:
                    OnStartSecServiceResult(bsecEvent.Result);
                    break;
                case ServiceCommand.StartUSBService:
                    OnStartUsbServiceResult(bsecEvent.Result);
                    break;
                case ServiceCommand.SetUEANdisDeviceType:
                    OnSetUeaNdisDeviceType(bsecEvent.Result);
                    break;
                case ServiceCommand.AddRoutingRules:
                    OnAddRoutingRule(bsecEvent.Result);
                    break;
                case ServiceCommand.DeleteRoutingRules:
                    OnDeleteRoutingRule(bsecEvent.Result);
                    break;
                default:
                    // A reply for any other command is logged and dropped without setting an
                    // event.
                    Logger.Error("Unknow Op");
                    break;

            }
        }));

    }

    /// <summary>
    /// Forwards to the channel; GetInstance calls it on every access.
    /// </summary>
    private void CheckSECService()
    {
        _bsecHelper.CheckSecService();
    }

    #region Events
    /// <summary>
    /// Each result handler maps State Success to the Ok event and every other state to the Fail
    /// event; an AutoResetEvent releases one waiting thread and then resets itself.
    /// </summary>
    private void OnClearARPCacheResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _ClearARPCacheOk.Set();
        }
        else
        {
            _ClearARPCacheFail.Set();
        }
    }

    private void OnClearUEAIPAddressResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _ClearUEAIPAddressOk.Set();
        }
        else
        {
            _ClearUEAIPAddressFail.Set();
        }
    }

    private void OnAddIPAddressResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _AddIPAddressesOk.Set();
        }
        else
        {
            _AddIPAddressesFail.Set();
        }
    }

    private void OnSetAdapterIPResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _SetAdapterIPOk.Set();
        }
        else
        {
            _SetAdapterIPFail.Set();
        }
    }

    private void OnDeleteAdapterAllDnsAddressesResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _DeleteAdapterAllDnsAddressesOk.Set();
        }
        else
        {
            _DeleteAdapterAllDnsAddressesFail.Set();
        }
    }

    private void OnDeleteAdapterAllWinsAddressesResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _DeleteAdapterAllWinsAddressesOk.Set();
        }
        else
        {
            _DeleteAdapterAllWinsAddressesFail.Set();
        }
    }

    /// <summary>
    /// Signals the pair that StartSecService waits on.
    /// </summary>
    private void OnStartSecServiceResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _StartSecServiceOk.Set();
        }
        else
        {
            _StartSecServiceFail.Set();
        }
    }

    private void OnStartUsbServiceResult(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _StartUsbServiceOk.Set();
        }
        else
        {
            _StartUsbServiceFail.Set();
        }
    }

    private void OnSetUeaNdisDeviceType(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _SetUeaNdisDeviceTypeOk.Set();
        }
        else
        {
            _SetUeaNdisDeviceTypeFail.Set();
        }
    }

    /// <summary>
    /// Sets the _AddRoutingRoutes pair, which AddRoutingRules waits on.
    /// </summary>
    private void OnAddRoutingRule(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _AddRoutingRoutesOk.Set();
        }
        else
        {
            _AddRoutingRoutesFail.Set();
        }
    }

    private void OnDeleteRoutingRule(SECResult result)
    {
        if (result.State == SECState.Success)
        {
            _DeleteRoutingRuleOk.Set();
        }
        else
        {
            _DeleteRoutingRuleFail.Set();
        }
    }
    #endregion

    /// <summary>
    /// Guards only instance creation in GetInstance; the command calls take no lock.
    /// </summary>
    private static object padlock = new object();
    /// <summary>
    /// Set once, through Volatile.Write, after Init has run.
    /// </summary>
    private static NetworkConfigurator _instance = null;

    /// <summary>
    /// Created in Init; both the command methods and the reply handler go through it.
    /// </summary>
    private CommandChannel _bsecHelper = null;
    /// <summary>
    /// Each command owns one Ok/Fail pair below: the reply handler sets one of them and the
    /// matching public method waits on both.
    /// </summary>
    private AutoResetEvent _ClearARPCacheOk;
    private AutoResetEvent _ClearARPCacheFail;
    private AutoResetEvent _ClearUEAIPAddressOk;
    private AutoResetEvent _ClearUEAIPAddressFail;
    private AutoResetEvent _AddIPAddressesOk;
    private AutoResetEvent _AddIPAddressesFail;
    private AutoResetEvent _SetAdapterIPOk;
    private AutoResetEvent _SetAdapterIPFail;
    private AutoResetEvent _DeleteAdapterAllDnsAddressesOk;
    private AutoResetEvent _DeleteAdapterAllDnsAddressesFail;
    private AutoResetEvent _DeleteAdapterAllWinsAddressesOk;
    private AutoResetEvent _DeleteAdapterAllWinsAddressesFail;
    private AutoResetEvent _StartSecServiceOk;
    private AutoResetEvent _StartSecServiceFail;
    private AutoResetEvent _StartUsbServiceOk;
    private AutoResetEvent _StartUsbServiceFail;
    private AutoResetEvent _SetUeaNdisDeviceTypeOk;
    private AutoResetEvent _SetUeaNdisDeviceTypeFail;
    private AutoResetEvent _AddRoutingRoutesOk;
    private AutoResetEvent _AddRoutingRoutesFail;
    private AutoResetEvent _DeleteRoutingRuleOk;
    private AutoResetEvent _DeleteRoutingRuleFail;
}
