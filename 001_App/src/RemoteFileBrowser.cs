using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

/// <summary>
/// The device session's folders, browsed through file requests (DevicePageRecords.cs), whose replies the
/// session applies here: a folder listing becomes the pane's entries, a file the device sends back is
/// written where the local pane asked for it. Paths on the device are joined with "/", as the pane joins
/// them.
/// </summary>
internal sealed class RemoteFileBrowser : FileBrowserBase
{
    private readonly Action<RequestKind, object> send;
    private readonly Dictionary<string, string> downloads = new Dictionary<string, string>();

    public RemoteFileBrowser(Action<RequestKind, object> send)
    {
        this.send = send;
    }

    /// <summary>The pane's hook, told when a listing arrived.</summary>
    public ListChangeHandler ListChangedHandler { get; set; }

    /// <summary>Each file sent or received, for the page's log.</summary>
    public event Action<string> Logged;

    public override void NavigateTo(string path)
    {
        send(RequestKind.FolderListRequest, new FilePathRequest { Path = path });
    }

    public override void NavigateUp()
    {
        string path = FullPath.TrimEnd('/');
        int end = path.LastIndexOf('/');
        NavigateTo(end < 0 ? string.Empty : end == 0 ? "/" : path.Substring(0, end));
    }

    public void ApplyListing(FolderListReply reply)
    {
        FullPath = reply.Path ?? string.Empty;
        FolderItems = new ObservableCollection<FileItem>((reply.Items ?? new List<FileRecord>()).Select(ToItem));
        SelectedFile = null;
        ListChangedHandler?.Invoke(ListChangeAction.ContentChanged, null);
    }

    /// <summary>Asks the device for the files copied in this pane, to be written into a local folder.</summary>
    public void DownloadCopied(string localFolder)
    {
        foreach (FileItem file in CopiedFiles.Where(item => !item.IsDirectory()))
        {
            string path = Combine(CopiedFolder, file.Name);
            downloads[path] = Path.Combine(localFolder, file.Name);
            send(RequestKind.FileDownloadRequest, new FilePathRequest { Path = path });
        }
    }

    public void ApplyDownload(FileContent reply)
    {
        string localPath;
        if (reply.Path == null || !downloads.TryGetValue(reply.Path, out localPath))
            return;
        downloads.Remove(reply.Path);
        File.WriteAllBytes(localPath, reply.Content ?? new byte[0]);
        Logged?.Invoke(reply.Path + " -> " + localPath);
        PartnerControl?.Refresh();
    }

    protected override void CreateFolder(string name)
    {
        send(RequestKind.CreateFolderRequest, new FilePathRequest { Path = Combine(FullPath, name) });
    }

    protected override void Delete(List<FileItem> files)
    {
        send(RequestKind.DeleteFilesRequest, new DeleteFilesRequest { Folder = FullPath, Paths = files.Select(file => Combine(FullPath, file.Name)).ToList() });
    }

    protected override void Rename(FileItem file, string newName)
    {
        send(RequestKind.RenameFileRequest, new RenameFileRequest { Path = Combine(FullPath, file.Name), NewName = newName });
    }

    /// <summary>Sends the local files the partner pane copied into this folder of the device.</summary>
    protected override void Paste(IFileBrowser source)
    {
        foreach (FileItem file in source.CopiedFiles.Where(item => !item.IsDirectory()))
        {
            string localPath = Path.Combine(source.CopiedFolder, file.Name);
            string path = Combine(FullPath, file.Name);
            send(RequestKind.FileUploadRequest, new FileContent { Path = path, Content = File.ReadAllBytes(localPath) });
            Logged?.Invoke(localPath + " -> " + path);
        }
    }

    private static string Combine(string folder, string name)
    {
        return folder + (string.IsNullOrEmpty(folder) || folder.EndsWith("/") ? string.Empty : "/") + name;
    }

    private static FileItem ToItem(FileRecord record)
    {
        FileItem item = new FileItem { Name = record.Name, LastWriteTime = record.LastWriteTime };
        item.SetIsDirectory(record.IsDirectory);
        item.SetSize(record.Size);
        return item;
    }
}
