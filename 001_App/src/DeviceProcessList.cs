using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// The device session's process list (the processes page): the list and kill requests, and the device's
/// reply applied as the page's rows, each with the session its kill command goes to.
/// </summary>
internal sealed class DeviceProcessList
{
    private readonly Action<RequestKind, object> send;

    public DeviceProcessList(Action<RequestKind, object> send)
    {
        this.send = send;
    }

    public ObservableCollection<ProcessInfo> Processes { get; } = new ObservableCollection<ProcessInfo>();

    /// <summary>A reply was applied (DeviceModel.cjs/cjt, which ProcessListWatcher uses).</summary>
    public event EventHandler Updated;

    public void Request()
    {
        send(RequestKind.ProcessListRequest, null);
    }

    /// <summary>Ends the process and asks for the list again, which then shows the result.</summary>
    public void Kill(uint processId)
    {
        send(RequestKind.KillProcessRequest, new KillProcessRequest { ProcessId = processId });
        Request();
    }

    public void Apply(ProcessListReply reply, DeviceModel device)
    {
        Processes.Clear();
        foreach (ProcessRecord record in reply.Processes ?? new List<ProcessRecord>())
        {
            Processes.Add(new ProcessInfo { Device = device, ID = record.ProcessId, Name = record.Name, CPU = record.CpuUsage, Memory = record.MemoryUsage });
        }
        Updated?.Invoke(this, EventArgs.Empty);
    }
}
