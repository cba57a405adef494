/*
 * Wraps one RtcIceConnectionStatus set at construction. The private setter is called only from the
 * constructor, so the value never changes afterwards.
 */
using ControlCenter.WebRtc.Core;

public sealed class IceStatusHolder
{
    private RtcIceConnectionStatus status;

    public IceStatusHolder(RtcIceConnectionStatus data)
    {
        SetStatus(data);
    }

    public RtcIceConnectionStatus GetStatus()
    {
        return status;
    }

    private void SetStatus(RtcIceConnectionStatus data)
    {
        status = data;
    }
}
