using System;
using System.Collections.Generic;

/// <summary>
/// One folder of the domain's directory as the web API returns it: the root carries the other folders
/// of the domain in Folders, each naming its parent.
/// </summary>
internal sealed class DirectoryFolderResponse
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public Guid? ParentFolderID { get; set; }

    /// <summary>The signed-in user may register (install) devices in this folder.</summary>
    public bool IsInstaller { get; set; }

    public List<DirectoryFolderResponse> Folders { get; set; } = new List<DirectoryFolderResponse>();
}

/// <summary>
/// A folder of the directory tree that the registration folder is picked from: the root is named
/// after the domain, and Path is the chain of folder names below the root.
/// </summary>
internal sealed class ComponentInfo
{
    private readonly List<ComponentInfo> children = new List<ComponentInfo>();
    private ComponentInfo parent;

    public ComponentInfo(DirectoryFolderResponse folder, string name)
    {
        Id = folder.Id;
        Name = name ?? folder.Name;
        IsInstaller = folder.IsInstaller;
    }

    public Guid Id { get; }

    public string Name { get; }

    public bool IsInstaller { get; }

    /// <summary>
    /// The folder's categories, as the picker reads a folder (Children[0].Children): the first holds its
    /// subfolders.
    /// </summary>
    public IReadOnlyList<FolderCategory> Children => new[] { new FolderCategory(children) };

    public string Path
    {
        get
        {
            if (parent == null)
            {
                return string.Empty;
            }
            string parentPath = parent.Path;
            return parentPath.Length == 0 ? Name : parentPath + "/" + Name;
        }
    }

    public void SetParent(ComponentInfo value)
    {
        parent?.children.Remove(this);
        parent = value;
        parent?.children.Add(this);
    }

    public ComponentInfo FindById(Guid id)
    {
        if (Id == id)
        {
            return this;
        }
        foreach (ComponentInfo child in children)
        {
            ComponentInfo found = child.FindById(id);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}

/// <summary>The category of a folder's subfolders.</summary>
internal sealed class FolderCategory
{
    public FolderCategory(IReadOnlyList<ComponentInfo> children)
    {
        Children = children;
    }

    public IReadOnlyList<ComponentInfo> Children { get; }
}
