using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

/// <summary>
/// The file explorer page's local pane (the session's edf): this computer's folders through System.IO.
/// A folder is listed by its FolderEntry node, which fills FolderItems and calls the pane back through
/// ActiveWorkspace; the empty path lists the drives. A paste from the device pane asks the device for
/// the copied files.
/// </summary>
internal sealed class FileExplorer : FileBrowserBase
{
    public Workspace ActiveWorkspace { get; set; }

    public override void NavigateTo(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            FullPath = string.Empty;
            FolderItems = new ObservableCollection<FileItem>(DriveInfo.GetDrives().Select(drive => Folder(drive.Name)));
            ActiveWorkspace?.Invoke();
            return;
        }
        if (!Directory.Exists(path))
            return;
        FullPath = path;
        new FolderEntry(new FolderSource(path), null, this).IsSelected = true;
    }

    public override void NavigateUp()
    {
        NavigateTo(Path.GetDirectoryName(FullPath) ?? string.Empty);
    }

    protected override void CreateFolder(string name)
    {
        Run(() => Directory.CreateDirectory(Path.Combine(FullPath, name)));
    }

    protected override void Delete(List<FileItem> files)
    {
        Run(() =>
        {
            foreach (FileItem file in files)
            {
                string path = Path.Combine(FullPath, file.Name);
                if (file.IsDirectory())
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
            }
        });
    }

    protected override void Rename(FileItem file, string newName)
    {
        string from = Path.Combine(FullPath, file.Name);
        string to = Path.Combine(FullPath, newName);
        Run(() =>
        {
            if (file.IsDirectory())
                Directory.Move(from, to);
            else
                File.Move(from, to);
        });
    }

    /// <summary>Files copied in the device pane are asked of the device; local ones are copied here.</summary>
    protected override void Paste(IFileBrowser source)
    {
        if (source is DeviceModel device)
        {
            device.DownloadCopied(FullPath);
            return;
        }
        Run(() =>
        {
            foreach (FileItem file in source.CopiedFiles.Where(item => !item.IsDirectory()))
                File.Copy(Path.Combine(source.CopiedFolder, file.Name), Path.Combine(FullPath, file.Name), true);
        });
    }

    /// <summary>Runs a change of the folder, logs what fails, and lists the folder again.</summary>
    private void Run(Action change)
    {
        try
        {
            change();
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            Logger.Error(ex);
        }
        Refresh();
    }

    private static FileItem Folder(string name)
    {
        FileItem item = new FileItem { Name = name };
        item.SetIsDirectory(true);
        return item;
    }
}
