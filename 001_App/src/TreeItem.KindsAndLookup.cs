using System;
using System.Collections.Generic;

/// <summary>
/// The part of TreeItem that TreeItem.cs does not hold: the nested enums it filters and classifies
/// by, the lookup of a node by ID, the assistance flag and the server-removal hook of a node. The
/// server hub and the Firewall tree items know TreeItem as DirectoryItem and ClipboardItem and call
/// some of these members by other names; those names forward here.
/// </summary>
internal partial class TreeItem
{
	/// <summary>
	/// The filter toggles of the directory view, combined with the search text: Online keeps only
	/// devices that are online, Unattended only devices with an open assistance request.
	/// </summary>
	[Flags]
	public enum DeviceFilterFlags
	{
		None = 0,
		Online = 1,
		Unattended = 2
	}

	/// <summary>What a node is (ItemType), and so which category of its folder holds it.</summary>
	public enum ItemKind
	{
		Unknown,
		Root,
		Device,
		User,
		Group,
		Script,
		Patchdescription
	}

	/// <summary>The device fields a search looks in.</summary>
	public enum DeviceFilterField
	{
		All,
		Name,
		ID,
		IPAddresses,
		OEM_ID,
		OS,
		ClientVersion,
		Path,
		Status,
		Type,
		MAC,
		None
	}

	/// <summary>What a search looks at for a user.</summary>
	public enum OrganizationScope
	{
		NameAndGroups,
		Name,
		Groups,
		None
	}

	/// <summary>What a search looks at for a group.</summary>
	public enum GroupScope
	{
		NameAndUsers,
		Name,
		Users,
		None
	}

	/// <summary>What a search looks at for a firewall policy.</summary>
	public enum UserFilterMode
	{
		All,
		Names
	}

	/// <summary>
	/// Whether this node itself asks for assistance. Only a device can; the others answer false.
	/// </summary>
	public virtual bool IsAssistanceRequested => false;

	/// <summary>
	/// A node that holds others (a folder, a category) overrides this to ask its children; any
	/// other node answers for itself.
	/// </summary>
	public override bool HasAssistanceRequest()
	{
		return IsAssistanceRequested;
	}

	/// <summary>
	/// Called when the rights the signed-in account holds on this node may have changed: a user or
	/// a group tells its view and, with the right to write users, asks the server for what it
	/// shows of them. Any other node shows nothing that depends on them.
	/// </summary>
	public virtual void RefreshAdministratorRights()
	{
	}

	public void RemoveFromServer() => RefreshAdministratorRights();

	/// <summary>
	/// The first node of type T with this ID, in the same pre-order as ForEachOfType: this node
	/// first, then each child's subtree in turn. Null when there is none.
	/// </summary>
	public T FindDescendant<T>(int id) where T : TreeItem
	{
		return FindDescendant<T>((T item) => item.ID == id);
	}

	/// <summary>
	/// The first node of type T that matches, this node first, then each child's subtree in turn.
	/// Children that are not TreeItem are skipped with their subtree. Null when none matches.
	/// </summary>
	public T FindDescendant<T>(Predicate<T> match) where T : TreeItem
	{
		if (this is T self && match(self))
		{
			return self;
		}
		foreach (TreeNodeViewModel child in Children)
		{
			if (child is TreeItem item)
			{
				T found = item.FindDescendant(match);
				if (found != null)
				{
					return found;
				}
			}
		}
		return null;
	}

	public T Find<T>(int id) where T : TreeItem => FindDescendant<T>(id);

	public T Find<T>(Predicate<T> match) where T : TreeItem => FindDescendant(match);

	public T GetItemById<T>(int id) where T : TreeItem => FindDescendant<T>(id);

	public T gcn<T>(int id) where T : TreeItem => FindDescendant<T>(id);

	public T gcn<T>(Predicate<T> match) where T : TreeItem => FindDescendant(match);

	public void ForEachNode<T>(NodeAction<T> action) where T : TreeItem => ForEachOfType(action);

	protected void NotifyPropertyChanged(string name) => OnPropertyChanged(name);
}
