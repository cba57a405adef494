/*
 * Sends network configuration requests through a PipeClient and blocks each caller until a reply
 * or a timeout. A lazily built singleton creates one success and one failure event per request
 * type, builds the client and registers OnPacketReceived before the first connect. Each public
 * request logs, sends a message with or without a payload, then waits on its event pair. Success
 * returns true, failure false, and a timeout or any other wait result throws. Incoming packets are
 * routed by message type to one handler per request type.
 */
using System;
using System.Collections.Generic;
using System.Threading;

sealed partial class RouteManager
{
  private static object syncRoot;
  /// <summary>
  /// volatile matters because the instance is assigned only after Initialize, so the unlocked first
  /// check never sees a half-built object.
  /// </summary>
  private static volatile RouteManager instance;
  /// <summary>
  /// One client carries every request and receives every reply.
  /// </summary>
  private PipeClient pipeClient;
  /// <summary>
  /// Events come in success/failure pairs, one pair per request type, and each pair is waited on
  /// only by its matching request method.
  /// </summary>
  private AutoResetEvent clearArpCacheSucceeded;
  private AutoResetEvent clearArpCacheFailed;
  private AutoResetEvent clearUeaIpAddressesSucceeded;
  private AutoResetEvent clearUeaIpAddressesFailed;
  private AutoResetEvent addIpAddressesSucceeded;
  private AutoResetEvent addIpAddressesFailed;
  private AutoResetEvent setAdapterIpSucceeded;
  private AutoResetEvent setAdapterIpFailed;
  private AutoResetEvent deleteDnsAddressesSucceeded;
  private AutoResetEvent deleteDnsAddressesFailed;
  private AutoResetEvent deleteWinsAddressesSucceeded;
  private AutoResetEvent deleteWinsAddressesFailed;
  private AutoResetEvent startSecServiceSucceeded;
  private AutoResetEvent startUsbServiceSucceeded;
  private AutoResetEvent startSecServiceFailed;
  private AutoResetEvent startUsbServiceFailed;
  private AutoResetEvent setNdisDeviceTypeSucceeded;
  private AutoResetEvent setNdisDeviceTypeFailed;
  private AutoResetEvent addRoutingRulesSucceeded;
  private AutoResetEvent addRoutingRulesFailed;
  private AutoResetEvent deleteRoutingRulesSucceeded;
  private AutoResetEvent deleteRoutingRulesFailed;

  /// <summary>
  /// syncRoot must exist before Instance can take its lock.
  /// </summary>
  static RouteManager() => RouteManager.syncRoot = new object();


  /// <summary>
  /// Only the first caller builds and initializes the instance, and publishes it only after
  /// Initialize finishes. Every call, not just the first, then calls ConnectPipe, so each caller
  /// gets a manager whose client was asked to connect.
  /// </summary>
  public static RouteManager Instance()
  {
    if (RouteManager.instance == null)
    {
      lock (RouteManager.syncRoot)
      {
        if (RouteManager.instance == null)
        {
          RouteManager created = new RouteManager();
          created.Initialize();
          RouteManager.instance = created;
        }
      }
    }
    RouteManager.instance.ConnectPipe();
    return RouteManager.instance;
  }


