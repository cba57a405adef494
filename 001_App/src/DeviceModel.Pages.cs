using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

/// <summary>
/// The session's part behind the device window's processes, files and system info pages: the process
/// list (DeviceProcessList), the device's folders as the remote file pane (RemoteFileBrowser, whose
/// IFileBrowser members the session forwards) beside the local pane (edf), the transfer log, and the
/// memory poll while the system info page is shown. The replies to their requests come through
/// ControlMessageReceived and are applied on the UI thread.
/// </summary>
internal sealed partial class DeviceModel : IFileBrowser
{
    /// <summary>How often the device's memory is asked for while the system info page is shown.</summary>
    private const int MemoryPollInterval = 2000;

    private DeviceProcessList processes;
    private RemoteFileBrowser files;
    private string fileExchangeLog;
    private Timer memoryPoll;
    private ulong totalMemory;
    private ulong availableMemory;

    private void InitPages()
    {
        processes = new DeviceProcessList(SendPageRequest);
        files = new RemoteFileBrowser(SendPageRequest);
        files.PropertyChanged += (sender, e) => OnPropertyChanged(e.PropertyName);
        files.Logged += text => FileExchangeLog = text;
        edf = new FileExplorer { PartnerControl = this };
        files.PartnerControl = edf;
        ControlMessageReceived += OnPageReply;
        PropertyChanged += OnMemoryPollingChanged;
    }

    private void SendPageRequest(RequestKind kind, object payload)
    {
        SendControlMessage(kind, payload, CommandOptions.None);
    }

    private void OnPageReply(object sender, ControlMessageReceivedEventArgs e)
    {
        byte[] body = e.ControlMessage.Body;
        Action apply;
        switch (e.ControlMessage.MessageHeader.MessageType)
        {
            case RequestKind.ProcessListReply:
                ProcessListReply processList = Serializer.Deserialize<ProcessListReply>(body);
                apply = () => processes.Apply(processList, this);
                break;
            case RequestKind.FolderListReply:
                FolderListReply listing = Serializer.Deserialize<FolderListReply>(body);
                apply = () => files.ApplyListing(listing);
                break;
            case RequestKind.FileDownloadReply:
                FileContent file = Serializer.Deserialize<FileContent>(body);
                apply = () => files.ApplyDownload(file);
                break;
            case RequestKind.MemoryInfoReply:
                MemoryInfoReply memory = Serializer.Deserialize<MemoryInfoReply>(body);
                apply = () => { TotalMemory = memory.TotalMemory; AvailableMemory = memory.AvailableMemory; };
                break;
            default:
                return;
        }
        UiDispatcher.GetDispatcher().BeginInvoke(apply);
    }

    // The processes page.

    public ObservableCollection<ProcessInfo> ProcessList => processes.Processes;

    public void RequestProcessList() => processes.Request();

    public void KillProcess(uint processId) => processes.Kill(processId);

    public void cjs(EventHandler handler) => processes.Updated += handler;

    public void cjt(EventHandler handler) => processes.Updated -= handler;

    // The file explorer page: the local pane, the log, and the session as the remote pane.

    public FileExplorer edf { get; private set; }

    /// <summary>The last file sent or received (the page adds each to its log).</summary>
    public string FileExchangeLog
    {
        get { return fileExchangeLog; }
        private set { fileExchangeLog = value; OnPropertyChanged(nameof(FileExchangeLog)); }
    }

    /// <summary>The device's firmware version (packed as Limits packs it): below Limits.MinLargeFileVersion files over 2 GB are not copied from it.</summary>
    public uint Version => cex;

    public ListChangeHandler ListChangedHandler
    {
        get { return files.ListChangedHandler; }
        set { files.ListChangedHandler = value; }
    }

    public void SetSelectedFolder(string path) => files.NavigateTo(path);

    public void DownloadCopied(string localFolder) => files.DownloadCopied(localFolder);

    public string FullPath => files.FullPath;

    public FileItem SelectedFile
    {
        get { return files.SelectedFile; }
        set { files.SelectedFile = value; }
    }

    public List<FileItem> SelectedFiles => files.SelectedFiles;

    public ObservableCollection<FileItem> FolderItems => files.FolderItems;

    public IFileBrowser PartnerControl
    {
        get { return files.PartnerControl; }
        set { files.PartnerControl = value; }
    }

    public List<FileItem> CopiedFiles => files.CopiedFiles;

    public string CopiedFolder => files.CopiedFolder;

    public void NavigateTo(string path) => files.NavigateTo(path);

    public void NavigateUp() => files.NavigateUp();

    public void Refresh() => files.Refresh();

    public ICommand NewFolderCommand => files.NewFolderCommand;

    public ICommand DeleteCommand => files.DeleteCommand;

    public ICommand RenameCommand => files.RenameCommand;

    public ICommand CopyCommand => files.CopyCommand;

    public ICommand PasteCommand => files.PasteCommand;

    // The system info page: the device's memory, asked for while EnableMemoryPolling is on.

    public ulong TotalMemory
    {
        get { return totalMemory; }
        private set { totalMemory = value; OnPropertyChanged(nameof(TotalMemory)); }
    }

    public ulong AvailableMemory
    {
        get { return availableMemory; }
        private set { availableMemory = value; OnPropertyChanged(nameof(AvailableMemory)); }
    }

    private void OnMemoryPollingChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(EnableMemoryPolling))
            return;
        memoryPoll?.Dispose();
        memoryPoll = EnableMemoryPolling ? new Timer(_ => SendPageRequest(RequestKind.MemoryInfoRequest, null), null, 0, MemoryPollInterval) : null;
    }
}
