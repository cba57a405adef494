using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

/// <summary>
/// Tree node for one folder. Subfolders are listed when the node expands or is selected, and the
/// node starts with a dummy child so it can expand.
/// </summary>
internal sealed class FolderEntry : TreeNodeViewModel
{
    private readonly FolderSource folderSource;
    private readonly object item;

    public FolderEntry(FolderSource aFolderSource, FolderEntry aParent, object anItem)
        : base(aParent, true)
    {
        this.folderSource = aFolderSource;
        this.item = anItem;
    }

    public string FolderName
    {
        get
        {
            return this.folderSource.GetName();
        }
    }
    public override void OnSelected()
    {
        this.OnLoadingChildren();
        base.OnSelected();
    }
    /// <summary>
    /// Lists subfolders each time, and lists files only for the selected node. Errors from
    /// unreadable folders are swallowed, so an unreadable folder shows as empty.
    /// </summary>
    public override void OnLoadingChildren()
    {
        this.RemoveDummyChild();
        // A device-backed node hands the path to the device model and builds no children here.
        if (this.item is DeviceModel)
        {
            (this.item as DeviceModel).SetSelectedFolder(this.FullPath);
            return;
        }
        if (this.item is FileExplorer)
        {
            FileExplorer anExplorer = this.item as FileExplorer;
            DirectoryInfo di = new DirectoryInfo(this.FullPath);
            List<FileItem> fi = new List<FileItem>();
            FileItem aNewFolderItem;
            try
            {
                foreach (DirectoryInfo dirInfo in di.GetDirectories())
                {
                    aNewFolderItem = new FileItem();
                    aNewFolderItem.Name = dirInfo.Name;
                    aNewFolderItem.SetIsDirectory(true);
                    aNewFolderItem.SetSize(0);
                    aNewFolderItem.LastWriteTime = dirInfo.LastWriteTime;
                    fi.Add(aNewFolderItem);
                }
            }
            catch{}
            // Only the selected node replaces the explorer's file list, so expanding a node leaves
            // the list as it was.
            if (this.IsSelected)
            {
                try
                {
                    foreach (FileInfo file in di.GetFiles())
                    {
                        aNewFolderItem = new FileItem();
                        aNewFolderItem.SetIsDirectory(false);
                        aNewFolderItem.Name = file.Name;
                        aNewFolderItem.SetSize(file.Length);
                        aNewFolderItem.LastWriteTime = file.LastWriteTime;
                        fi.Add(aNewFolderItem);
                    }
                }
                catch{}

                anExplorer.FolderItems =
                    new ObservableCollection<FileItem>(fi);
            }

            // Uses the same list that was shown, so file entries are passed in too. SyncChildren
            // skips them because it only makes nodes for directories.
            SyncChildren(fi);
            if (anExplorer.ActiveWorkspace != null)
                anExplorer.ActiveWorkspace.Invoke();
        }
    }
    /// <summary>
    /// Joins the ancestor names with a single backslash. For example, a root named "C:\" and a
    /// child "Data" give "C:\Data", because no second separator is added after a trailing "\".
    /// </summary>
    public string FullPath
    {
        get
        {
            if (Parent == null)
            {
                return FolderName;
            }
            else
            {
                FolderEntry anAs = (FolderEntry)Parent;
                // A parent whose path is exactly "\" gets the name appended straight after it,
                // giving "\Name".
                if (anAs.FullPath == @"\")
                {
                    return @"\" + FolderName;
                }
                else
                {
                    string aS13 = anAs.FullPath;
                    if (aS13 == string.Empty)
                        return FolderName;
                    else
                        return anAs.FullPath + ((aS13.Substring(aS13.Length - 1) == @"\") ? string.Empty : @"\") + FolderName;
                }
            }
        }
    }
    public bool HasChildNamed(string aPath)
    {
        try
        {
            foreach (FolderEntry child in this.Children)
            {
                if (child.FolderName == aPath)
                    return true;
            }
        }
        catch { }
        return false;
    }
    /// <summary>
    /// An empty path with no parent means this root node. Any other path is looked up below each
    /// child, and the first match wins.
    /// </summary>
    public void SetItemsAt(string aPath, List<FileItem> aList)
    {
        FolderEntry aTarget = null;
        if (aPath == string.Empty && Parent == null)
        {
            aTarget = this;
        }
        else
        {
            foreach (FolderEntry item in this.Children)
            {
                aTarget = item.FindByPath(aPath);
                if (aTarget != null)
                    break;
            }
        }
        if (aTarget != null)
            aTarget.SyncChildren(aList);
    }
    /// <summary>
    /// Adds a node for each directory that is not yet a child, then removes children that are no
    /// longer directories in the list. Tag marks the nodes to be removed.
    /// </summary>
    public void SyncChildren(List<FileItem> aList)
    {
        FolderEntry aNewChild = null,aFirst;
        foreach (FileItem item in aList)
        {
            if (item.IsDirectory())
            {
                if (!this.HasChildNamed(item.Name))
                {
                    aNewChild = null;
                    aNewChild = new FolderEntry(new FolderSource(item.Name), this, this.item);
                    this.Children.Add(aNewChild);
                }
            }

        }
        foreach (FolderEntry item in this.Children)
        {
            item.Tag = !aList.Any(c => c.Name == item.FolderName && c.IsDirectory());
        }
        try
        {
            // Removes one node at a time and searches again, so the collection is never changed
            // while it is being enumerated.
            aFirst = (FolderEntry)Children.FirstOrDefault(c => ((FolderEntry)c).Tag);
            while (aFirst != null)
            {
                Children.Remove(aFirst);
                aFirst = (FolderEntry)Children.FirstOrDefault(c => ((FolderEntry)c).Tag);
            }
        }
        catch { }
    }
    public FolderEntry FindChild(string aName)
    {
        FolderEntry aResult = null;
        foreach (FolderEntry item in Children)
        {
            if (item.FolderName == aName)
            {
                aResult = item;
                break;
            }

        }
        return aResult;
    }
    /// <summary>
    /// Matches one path segment per tree level. A node with an empty name passes the whole path
    /// down to its children.
    /// </summary>
    public FolderEntry FindByPath(string aPath)
    {
        FolderEntry aResult = null;
        if (aPath == this.FolderName)
            return this;
        if (this.FolderName == string.Empty)
        {
            foreach (FolderEntry item in this.Children)
            {
                aResult = item.FindByPath(aPath);
                if (aResult != null)
                    break;
            }
            return aResult;
        }
        else
        {
            if (aPath.IndexOf(@"\") != -1)
            {
                // A leading backslash gives an empty first segment, which is treated as "\" so it
                // can match a root node named "\".
                string aLeft = aPath.Substring(0, aPath.IndexOf(@"\"));
                if (aLeft == string.Empty)
                    aLeft = @"\";
                string aK = this.FolderName;
                if (this.FolderName.Length > 0)
                {
                    // A trailing backslash is trimmed from the node name before comparing, so
                    // "C:\" matches the segment "C:".
                    if (this.FolderName.LastIndexOf(@"\") == this.FolderName.Length - 1)
                        aK = this.FolderName.Substring(0, this.FolderName.Length - 1);
                    if (aK == string.Empty)
                        aK = @"\";
                }
                if (aLeft == aK)
                {
                    foreach (FolderEntry item in this.Children)
                    {
                        aResult = item.FindByPath(aPath.Substring(aPath.IndexOf(@"\") + 1));
                        if (aResult != null) break;
                    }
                    return aResult;
                }
                return null;
            }
            // A path with no backslash that is not this node's name has no match below it.
            return null;
        }
    }
}