  public bool ClearArpCache()
  {
    Logger.LogInfo(StringResolver.Resolve(1213804899U));
    this.pipeClient.SendMessage(Message.ClearARPCache);
    // WaitAny returns the index of the signalled event, or WaitHandle.WaitTimeout (258) after
    // 30,000 ms. If both are set, the lower index, success, is reported. An event set after a
    // timeout stays signalled and is consumed by the next wait on this pair.
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.clearArpCacheSucceeded,
      this.clearArpCacheFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213804170U));
      default:
        throw new Exception(StringResolver.Resolve(1213804244U));
    }
  }


  public bool ClearUeaIpAddresses()
  {
    Logger.LogInfo(StringResolver.Resolve(1213804049U));
    this.pipeClient.SendMessage(Message.ClearUEAIPAddresses);
    // Two threads calling the same request at once wait on the same pair, and one set releases
    // only one of them, since an AutoResetEvent resets after freeing a single waiter.
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.clearUeaIpAddressesSucceeded,
      this.clearUeaIpAddressesFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213804068U));
      default:
        throw new Exception(StringResolver.Resolve(1213804130U));
    }
  }


  /// <summary>
  /// The two lists are sent as given, with no check here that they have equal length; this request
  /// and SetAdapterIp wait 90,000 ms instead of 30,000.
  /// </summary>
  public bool AddIpAddressesToUea(List<string> ipAddresses, List<string> subnetMasks)
  {
    Logger.LogInfo(StringResolver.Resolve(1213804491U));
    UeaIpAddresses request = new UeaIpAddresses();
    request.IpAddresses = ipAddresses;
    request.SubnetMasks = subnetMasks;
    UeaIpAddresses data = request;
    this.pipeClient.SendWithPayload<UeaIpAddresses>(Message.AddIPAddressesToUEA, data);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.addIpAddressesSucceeded,
      this.addIpAddressesFailed
    }, 90000))
    {
      case 0:
        return true;
      case 1:
        return false;
      // With 90,000 ms, a stalled reply blocks the calling thread for a minute and a half before
      // this throws.
      case 258:
        throw new Exception(StringResolver.Resolve(1213804309U));
      default:
        throw new Exception(StringResolver.Resolve(1213804366U));
    }
  }


  public bool SetAdapterIp(string adapterName, bool useDhcp, string ipAddress, string subnetMask)
  {
    // The DHCP branch logs only the flag and the static branch logs the address and mask; the
    // payload below carries all four fields either way.
    Logger.LogInfo(useDhcp
      ? StringResolver.Resolve(1213803698U) + adapterName + StringResolver.Resolve(1213803683U) + useDhcp.ToString()
      : StringResolver.Resolve(1213803698U) + adapterName + StringResolver.Resolve(1213803729U) + ipAddress + StringResolver.Resolve(1213803717U) + subnetMask);
    AdapterIpSettings data = new AdapterIpSettings()
    {
      AdapterName = adapterName,
      IpAddress = ipAddress,
      SubnetMask = subnetMask,
      UseDhcp = useDhcp
    };
    this.pipeClient.SendWithPayload<AdapterIpSettings>(Message.SetAdapterIP, data);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.setAdapterIpSucceeded,
      this.setAdapterIpFailed
    }, 90000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        // Both error messages embed the adapter name.
        throw new Exception(StringResolver.Resolve(1213803771U) + adapterName + StringResolver.Resolve(1213803750U));
      default:
        throw new Exception(StringResolver.Resolve(1213803771U) + adapterName + StringResolver.Resolve(1213803530U));
    }
  }


  /// <summary>
  /// DNS and WINS deletion share their log and error prefixes and differ only in suffix strings,
  /// message type and event pair.
  /// </summary>
  public bool DeleteAdapterAllDnsAddresses(string adapterName)
  {
    Logger.LogInfo(StringResolver.Resolve(1213803609U) + adapterName + StringResolver.Resolve(1213803589U));
    AdapterDnsRequest request = new AdapterDnsRequest() { AdapterName = adapterName };
    this.pipeClient.SendWithPayload<AdapterDnsRequest>(Message.DeleteAdapterAllDnsAddresses, request);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.deleteDnsAddressesSucceeded,
      this.deleteDnsAddressesFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213803629U) + adapterName + StringResolver.Resolve(1213803921U));
      // A timeout and any unexpected wait result both throw rather than return false, so callers
      // must handle exceptions as well as a false result.
      default:
        throw new Exception(StringResolver.Resolve(1213803629U) + adapterName + StringResolver.Resolve(1213803947U));
    }
  }


  public bool DeleteAdapterAllWinsAddresses(string adapterName)
  {
    Logger.LogInfo(StringResolver.Resolve(1213803609U) + adapterName + StringResolver.Resolve(1213804012U));
    AdapterWinsRequest request = new AdapterWinsRequest() { AdapterName = adapterName };
    this.pipeClient.SendWithPayload<AdapterWinsRequest>(Message.DeleteAdapterAllWinsAddresses, request);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.deleteWinsAddressesSucceeded,
      this.deleteWinsAddressesFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213803629U) + adapterName + StringResolver.Resolve(1213803799U));
      default:
        throw new Exception(StringResolver.Resolve(1213803629U) + adapterName + StringResolver.Resolve(1213803816U));
    }
  }


  /// <summary>
  /// Like ClearArpCache, this sends a bare message and maps its own event pair to true, false or an
  /// exception.
  /// </summary>
  public bool StartSecService()
  {
    Logger.LogInfo(StringResolver.Resolve(1213803884U));
    this.pipeClient.SendMessage(Message.StartSECService);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.startSecServiceSucceeded,
      this.startSecServiceFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213803156U));
      default:
        throw new Exception(StringResolver.Resolve(1213803168U));
    }
  }


  public bool StartUsbService()
  {
    Logger.LogInfo(StringResolver.Resolve(1213803039U));
    this.pipeClient.SendMessage(Message.StartUSBService);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.startUsbServiceSucceeded,
      this.startUsbServiceFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213803015U));
      default:
        throw new Exception(StringResolver.Resolve(1213803091U));
    }
  }


  /// <summary>
  /// deviceType is passed on with no range check here.
  /// </summary>
  public bool SetNdisDeviceType(int deviceType)
  {
    Logger.LogInfo(StringResolver.Resolve(1213803406U));
    NdisDeviceTypeData dataToSend = new NdisDeviceTypeData() { DeviceType = deviceType };
    this.pipeClient.SendWithPayload<NdisDeviceTypeData>(Message.SetUEANdisDeviceType, dataToSend);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.setNdisDeviceTypeSucceeded,
      this.setNdisDeviceTypeFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213803475U));
      default:
        throw new Exception(StringResolver.Resolve(1213803284U));
    }
  }


  /// <summary>
  /// The whole rule list goes as one payload, so all rules share a single success or failure reply
  /// and one 30,000 ms wait.
  /// </summary>
  public bool AddRoutingRules(List<RoutingRule> rules)
  {
    Logger.LogInfo(StringResolver.Resolve(1213803336U));
    RoutingRulesToAdd request = new RoutingRulesToAdd() { Rules = rules };
    this.pipeClient.SendWithPayload<RoutingRulesToAdd>(Message.AddRoutingRules, request);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.addRoutingRulesSucceeded,
      this.addRoutingRulesFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213803373U));
      default:
        throw new Exception(StringResolver.Resolve(1213802681U));
    }
  }


  /// <summary>
  /// Uses its own message type and event pair, separate from AddRoutingRules.
  /// </summary>
  public bool DeleteRoutingRules(List<RoutingRule> rules)
  {
    Logger.LogInfo(StringResolver.Resolve(1213802740U));
    RoutingRulesToDelete dataToSend = new RoutingRulesToDelete() { Rules = rules };
    this.pipeClient.SendWithPayload<RoutingRulesToDelete>(Message.DeleteRoutingRules, dataToSend);
    switch (WaitHandle.WaitAny(new AutoResetEvent[2]
    {
      this.deleteRoutingRulesSucceeded,
      this.deleteRoutingRulesFailed
    }, 30000))
    {
      case 0:
        return true;
      case 1:
        return false;
      case 258:
        throw new Exception(StringResolver.Resolve(1213802523U));
      default:
        throw new Exception(StringResolver.Resolve(1213802528U));
    }
  }


  /// <summary>
  /// All events start unsignalled, so each wait blocks until something sets one. The handler is
  /// attached here, before Instance first calls ConnectPipe.
  /// </summary>
  private void Initialize()
  {
    this.clearArpCacheSucceeded = new AutoResetEvent(false);
    this.clearArpCacheFailed = new AutoResetEvent(false);
    this.clearUeaIpAddressesSucceeded = new AutoResetEvent(false);
    this.clearUeaIpAddressesFailed = new AutoResetEvent(false);
    this.addIpAddressesSucceeded = new AutoResetEvent(false);
    this.addIpAddressesFailed = new AutoResetEvent(false);
    this.setAdapterIpSucceeded = new AutoResetEvent(false);
    this.setAdapterIpFailed = new AutoResetEvent(false);
    this.deleteDnsAddressesSucceeded = new AutoResetEvent(false);
    this.deleteDnsAddressesFailed = new AutoResetEvent(false);
    this.deleteWinsAddressesSucceeded = new AutoResetEvent(false);
    this.deleteWinsAddressesFailed = new AutoResetEvent(false);
    this.startSecServiceSucceeded = new AutoResetEvent(false);
    this.startUsbServiceSucceeded = new AutoResetEvent(false);
    this.startSecServiceFailed = new AutoResetEvent(false);
    this.startUsbServiceFailed = new AutoResetEvent(false);
    this.setNdisDeviceTypeSucceeded = new AutoResetEvent(false);
    this.setNdisDeviceTypeFailed = new AutoResetEvent(false);
    this.addRoutingRulesSucceeded = new AutoResetEvent(false);
    this.addRoutingRulesFailed = new AutoResetEvent(false);
    this.deleteRoutingRulesSucceeded = new AutoResetEvent(false);
    this.deleteRoutingRulesFailed = new AutoResetEvent(false);
    this.pipeClient = new PipeClient(StringResolver.Resolve(1213802904U));
    this.pipeClient.AddHandler(new PipeClient.MessageHandler(this.OnPacketReceived));
  }


  private void ConnectPipe()
  {
    this.pipeClient.Connect();
  }


  /// <summary>
  /// Replies carry the same Message values as the requests, so the header's message type picks the
  /// handler, and the payload is passed on as received; unknown types are only logged as a warning.
  /// </summary>
  private void OnPacketReceived(Packet e)
  {
    switch (e.Header.MessageType)
    {
      case Message.ClearARPCache:
        this.HandleClearArpCacheResponse(e.Payload);
        break;
      case Message.ClearUEAIPAddresses:
        this.HandleClearUeaIpAddressesResponse(e.Payload);
        break;
      case Message.AddIPAddressesToUEA:
        this.HandleAddIpAddressesToUeaResponse(e.Payload);
        break;
      case Message.SetAdapterIP:
        this.HandleSetAdapterIpResponse(e.Payload);
        break;
      case Message.DeleteAdapterAllDnsAddresses:
        this.HandleDeleteAdapterAllDnsAddressesResponse(e.Payload);
        break;
      case Message.DeleteAdapterAllWinsAddresses:
        this.HandleDeleteAdapterAllWinsAddressesResponse(e.Payload);
        break;
      case Message.StartSECService:
        this.HandleStartSecServiceResponse(e.Payload);
        break;
      case Message.StartUSBService:
        this.HandleStartUsbServiceResponse(e.Payload);
        break;
      case Message.SetUEANdisDeviceType:
        this.HandleSetNdisDeviceTypeResponse(e.Payload);
        break;
      case Message.AddRoutingRules:
        this.HandleAddRoutingRulesResponse(e.Payload);
        break;
      case Message.DeleteRoutingRules:
        this.HandleDeleteRoutingRulesResponse(e.Payload);
        break;
      default:
        Logger.LogWarning(StringResolver.Resolve(1213802936U));
        break;
    }
  }
}
