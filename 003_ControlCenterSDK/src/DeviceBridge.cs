/*
 * Adapts IConfigurationListener callbacks onto the Device given at construction. Most methods
 * forward their arguments to one call on the device itself or on its Management, VPN or
 * DataMonitor member. IsReady reports true without checking anything. The bridge keeps no state
 * beyond that device reference.
 */
using ControlCenterSDK;

sealed class DeviceBridge : IConfigurationListener
{
    private Device router;

    public DeviceBridge(Device device)
    {
        router = device;
    }

    public void SetOptions(string session, bool wireless, bool wired)
    {
        // Arguments go on in the order wired, then wireless, which is the reverse of this method's
        // parameter list.
        router.Management.NewGuestWifiInfo(wired, wireless);
    }

    public bool IsReady()
    {
        return true;
    }

    public void Start()
    {
    }

    public void OnConfigChanged(DeviceSession session)
    {
        router.ApplySession(session);
    }

    public void OnStatusChanged(StatusInfo status)
    {
        router.VPN.SetVPNClients();
    }

    public void OnMessage(string session)
    {
        router.Management.GetAttachDevices(session);
    }

    public void OnItemUpdated(DeviceSession.OperationStatus status, FileErrorKind kind, string name, string text)
    {
        router.Management.SetAttachedDeviceSecurity(status, kind, name, text);
    }

    public void OnError(ErrorEvent r)
    {
        router.DataMonitor.NewDataMonitorInfo(r);
    }

    public void OnRequest(RequestEvent s)
    {
        router.DataMonitor.SetsDataMonitorInfo(s);
    }

    public void OnResponse(ResponseEvent p)
    {
        // Only the session of the ResponseEvent is passed on.
        router.Management.SetParam(p.session);
    }

    public void Reset()
    {
        router.Management.Reset();
    }

    public void OnWarning(string message)
    {
    }
}
