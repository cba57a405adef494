/// <summary>
/// Event sink that ignores every notification.
/// </summary>
internal sealed partial class NullEventSink : IDeviceEventSink
{
    /// <summary>
    /// Returns the default ErrorResult whatever code is passed, so callers get no error details
    /// from this sink.
    /// </summary>
    public ErrorResult CreateResult(SslErrorCode code)
    {
        return default(ErrorResult);
    }

    /// <summary>
    /// Every notification handler below returns at once without reading its arguments, so this sink
    /// can stand wherever an IDeviceEventSink is required but nothing should react.
    /// </summary>
    public void OnStatusChanged(object sender, DataEventArgs e)
    {
    }

    public void OnMessage(string message)
    {
    }

    public void OnStarted()
    {
    }

    public void OnStopped()
    {
    }

    public void OnProgress(ProgressStage stage, int percent, string title, string text)
    {
    }

    public void OnMessageInfo(MessageInfo info)
    {
    }

    public void OnResponse(ResponseMessage response)
    {
    }

    public void OnDeviceConnected(Device device)
    {
    }

    public void OnDeviceDisconnected(Device device)
    {
    }

    public void OnDeviceUpdated(ClientStatus status)
    {
    }

    public void OnStatus(StatusInfo info)
    {
    }

    public void OnAlarm(AlarmInfo alarm)
    {
    }

    public void OnEvent(EventInfo info)
    {
    }

    public void OnNotify(NotifyInfo info)
    {
    }

    public void OnUpdate(UpdateInfo info)
    {
    }

    public void OnCommand(CommandInfo command)
    {
    }

    public void OnData(DataInfo data)
    {
    }
}
