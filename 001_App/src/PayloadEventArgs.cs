using System;
using System.Windows.Threading;

using static System.Buffer;

using LocalizationResources;

/// <summary>
/// Event arguments that carry an InfoDownloadLogs payload to listeners.
/// </summary>
internal sealed class PayloadEventArgs : EventArgs
{
    readonly InfoDownloadLogs _Info;

    public PayloadEventArgs(InfoDownloadLogs info)
    {
        _Info = info;
    }

    public InfoDownloadLogs Payload()
    {
        return _Info;
    }
}
