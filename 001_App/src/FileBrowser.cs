using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

// The file browser the file explorer page's panes (FileManagerTreeViewControl) and their folder nodes
// (FolderEntry) drive: the local pane is FileExplorer, the remote one the device session
// (DeviceModel), which browses through RemoteFileBrowser.

/// <summary>
/// One pane's folder: its path and entries, the selection, the partner pane a copy is pasted into, and
/// the commands on the selection.
/// </summary>
internal interface IFileBrowser
{
    string FullPath { get; }
    FileItem SelectedFile { get; set; }
    List<FileItem> SelectedFiles { get; }
    ObservableCollection<FileItem> FolderItems { get; }
    IFileBrowser PartnerControl { get; set; }

    /// <summary>The entries the copy command took and the folder they are in, for the partner's paste.</summary>
    List<FileItem> CopiedFiles { get; }
    string CopiedFolder { get; }

    void NavigateTo(string path);
    void NavigateUp();
    void Refresh();

    ICommand NewFolderCommand { get; }
    ICommand DeleteCommand { get; }
    ICommand RenameCommand { get; }
    ICommand CopyCommand { get; }
    ICommand PasteCommand { get; }
}

/// <summary>One entry of a folder; a folder shows its name in brackets.</summary>
internal sealed class FileItem
{
    private bool isDirectory;
    private long size;

    public string Name { get; set; }

    public DateTime LastWriteTime { get; set; }

    /// <summary>Selected in the pane's list (its item style binds it), for commands on several entries.</summary>
    public bool IsSelected { get; set; }

    public string DisplayName => isDirectory ? "[" + Name + "]" : Name;

    public bool IsDirectory() => isDirectory;

    public void SetIsDirectory(bool value) => isDirectory = value;

    public long GetSize() => size;

    public void SetSize(long value) => size = value;
}

/// <summary>What changed in a pane's list (ListChangeHandler).</summary>
internal enum ListChangeAction
{
    ContentChanged,
}

/// <summary>Tells a pane that its browser's list changed.</summary>
internal delegate void ListChangeHandler(ListChangeAction action, object data);

/// <summary>Called by the local browser after it listed a folder (the pane refreshes its view).</summary>
internal delegate void Workspace();

/// <summary>The name of a folder node (FolderEntry).</summary>
internal sealed class FolderSource
{
    private readonly string name;

    public FolderSource(string name)
    {
        this.name = name;
    }

    public string GetName() => name;
}

internal static class ListViewHelper
{
    /// <summary>
    /// Redraws a list's items after its browser changed them, sorted by sortProperty when one is given,
    /// and selects selectedItem when one is given.
    /// </summary>
    public static void RefreshView(ItemCollection items, object selectedItem, Selector list, string sortProperty)
    {
        if (sortProperty != null)
        {
            items.SortDescriptions.Clear();
            items.SortDescriptions.Add(new SortDescription(sortProperty, ListSortDirection.Ascending));
        }
        items.Refresh();
        if (selectedItem != null)
            list.SelectedItem = selectedItem;
    }
}

/// <summary>
/// What both panes share: the folder's state and notifications, the selection, the copy, and the
/// commands, which run on the selection through each pane's own operations.
/// </summary>
internal abstract class FileBrowserBase : IFileBrowser, INotifyPropertyChanged
{
    private string fullPath = string.Empty;
    private ObservableCollection<FileItem> folderItems = new ObservableCollection<FileItem>();
    private FileItem selectedFile;
    private ICommand newFolderCommand, deleteCommand, renameCommand, copyCommand, pasteCommand;

    public event PropertyChangedEventHandler PropertyChanged;

    public string FullPath
    {
        get { return fullPath; }
        protected set { fullPath = value; OnPropertyChanged(nameof(FullPath)); }
    }

    public ObservableCollection<FileItem> FolderItems
    {
        get { return folderItems; }
        set { folderItems = value; OnPropertyChanged(nameof(FolderItems)); }
    }

    public FileItem SelectedFile
    {
        get { return selectedFile; }
        set { selectedFile = value; OnPropertyChanged(nameof(SelectedFile)); }
    }

    /// <summary>The entries marked in the list, or the one selected entry.</summary>
    public List<FileItem> SelectedFiles
    {
        get
        {
            List<FileItem> marked = folderItems.Where(item => item.IsSelected).ToList();
            if (marked.Count == 0 && selectedFile != null)
                marked.Add(selectedFile);
            return marked;
        }
    }

    public IFileBrowser PartnerControl { get; set; }

    public List<FileItem> CopiedFiles { get; private set; } = new List<FileItem>();

    public string CopiedFolder { get; private set; }

    public ICommand NewFolderCommand => newFolderCommand ?? (newFolderCommand = new RelayCommand(name => CreateFolder((string)name), _ => true));

    public ICommand DeleteCommand => deleteCommand ?? (deleteCommand = new RelayCommand(_ => Delete(SelectedFiles), _ => SelectedFiles.Count > 0));

    public ICommand RenameCommand => renameCommand ?? (renameCommand = new RelayCommand(name => Rename(SelectedFile, (string)name), _ => SelectedFile != null));

    public ICommand CopyCommand => copyCommand ?? (copyCommand = new RelayCommand(_ => Copy(), _ => SelectedFiles.Count > 0));

    public ICommand PasteCommand => pasteCommand ?? (pasteCommand = new RelayCommand(_ => Paste(PartnerControl), _ => PartnerControl != null && PartnerControl.CopiedFiles.Count > 0));

    public abstract void NavigateTo(string path);

    public abstract void NavigateUp();

    public void Refresh() => NavigateTo(FullPath);

    protected abstract void CreateFolder(string name);

    protected abstract void Delete(List<FileItem> files);

    protected abstract void Rename(FileItem file, string newName);

    /// <summary>Brings the entries the source pane copied into this pane's folder.</summary>
    protected abstract void Paste(IFileBrowser source);

    private void Copy()
    {
        CopiedFiles = SelectedFiles;
        CopiedFolder = FullPath;
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
