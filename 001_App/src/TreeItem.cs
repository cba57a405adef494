/*
 * Forms the base view-model for tree nodes, giving each an ID, a display name with a resource
 * fallback, a kind derived from its runtime type, and shared commands. Selecting a node triggers
 * OnRefresh when RefreshOnSelected is set, and the refresh command routes to the same virtual
 * method. Recursive helpers walk Children, skipping any child that is not a TreeItem. The static
 * filter methods decide per node type whether a node passes a text search, and CreateFilter wraps
 * MatchNode as a predicate with every search field enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using App.Firewall;
using App.Views;

internal partial class TreeItem : TreeNodeViewModel, INotifyPropertyChanged
{
	private readonly int _id;

	private string _name;

	private RelayCommand _refreshCommand;

	private bool _refreshOnSelected = true;

	public TreeItem(int id, TreeItem parent)
		: base(parent, false)
	{
		_id = id;
		_name = string.Empty;
	}

	public int ID => _id;

	/// <summary>
	/// Reads fall back to a resource string whenever the stored name is null or empty, so setting
	/// an empty name shows the fallback rather than a blank; the setter raises change notification
	/// on every assignment, even when the value is unchanged.
	/// </summary>
	public string Name
	{
		get
		{
			if (!string.IsNullOrEmpty(_name))
			{
				return _name;
			}
			return ResourceStrings.blv(739774468);
		}
		set
		{
			_name = value;
			OnPropertyChanged(ResourceStrings.blv(739809185));
		}
	}

	public ItemKind ItemType
	{
		// Each type is checked in this order and the first match wins. DeviceNode maps to
		// Patchdescription and FirewallFolder maps to Root.
		get
		{
			if (this is DeviceLeaf)
			{
				return ItemKind.Group;
			}
			if (this is UserEditor)
			{
				return ItemKind.User;
			}
			if (this is DeviceViewModel)
			{
				return ItemKind.Device;
			}
			if (this is FirewallRulesFolder)
			{
				return ItemKind.Script;
			}
			if (this is DeviceNode)
			{
				return ItemKind.Patchdescription;
			}
			if (this is FirewallFolder)
			{
				return ItemKind.Root;
			}
			return ItemKind.Unknown;
		}
	}

	public bool RefreshOnSelected
	{
		get
		{
			return _refreshOnSelected;
		}
		set
		{
			// Notifies only on an actual change, unlike Name.
			if (value != _refreshOnSelected)
			{
				_refreshOnSelected = value;
				OnPropertyChanged(ResourceStrings.blv(739785405));
			}
		}
	}

	public virtual ICommand DeleteCommand => null;

	/// <summary>
	/// Created lazily on first access and then reused; its can-execute check always returns true,
	/// and executing it calls OnRefresh through RefreshChildrenData.
	/// </summary>
	public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new RelayCommand(RefreshChildrenData, (object param) => true));

	public virtual ICommand RenameCommand => null;

	public virtual ICommand CopyCommand => null;

	public virtual ICommand PasteCommand => null;

	/// <summary>
	/// Sealed so subclasses change selection behaviour only through OnRefresh and
	/// RefreshOnSelected; the refresh runs before the base selection handling.
	/// </summary>
	public sealed override void OnSelected()
	{
		if (RefreshOnSelected)
		{
			OnRefresh();
		}
		base.OnSelected();
	}

	/// <summary>
	/// Does nothing here; both selection and the refresh command call it, so overriding it sets
	/// what a refresh means for a node type.
	/// </summary>
	public virtual void OnRefresh()
	{
	}

	/// <summary>
	/// Visits this node first and then its descendants depth-first, calling the delegate on every
	/// node that is a T; children that are not TreeItems are skipped together with their whole
	/// subtrees.
	/// </summary>
	public void ForEachOfType<T>(NodeAction<T> internalMethodDelegate) where T : TreeItem
	{
		if (this is T)
		{
			internalMethodDelegate(this as T);
		}
		foreach (TreeNodeViewModel child in base.Children)
		{
			TreeItem treeItem = child as TreeItem;
			if (treeItem == null)
			{
				continue;
			}
			treeItem.ForEachOfType(internalMethodDelegate);
		}
	}

	/// <summary>
	/// Starts a walk where only versionPairs is marked as set; the other lists are fresh and empty
	/// with their flags false, and onlyConfiguredFiltering is false just for this top call.
	/// </summary>
	public void CollectMatches(List<FirewallNodeInfo> versionPairs)
	{
		CollectMatchesInChildren(new List<DeviceEntry>(), false, new List<DeviceRecord>(), false, new List<GroupAssignment>(), false, new List<UserInfo>(), false, versionPairs, true, false);
	}

	public virtual void CollectMatchesInChildren(List<DeviceEntry> catalogItems, bool catalogItemsSet, List<DeviceRecord> catalogEntries, bool catalogEntriesSet, List<GroupAssignment> catalogLinks, bool catalogLinksSet, List<UserInfo> labels, bool labelsSet, List<FirewallNodeInfo> versionPairs, bool versionPairsSet, bool onlyConfiguredFiltering)
	{
		foreach (TreeNodeViewModel child in base.Children)
		{
			TreeItem treeItem = child as TreeItem;
			if (treeItem == null)
			{
				continue;
			}
			// Every level below the starting node receives onlyConfiguredFiltering as true
			// whatever this call got; this base version adds nothing itself and only forwards the
			// same lists.
			treeItem.CollectMatchesInChildren(catalogItems, catalogItemsSet, catalogEntries, catalogEntriesSet, catalogLinks, catalogLinksSet, labels, labelsSet, versionPairs, versionPairsSet, onlyConfiguredFiltering: true);
		}
	}

	/// <summary>
	/// Substring test under the current culture ignoring case, with null on either side giving
	/// false; an empty stringToCheck matches any non-null string because IndexOf returns 0.
	/// </summary>
	protected static bool ContainsIgnoreCase(string fullString, string stringToCheck)
	{
		if (fullString == null || stringToCheck == null)
		{
			return false;
		}
		return fullString.IndexOf(stringToCheck, StringComparison.CurrentCultureIgnoreCase) >= 0;
	}

	/// <summary>
	/// A user matches when its name contains the filter or when at least one of its groups has a
	/// name containing it, each checked only if its flag is on.
	/// </summary>
	private static bool FilterDataInternalForUser(UserEditor userTreeViewItem, string filter, bool searchInNames, bool searchInGroups)
	{
		if (searchInNames && ContainsIgnoreCase(userTreeViewItem.Name, filter))
		{
			return true;
		}
		if (searchInGroups && userTreeViewItem.Groups.Where((DeviceLeaf group) => ContainsIgnoreCase(group.Name, filter)).Count() > 0)
		{
			return true;
		}
		return false;
	}

	private static bool FilterDataInternalForUser(UserEditor userTreeViewItem, string filter, OrganizationScope searchAttribute)
	{
		bool searchInNames = false;
		bool searchInGroups = false;
		switch (searchAttribute)
		{
		case OrganizationScope.NameAndGroups:
			searchInNames = true;
			searchInGroups = true;
			break;
		case OrganizationScope.Name:
			searchInNames = true;
			break;
		case OrganizationScope.Groups:
			searchInGroups = true;
			break;
		// None rejects the user before the filter is looked at, while any other mode lets a blank
		// or whitespace filter pass every user.
		case OrganizationScope.None:
			return false;
		}
		if (string.IsNullOrWhiteSpace(filter))
		{
			return true;
		}
		return FilterDataInternalForUser(userTreeViewItem, filter, searchInNames, searchInGroups);
	}

	private static bool FilterDataInternalForGroup(DeviceLeaf groupTreeViewItem, string filter, bool searchInNames, bool searchInUsers)
	{
		if (searchInNames && ContainsIgnoreCase(groupTreeViewItem.Name, filter))
		{
			return true;
		}
		if (searchInUsers && groupTreeViewItem.Users.Where((UserEditor user) => ContainsIgnoreCase(user.Name, filter)).Count() > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same scheme as the user version: None rejects, a blank filter accepts, otherwise the name
	/// and member-user checks run as selected.
	/// </summary>
	private static bool FilterDataInternalForGroup(DeviceLeaf groupTreeViewItem, string filter, GroupScope searchAttribute)
	{
		bool searchInNames = false;
		bool searchInUsers = false;
		switch (searchAttribute)
		{
		case GroupScope.NameAndUsers:
			searchInNames = true;
			searchInUsers = true;
			break;
		case GroupScope.Name:
			searchInNames = true;
			break;
		case GroupScope.Users:
			searchInUsers = true;
			break;
		case GroupScope.None:
			return false;
		}
		if (string.IsNullOrWhiteSpace(filter))
		{
			return true;
		}
		return FilterDataInternalForGroup(groupTreeViewItem, filter, searchInNames, searchInUsers);
	}

	/// <summary>
	/// Maps the chosen field to search flags, applies the state filters, then tries each enabled
	/// field in turn and returns true on the first hit. Unlike the user and group paths there is no
	/// blank-filter shortcut; an empty filter still matches through ContainsIgnoreCase, for example
	/// a device named PC-1 with All selected.
	/// </summary>
	private static bool FilterDataInternalForDevice(DeviceViewModel deviceTreeViewItem, string filter, DeviceFilterField searchAttribute, DeviceFilterFlags filterOptions)
	{
		bool searchName = false;
		bool searchIPAddresses = false;
		bool searchOEMID = false;
		bool searchOperatingSystem = false;
		bool searchLicenseSerialNumber = false;
		bool searchLicenseType = false;
		bool searchStatus = false;
		bool searchClientVersion = false;
		bool searchPath = false;
		bool searchMAC = false;
		switch (searchAttribute)
		{
		case DeviceFilterField.All:
			searchName = true;
			searchIPAddresses = true;
			searchOEMID = true;
			searchOperatingSystem = true;
			searchLicenseSerialNumber = true;
			searchLicenseType = true;
			searchStatus = true;
			searchClientVersion = true;
			searchPath = true;
			searchMAC = true;
			break;
		case DeviceFilterField.Name:
			searchName = true;
			break;
		case DeviceFilterField.ID:
			searchLicenseSerialNumber = true;
			break;
		case DeviceFilterField.IPAddresses:
			searchIPAddresses = true;
			break;
		case DeviceFilterField.OEM_ID:
			searchOEMID = true;
			break;
		case DeviceFilterField.OS:
			searchOperatingSystem = true;
			break;
		case DeviceFilterField.ClientVersion:
			searchClientVersion = true;
			break;
		case DeviceFilterField.Path:
			searchPath = true;
			break;
		case DeviceFilterField.Status:
			searchStatus = true;
			break;
		case DeviceFilterField.Type:
			searchLicenseType = true;
			break;
		case DeviceFilterField.MAC:
			searchMAC = true;
			break;
		case DeviceFilterField.None:
			return false;
		}
		// With Online set, a device whose DeviceInfo reports not online is dropped before any text
		// match; a device without DeviceInfo is not excluded by this step.
		if (filterOptions.HasFlag(DeviceFilterFlags.Online) && deviceTreeViewItem.DeviceInfo != null && !deviceTreeViewItem.DeviceInfo.IsOnline)
		{
			return false;
		}
		// Unattended works the same way on IsAssistanceRequested; with both flags set a device
		// must meet both conditions.
		if (filterOptions.HasFlag(DeviceFilterFlags.Unattended) && deviceTreeViewItem.DeviceInfo != null && !deviceTreeViewItem.DeviceInfo.IsAssistanceRequested)
		{
			return false;
		}
		if (searchName && !string.IsNullOrEmpty(deviceTreeViewItem.Name) && ContainsIgnoreCase(deviceTreeViewItem.Name, filter))
		{
			return true;
		}
		if (searchStatus && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.Status) && ContainsIgnoreCase(deviceTreeViewItem.DeviceInfo.Status, filter))
		{
			return true;
		}
		// The four IP fields use plain string Contains, which is ordinal and case-sensitive,
		// instead of ContainsIgnoreCase; a filter of 10.0 matches a private IP of 10.0.0.5.
		if (searchIPAddresses && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.PublicIP) && deviceTreeViewItem.DeviceInfo.PublicIP.Contains(filter))
		{
			return true;
		}
		if (searchIPAddresses && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.PrivateIP) && deviceTreeViewItem.DeviceInfo.PrivateIP.Contains(filter))
		{
			return true;
		}
		if (searchIPAddresses && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.PrivateWANIP) && deviceTreeViewItem.DeviceInfo.PrivateWANIP.Contains(filter))
		{
			return true;
		}
		if (searchIPAddresses && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.PrivateBridgeIP) && deviceTreeViewItem.DeviceInfo.PrivateBridgeIP.Contains(filter))
		{
			return true;
		}
		if (searchOperatingSystem && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.OSDisplay) && ContainsIgnoreCase(deviceTreeViewItem.DeviceInfo.OSDisplay, filter))
		{
			return true;
		}
		// License fields match when any license in the list has a serial number or type display
		// containing the filter.
		if (searchLicenseSerialNumber && deviceTreeViewItem.DeviceInfo != null && deviceTreeViewItem.DeviceInfo.Licenses.Count((LicenseInfo l) => ContainsIgnoreCase(l.SerialNumber, filter)) != 0)
		{
			return true;
		}
		if (searchLicenseType && deviceTreeViewItem.DeviceInfo != null && deviceTreeViewItem.DeviceInfo.Licenses.Count((LicenseInfo l) => ContainsIgnoreCase(l.TypeDisplay, filter)) != 0)
		{
			return true;
		}
		if (searchOEMID && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.OEMIDDisplay) && ContainsIgnoreCase(deviceTreeViewItem.DeviceInfo.OEMIDDisplay, filter))
		{
			return true;
		}
		if (searchPath && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.Path) && ContainsIgnoreCase(deviceTreeViewItem.DeviceInfo.Path, filter))
		{
			return true;
		}
		if (searchClientVersion && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.ClientVersionDisplay) && ContainsIgnoreCase(deviceTreeViewItem.DeviceInfo.ClientVersionDisplay, filter))
		{
			return true;
		}
		if (searchMAC && deviceTreeViewItem.DeviceInfo != null && !string.IsNullOrEmpty(deviceTreeViewItem.DeviceInfo.MacAddressDisplay) && ContainsIgnoreCase(deviceTreeViewItem.DeviceInfo.MacAddressDisplay, filter))
		{
			return true;
		}
		return false;
	}

	private static bool FilterDataInternalForScript(FirewallRulesFolder scriptTreeViewItem, string filter, bool searchInNames)
	{
		if (searchInNames && !string.IsNullOrEmpty(scriptTreeViewItem.Name))
		{
			return ContainsIgnoreCase(scriptTreeViewItem.Name, filter);
		}
		return false;
	}

	/// <summary>
	/// Only All and Names enable the name search; every other mode leaves searchInNames false, so
	/// the script never matches.
	/// </summary>
	private static bool FilterDataInternalForScript(FirewallRulesFolder scriptTreeViewItem, string filter, UserFilterMode searchAttribute)
	{
		bool searchInNames = false;
		switch (searchAttribute)
		{
		case UserFilterMode.All:
		case UserFilterMode.Names:
			searchInNames = true;
			break;
		}
		return FilterDataInternalForScript(scriptTreeViewItem, filter, searchInNames);
	}

	/// <summary>
	/// Dispatches on the runtime type of the item. Users, groups and scripts take part only when no
	/// device filter flags are set, so with Online selected only devices, folders and DeviceNode
	/// items with visible children can pass.
	/// </summary>
	protected static bool MatchNode(object currentTreeViewItem, string filter, DeviceFilterFlags deviceFilterOptions, DeviceFilterField deviceSearchAttribute, OrganizationScope userSearchAttribute, GroupScope groupSearchAttribute, UserFilterMode scriptSearchAttribute)
	{
		if (currentTreeViewItem is FirewallFolder)
		{
			FirewallFolder folder = currentTreeViewItem as FirewallFolder;
			// Name and blank-filter matches count only without device flags; otherwise the folder
			// can pass only through the child check below.
			if (deviceFilterOptions == DeviceFilterFlags.None)
			{
				if (string.IsNullOrWhiteSpace(filter))
				{
					return true;
				}
				if (ContainsIgnoreCase(folder.Name, filter))
				{
					return true;
				}
			}
			// The folder passes if any direct child currently shows at least one entry in its
			// ChildrenView; a folder whose children are all empty in that view is rejected.
			foreach (TreeNodeViewModel child in folder.Children)
			{
				if (child.ChildrenView.Count <= 0)
				{
					continue;
				}
				return true;
			}
			return false;
		}
		if (currentTreeViewItem is DeviceViewModel)
		{
			return FilterDataInternalForDevice(currentTreeViewItem as DeviceViewModel, filter, deviceSearchAttribute, deviceFilterOptions);
		}
		if (currentTreeViewItem is UserEditor && deviceFilterOptions == DeviceFilterFlags.None)
		{
			return FilterDataInternalForUser(currentTreeViewItem as UserEditor, filter, userSearchAttribute);
		}
		if (currentTreeViewItem is DeviceLeaf && deviceFilterOptions == DeviceFilterFlags.None)
		{
			return FilterDataInternalForGroup(currentTreeViewItem as DeviceLeaf, filter, groupSearchAttribute);
		}
		if (currentTreeViewItem is FirewallRulesFolder && deviceFilterOptions == DeviceFilterFlags.None)
		{
			return FilterDataInternalForScript(currentTreeViewItem as FirewallRulesFolder, filter, scriptSearchAttribute);
		}
		// A DeviceNode is kept only when its own children view is non-empty.
		if (currentTreeViewItem is DeviceNode)
		{
			return (currentTreeViewItem as DeviceNode).ChildrenView.Count > 0;
		}
		return false;
	}

	/// <summary>
	/// The returned predicate captures filter and flags and always searches every field for each
	/// node kind; for example CreateFilter with "lab" and DeviceFilterFlags.None accepts a user
	/// whose group name contains Lab.
	/// </summary>
	protected static Predicate<object> CreateFilter(string filter, DeviceFilterFlags deviceFilterOptions)
	{
		return (object obj) => MatchNode(obj, filter, deviceFilterOptions, DeviceFilterField.All, OrganizationScope.NameAndGroups, GroupScope.NameAndUsers, UserFilterMode.All);
	}

	/// <summary>
	/// Lets RelayCommand, which passes a parameter, call the parameterless OnRefresh; param is
	/// ignored.
	/// </summary>
	private void RefreshChildrenData(object param)
	{
		OnRefresh();
	}

	public delegate void NodeAction<T>(T item);
}
