/*
 * Models one access entry of a domain branch for a data-bound permissions view. It holds allow,
 * deny and locked bit masks of DomainBranchPermissions and exposes each permission as a bool, or
 * as a tri-state bool? for a group of permissions. Getters read bits from the masks. Each
 * permission setter adds a bit to one mask, clears it from the other, raises PropertyChanged for
 * every bound name whose value may have moved, then sends ObjectId and both masks to
 * ShellApplication.Manager.SetBranchPermissions. Loading from AccessEntryData goes through the
 * mask setters, which only notify and never call the manager. Some setters cascade into sibling
 * setters so paired permissions stay consistent, and several results also depend on folder
 * placement and the live domain license status.
 */
using System;
using System.ComponentModel;
using App.Views;

/// <summary>
/// Implements INotifyPropertyChanged so bound controls refresh from the RaisePropertyChanged calls,
/// and IComparable so a list of entries can be sorted with CompareTo.
/// </summary>
internal sealed class AccessEntry : INotifyPropertyChanged, IComparable<AccessEntry>
{
    /// <summary>
    /// Identifies the domain object whose permissions this entry edits; every permission setter
    /// passes it to SetBranchPermissions. The first constructor leaves it at 0.
    /// </summary>
    public int ObjectId;
    /// <summary>
    /// Receives the parentID argument of the second constructor; nothing else in this class reads
    /// it.
    /// </summary>
    public int Position;
    /// <summary>
    /// Receives the branchID argument of the second constructor; nothing else in this class reads
    /// it.
    /// </summary>
    public int Depth;
    /// <summary>
    /// Bits granted by this entry. Each permission setter that adds a bit here also clears that bit
    /// from denyMask.
    /// </summary>
    private DomainBranchPermissions allowMask;
    /// <summary>
    /// Bits refused by this entry. Each permission setter that adds a bit here also clears the
    /// matching bit from allowMask.
    /// </summary>
    private DomainBranchPermissions denyMask;
    /// <summary>
    /// Bits this entry may not change. CanChangeAdminFlag tests only AdministratorWriteUsers.
    /// CanBeDeleted tests every locked bit against both other masks.
    /// </summary>
    private DomainBranchPermissions lockedMask;

    /// <summary>
    /// Placement flags, fixed by the constructors. Together with the license status they decide the
    /// restricted-folder case used in the administrator write logic.
    /// </summary>
    private bool inDomainRoot;
    private bool folder;
    private string name;
    private bool inherited;

    /// <summary>
    /// A nonzero count marks the entry as applying to a user. It is independent of
    /// GroupAssignmentCount. When both counts are nonzero, ImagePath and CompareTo treat the entry
    /// as a group.
    /// </summary>
    public int UserAssignmentCount;
    public int GroupAssignmentCount;

    /// <summary>
    /// Builds an entry with only its placement flags set. ObjectId is 0, the masks are empty and
    /// Name is null until LoadFromData or the setters fill them.
    /// </summary>
    public AccessEntry(bool IsInDomainRoot, bool IsFolder)
    {
        this.IsInDomainRootFolder = IsInDomainRoot;
        this.IsFolder = IsFolder;
    }

    /// <summary>
    /// Builds an entry from stored data. ObjectId is copied first, then LoadFromData fills counts,
    /// name, masks and the inherited flag through the property setters. Those setters raise
    /// PropertyChanged, but the event has no subscribers while the constructor is still running.
    /// </summary>
    public AccessEntry(AccessEntryData domainObjectInfo, int parentID, int branchID, bool IsInDomainRoot, bool IsFolder)
    {
        this.ObjectId = domainObjectInfo.HDomainObjectID;

        LoadFromData(domainObjectInfo);

        // The arguments cross over: branchID goes to Depth and parentID goes to Position.
        this.Depth = branchID;
        this.Position = parentID;
        // The placement flags are assigned after loading. LoadFromData never reads them, so the
        // order does not change the loaded masks.
        this.IsInDomainRootFolder = IsInDomainRoot;
        this.IsFolder = IsFolder;
    }

    /// <summary>
    /// Read from ShellApplication.Manager on every access. License-dependent results can therefore
    /// change without any notification from this entry.
    /// </summary>
    public DomainAction DomainLicenseStatus => ShellApplication.Manager.CurrentDomainProperties.UbiquityLicenseStatus;
    /// <summary>
    /// indicates whether current domain has the appropriate license to grant this role
    /// </summary>
    public bool CanUseUbiquityXServiceAndOldDomainFeatures
    {
        get
        {
            // True for NoStatus, UbiquityX and UbiquityPlus. Any other status turns a folder
            // outside the domain root into the restricted case used by the administrator write
            // logic.
            return DomainLicenseStatus == DomainAction.NoStatus || DomainLicenseStatus == DomainAction.UbiquityX || DomainLicenseStatus == DomainAction.UbiquityPlus;
        }
    }

    public DomainBranchPermissions AllowMask
    {
        get { return this.allowMask; }
        set
        {
            // The equality check means a reload with an unchanged mask raises nothing. A real
            // change raises the Allow* permission names plus DenyAdministratorAll, whose getter
            // also tests the WriteUsers allow bit.
            if (value != this.allowMask)
            {
                this.allowMask = value;
                RaisePropertyChanged("DenyAdministratorAll");
                RaisePropertyChanged("AllowAdministratorAll");
                RaisePropertyChanged("AllowAdministratorWriteUsers");
                RaisePropertyChanged("AllowAdministratorReadUsers");
                RaisePropertyChanged("AllowAdministratorManageFolders");
                RaisePropertyChanged("AllowAdministratorViewStatistics");
                RaisePropertyChanged("AllowAdministratorViewDomainLogs");
                RaisePropertyChanged("AllowFullRemoteAccess");
                RaisePropertyChanged("AllowInstallerAccess");
                RaisePropertyChanged("AllowNetworkSecurity");
                RaisePropertyChanged("AllowRemoteChat");
                RaisePropertyChanged("AllowRemoteDesktopRead");
                RaisePropertyChanged("AllowRemoteDesktopWrite");
                RaisePropertyChanged("AllowRemoteFileRead");
                RaisePropertyChanged("AllowRemoteFileWrite");
                RaisePropertyChanged("AllowRemoteSerialAndUSB");
                RaisePropertyChanged("AllowRemoteSystem");
                RaisePropertyChanged("AllowRemoteVPN");
            }
        }
    }
    public DomainBranchPermissions DenyMask
    {
        get { return this.denyMask; }
        set
        {
            // A real change raises the Deny* permission names plus AllowAdministratorAll. An
            // unchanged value raises nothing.
            if (value != this.denyMask)
            {
                this.denyMask = value;
                RaisePropertyChanged("AllowAdministratorAll");
                RaisePropertyChanged("DenyAdministratorAll");
                RaisePropertyChanged("DenyAdministratorWriteUsers");
                RaisePropertyChanged("DenyAdministratorReadUsers");
                RaisePropertyChanged("DenyAdministratorManageFolders");
                RaisePropertyChanged("DenyAdministratorViewStatistics");
                RaisePropertyChanged("DenyAdministratorViewDomainLogs");
                RaisePropertyChanged("DenyFullRemoteAccess");
                RaisePropertyChanged("DenyNetworkSecurity");
                RaisePropertyChanged("DenyInstallerAccess");
                RaisePropertyChanged("DenyRemoteChat");
                RaisePropertyChanged("DenyRemoteDesktopRead");
                RaisePropertyChanged("DenyRemoteDesktopWrite");
                RaisePropertyChanged("DenyRemoteFileRead");
                RaisePropertyChanged("DenyRemoteFileWrite");
                RaisePropertyChanged("DenyRemoteSerialAndUSB");
                RaisePropertyChanged("DenyRemoteSystem");
                RaisePropertyChanged("DenyRemoteVPN");
            }
        }
    }

    public DomainBranchPermissions LockedMask
    {
        get { return this.lockedMask; }
        set
        {
            // Read by CanChangeAdminFlag and CanBeDeleted. A change re-announces only the two
            // administrator user-permission names.
            if (value != this.lockedMask)
            {
                this.lockedMask = value;
                RaisePropertyChanged("AllowAdministratorWriteUsers");
                RaisePropertyChanged("AllowAdministratorReadUsers");
            }
        }
    }
    public bool IsInDomainRootFolder
    {
        get { return this.inDomainRoot; }
        // Only the constructors call this private setter. After construction, the
        // restricted-folder outcome can vary only through the license status.
        private set
        {
            if (this.inDomainRoot != value)
            {
                this.inDomainRoot = value;
                RaisePropertyChanged("AllowAdministratorWriteUsers");
            }
        }
    }

    public bool IsFolder
    {
        get { return this.folder; }
        private set
        {
            if (this.folder != value)
            {
                this.folder = value;
                RaisePropertyChanged("AllowAdministratorWriteUsers");
            }
        }
    }

    public string Name
    {
        get { return this.name; }
        set
        {
            // Strings compare by value here, so assigning the same text again raises nothing.
            // CompareTo uses this value as its final tie-break.
            if (this.name != value)
            {
                this.name = value;
                RaisePropertyChanged("Name");
            }
        }
    }

    public string DisplayName
    {
        get
        {
            // Example: Name "Admins" with Inherited true gives "Admins (inherited)". Explicit
            // entries show Name unchanged.
            if (Inherited)
                return Name + " (inherited)";
            return Name;
        }
    }

    public string ImagePath
    {
        get
        {
            // The group icon wins when both counts are nonzero. An entry with neither count gets
            // an empty path.
            if (IsAppliedToGroup)
                return @"/spa;component/Images/UserGroupIcon.png";
            if (IsAppliedToUser)
                return @"/spa;component/Images/UserIcon.png";
            return string.Empty;
        }
    }

    public bool CanChangeAdminFlag
    {
        // True unless the locked mask contains AdministratorWriteUsers. Both AdministratorAll
        // setters use this to decide whether ReadUsers and WriteUsers join their masks.
        get { return (this.LockedMask & DomainBranchPermissions.AdministratorWriteUsers) == 0; }
    }

    public bool CanBeDeleted
    {
        get
        {
            // Inherited entries and entries with a locked admin flag are never deletable.
            // Otherwise (~L | A | D) equals ~L exactly when neither the allow nor the deny mask
            // shares a bit with L, the locked mask. Example: if L holds only bit X and A holds X,
            // the result gains X, differs from ~L, and deletion is refused. If A holds only some
            // other bit Y, Y already lies in ~L and deletion is allowed.
            if (!Inherited && CanChangeAdminFlag)
                return (~this.LockedMask | this.AllowMask | this.DenyMask) == ~this.LockedMask;
            else
                return false;
        }
    }

    public bool Inherited
    {
        get { return this.inherited; }
        set
        {
            if (this.inherited != value)
            {
                // Changing this flag also changes DisplayName, CanBeDeleted and the CompareTo
                // order.
                this.inherited = value;
                RaisePropertyChanged("Inherited");
                RaisePropertyChanged("AllowAdministratorWriteUsers");
            }
        }
    }

    public bool Explicit
    {
        // Inverse view of Inherited. Assigning it goes through the Inherited setter, so the same
        // notifications fire.
        get { return !Inherited; }
        set { Inherited = !value; }
    }

    /// <summary>
    /// Indicates if this is a user entry, otherwise this is a group entry
    /// </summary>
    public bool IsAppliedToUser { get { return UserAssignmentCount != 0; } }
    /// <summary>
    /// Indicates if this is a group entry, otherwise it is a user entry
    /// </summary>
    public bool IsAppliedToGroup { get { return GroupAssignmentCount != 0; } }

    /// <summary>
    /// indicates whether the This Domain'suser is granted all of the folder management permissions (Manage Folders, View Statistics, View Domain Logs) and write users permission
    /// </summary>
    public bool? AllowAdministratorAll
    {
        get
        {
            // Tri-state read over the AdministratorAll composite in AllowMask: all its bits give
            // true, some give null (indeterminate), none give false. DenyMask is not consulted.
            if ((this.AllowMask & DomainBranchPermissions.AdministratorAll) == DomainBranchPermissions.AdministratorAll)
                return true;
            else if ((this.AllowMask & DomainBranchPermissions.AdministratorAll) > 0)
                return null;
            return false;
        }
        set
        {
            // A null from an indeterminate checkbox is handled as false, so reaching the third
            // state clears the grant rather than keeping a partial one.
            if (value == null)
                value = false;

            // ReadUsers and WriteUsers join the three folder permissions only while the admin flag
            // is unlocked. Example: with WriteUsers locked, setting true adds only ManageFolders,
            // ViewStatistics and ViewDomainLogs, and both user bits stay as loaded.
            var mask = DomainBranchPermissions.AdministratorManageFolders | DomainBranchPermissions.AdministratorViewStatistics | DomainBranchPermissions.AdministratorViewDomainLogs;
            if (CanChangeAdminFlag)
                mask |= DomainBranchPermissions.AdministratorReadUsers | DomainBranchPermissions.AdministratorWriteUsers;

            // Granting clears the same bits from DenyMask. Setting false removes only the allow
            // bits, so earlier denials stay in DenyMask.
            if (value == true)
            {
                this.AllowMask |= mask;
                this.DenyMask &= ~mask;
                // On a folder outside the domain root whose license status is not accepted,
                // WriteUsers is removed again right after the grant. The group grant therefore
                // gives read but not write there.
                if (this.IsFolder && !(this.IsInDomainRootFolder || this.CanUseUbiquityXServiceAndOldDomainFeatures))
                    this.AllowMask &= ~DomainBranchPermissions.AdministratorWriteUsers;
            }
            else
            {
                this.AllowMask &= ~mask;
            }
            // These names are raised whether or not the masks changed, so bound controls re-read
            // even after a no-op assignment.
            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");

            RaisePropertyChanged("AllowAdministratorWriteUsers");
            RaisePropertyChanged("DenyAdministratorWriteUsers");

            RaisePropertyChanged("AllowAdministratorReadUsers");
            RaisePropertyChanged("DenyAdministratorReadUsers");

            RaisePropertyChanged("AllowAdministratorManageFolders");
            RaisePropertyChanged("DenyAdministratorManageFolders");

            RaisePropertyChanged("AllowAdministratorViewStatistics");
            RaisePropertyChanged("DenyAdministratorViewStatistics");

            RaisePropertyChanged("AllowAdministratorViewDomainLogs");
            RaisePropertyChanged("DenyAdministratorViewDomainLogs");


            // The manager receives the final pair once per setter call, after any folder-specific
            // stripping, whether or not the masks changed.
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied all of the folder management permissions (Manage Folders, View Statistics, View Domain Logs) and write users permission
    /// </summary>
    public bool? DenyAdministratorAll
    {
        get
        {
            // The deny test covers ReadUsers and the three folder permissions but not a WriteUsers
            // deny bit. Instead it requires that WriteUsers is absent from AllowMask.
            var mask = DomainBranchPermissions.AdministratorReadUsers | DomainBranchPermissions.AdministratorManageFolders | DomainBranchPermissions.AdministratorViewStatistics | DomainBranchPermissions.AdministratorViewDomainLogs;
            if ((this.DenyMask & mask) == mask && (this.AllowMask & DomainBranchPermissions.AdministratorWriteUsers) == 0)
            {
                // Example: with all four bits denied on a restricted folder (outside the root,
                // license status not accepted), the read is null rather than true.
                if (IsFolder && !(IsInDomainRootFolder || CanUseUbiquityXServiceAndOldDomainFeatures))
                    return null;
                return true;
            }
            // Any partial overlap reads null. So does the case where all four are denied while
            // WriteUsers is still allowed.
            if ((this.DenyMask & mask) > 0)
                return null;
            return false;
        }
        set
        {
            // Null is handled as false, which lifts the denials.
            if (value == null)
                value = false;

            // mask holds the bits that get denied; maskTotal holds the bits withdrawn from
            // AllowMask. With the admin flag unlocked, ReadUsers is denied and both user bits are
            // withdrawn, but WriteUsers is never added to DenyMask here.
            var mask = DomainBranchPermissions.AdministratorManageFolders | DomainBranchPermissions.AdministratorViewStatistics | DomainBranchPermissions.AdministratorViewDomainLogs;
            var maskTotal = DomainBranchPermissions.AdministratorManageFolders | DomainBranchPermissions.AdministratorViewStatistics | DomainBranchPermissions.AdministratorViewDomainLogs;
            if (CanChangeAdminFlag)
            {
                mask |= DomainBranchPermissions.AdministratorReadUsers;
                maskTotal |= DomainBranchPermissions.AdministratorReadUsers | DomainBranchPermissions.AdministratorWriteUsers;
            }

            // Denying withdraws the matching grants. Setting false only removes the deny bits and
            // restores no grants.
            if (value == true)
            {
                this.DenyMask |= mask;
                this.AllowMask &= ~maskTotal;
            }
            else
            {
                this.DenyMask &= ~mask;
            }
            // Raised whether or not the masks changed, as in the AllowAdministratorAll setter.
            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");

            RaisePropertyChanged("AllowAdministratorWriteUsers");
            RaisePropertyChanged("DenyAdministratorWriteUsers");

            RaisePropertyChanged("AllowAdministratorReadUsers");

            RaisePropertyChanged("AllowAdministratorManageFolders");
            RaisePropertyChanged("DenyAdministratorManageFolders");

            RaisePropertyChanged("AllowAdministratorViewStatistics");
            RaisePropertyChanged("DenyAdministratorViewStatistics");

            RaisePropertyChanged("AllowAdministratorViewDomainLogs");
            RaisePropertyChanged("DenyAdministratorViewDomainLogs");


            // The pair is sent even when setting false left both masks as they were.
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether this Domain'suser is granted write users permission
    /// </summary>
    public bool AllowAdministratorWriteUsers
    {
        get
        {
            // Needs the WriteUsers bit in AllowMask. Folder placement affects only the deny side
            // of this permission.
            return (this.AllowMask & DomainBranchPermissions.AdministratorWriteUsers) == DomainBranchPermissions.AdministratorWriteUsers;
        }
        set
        {
            // Write implies read: granting adds both user bits to AllowMask and clears both from
            // DenyMask. Revoking removes only WriteUsers, so read access stays granted.
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.AdministratorReadUsers | DomainBranchPermissions.AdministratorWriteUsers;
                this.DenyMask &= ~(DomainBranchPermissions.AdministratorReadUsers | DomainBranchPermissions.AdministratorWriteUsers);
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.AdministratorWriteUsers;
            }
            // Both AdministratorAll reads depend on the user bits, so they are re-announced along
            // with the read and write pairs.
            RaisePropertyChanged("AllowAdministratorWriteUsers");
            RaisePropertyChanged("DenyAdministratorWriteUsers");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");

            RaisePropertyChanged("AllowAdministratorReadUsers");
            RaisePropertyChanged("DenyAdministratorReadUsers");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether this Domain'suser is denied write users permission
    /// </summary>
    public bool DenyAdministratorWriteUsers
    {
        // Read-only; it changes only through DenyAdministratorReadUsers, the AdministratorAll
        // setters and the mask setters. On a restricted folder only an explicit WriteUsers deny
        // bit counts. Elsewhere a ReadUsers denial also reads as write-denied. Example: a DenyMask
        // holding only ReadUsers reads true on a non-folder entry and false on a restricted
        // folder.
        get
        {
            if (IsFolder && !(IsInDomainRootFolder || CanUseUbiquityXServiceAndOldDomainFeatures))
                return (this.DenyMask & DomainBranchPermissions.AdministratorWriteUsers) == DomainBranchPermissions.AdministratorWriteUsers;
            return (this.DenyMask & DomainBranchPermissions.AdministratorWriteUsers) == DomainBranchPermissions.AdministratorWriteUsers || (this.DenyMask & DomainBranchPermissions.AdministratorReadUsers) == DomainBranchPermissions.AdministratorReadUsers;
        }
    }

    /// <summary>
    /// indicates whether this Domain'suser is granted read users permission
    /// </summary>
    public bool AllowAdministratorReadUsers
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.AdministratorReadUsers) == DomainBranchPermissions.AdministratorReadUsers;
        }
        set
        {
            // Granting read touches only the ReadUsers bits. Revoking read removes only the
            // ReadUsers allow bit, and an existing WriteUsers allow bit stays set.
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.AdministratorReadUsers;
                this.DenyMask &= ~DomainBranchPermissions.AdministratorReadUsers;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.AdministratorReadUsers;
            }
            // The write names are re-announced because DenyAdministratorWriteUsers reads the
            // ReadUsers deny bit, which a grant clears.
            RaisePropertyChanged("AllowAdministratorWriteUsers");
            RaisePropertyChanged("DenyAdministratorWriteUsers");

            RaisePropertyChanged("AllowAdministratorReadUsers");
            RaisePropertyChanged("DenyAdministratorReadUsers");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied read users permission
    /// </summary>
    public bool DenyAdministratorReadUsers
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.AdministratorReadUsers) == DomainBranchPermissions.AdministratorReadUsers;
        }
        set
        {
            // Denying read also withdraws WriteUsers from AllowMask, so a write grant does not
            // outlive a read denial. No write deny bit is set, yet outside restricted folders
            // DenyAdministratorWriteUsers reads true through the ReadUsers bit.
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.AdministratorReadUsers;
                this.AllowMask &= ~(DomainBranchPermissions.AdministratorReadUsers | DomainBranchPermissions.AdministratorWriteUsers);
            }
            else
            {
                // Lifting the denial restores neither grant.
                this.DenyMask &= ~DomainBranchPermissions.AdministratorReadUsers;
            }
            RaisePropertyChanged("AllowAdministratorWriteUsers");
            RaisePropertyChanged("DenyAdministratorWriteUsers");

            RaisePropertyChanged("AllowAdministratorReadUsers");
            RaisePropertyChanged("DenyAdministratorReadUsers");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether this Domain'suser is granted manage folders permission
    /// </summary>
    public bool AllowAdministratorManageFolders
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.AdministratorManageFolders) == DomainBranchPermissions.AdministratorManageFolders;
        }
        // Each folder permission belongs to the fixed mask of both AdministratorAll setters and
        // feeds both tri-state reads, so those two names are re-announced after every change.
        set
        {
            // Granting sets the allow bit and clears the deny bit. Revoking clears only the allow
            // bit, which leaves the permission neither allowed nor denied at this entry.
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.AdministratorManageFolders;
                this.DenyMask &= ~DomainBranchPermissions.AdministratorManageFolders;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.AdministratorManageFolders;
            }
            RaisePropertyChanged("AllowAdministratorManageFolders");
            RaisePropertyChanged("DenyAdministratorManageFolders");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied manage folders permission
    /// </summary>
    public bool DenyAdministratorManageFolders
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.AdministratorManageFolders) == DomainBranchPermissions.AdministratorManageFolders;
        }
        set
        {
            // Denying withdraws the grant. Setting false only lifts the denial and does not grant
            // anything.
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.AdministratorManageFolders;
                this.AllowMask &= ~DomainBranchPermissions.AdministratorManageFolders;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.AdministratorManageFolders;
            }
            RaisePropertyChanged("AllowAdministratorManageFolders");
            RaisePropertyChanged("DenyAdministratorManageFolders");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether this Domain'suser is granted view statistics permission
    /// </summary>
    public bool AllowAdministratorViewStatistics
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.AdministratorViewStatistics) == DomainBranchPermissions.AdministratorViewStatistics;
        }
        // Follows the same grant and revoke rule as ManageFolders, on the ViewStatistics bit.
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.AdministratorViewStatistics;
                this.DenyMask &= ~DomainBranchPermissions.AdministratorViewStatistics;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.AdministratorViewStatistics;
            }
            RaisePropertyChanged("AllowAdministratorViewStatistics");
            RaisePropertyChanged("DenyAdministratorViewStatistics");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied view statistics permission
    /// </summary>
    public bool DenyAdministratorViewStatistics
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.AdministratorViewStatistics) == DomainBranchPermissions.AdministratorViewStatistics;
        }
        // Deny side of ViewStatistics: setting true withdraws the grant, and setting false leaves
        // the bit in neither mask.
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.AdministratorViewStatistics;
                this.AllowMask &= ~DomainBranchPermissions.AdministratorViewStatistics;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.AdministratorViewStatistics;
            }
            RaisePropertyChanged("AllowAdministratorViewStatistics");
            RaisePropertyChanged("DenyAdministratorViewStatistics");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether this Domain'suser is granted view domain logs permission
    /// </summary>
    public bool AllowAdministratorViewDomainLogs
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.AdministratorViewDomainLogs) == DomainBranchPermissions.AdministratorViewDomainLogs;
        }
        // Same rule on the ViewDomainLogs bit. Like the other two folder permissions, it also
        // feeds both AdministratorAll reads.
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.AdministratorViewDomainLogs;
                this.DenyMask &= ~DomainBranchPermissions.AdministratorViewDomainLogs;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.AdministratorViewDomainLogs;
            }
            RaisePropertyChanged("AllowAdministratorViewDomainLogs");
            RaisePropertyChanged("DenyAdministratorViewDomainLogs");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether this Domain'suser is denied view domain logs permission
    /// </summary>
    public bool DenyAdministratorViewDomainLogs
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.AdministratorViewDomainLogs) == DomainBranchPermissions.AdministratorViewDomainLogs;
        }
        // Deny side of ViewDomainLogs. Setting false restores no grant.
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.AdministratorViewDomainLogs;
                this.AllowMask &= ~DomainBranchPermissions.AdministratorViewDomainLogs;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.AdministratorViewDomainLogs;
            }
            RaisePropertyChanged("AllowAdministratorViewDomainLogs");
            RaisePropertyChanged("DenyAdministratorViewDomainLogs");

            RaisePropertyChanged("AllowAdministratorAll");
            RaisePropertyChanged("DenyAdministratorAll");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether this user is granted installer permission
    /// </summary>
    public bool AllowInstallerAccess
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.Installer) == DomainBranchPermissions.Installer;
        }
        // Installer belongs to no composite read here, so only its own pair is re-announced.
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.Installer;
                this.DenyMask &= ~DomainBranchPermissions.Installer;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.Installer;
            }
            RaisePropertyChanged("DenyInstallerAccess");
            RaisePropertyChanged("AllowInstallerAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether this user is denied installer permission
    /// </summary>
    public bool DenyInstallerAccess
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.Installer) == DomainBranchPermissions.Installer;
        }
        // Denying withdraws the installer grant. Setting false only clears the deny bit.
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.Installer;
                this.AllowMask &= ~DomainBranchPermissions.Installer;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.Installer;
            }
            RaisePropertyChanged("DenyInstallerAccess");
            RaisePropertyChanged("AllowInstallerAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether This Domain'suser is granted Network Security permission
    /// </summary>
    public bool AllowNetworkSecurity
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.NetworkSecurity) == DomainBranchPermissions.NetworkSecurity;
        }
        // NetworkSecurity also stands alone: no cascade, and only its own pair is re-announced.
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.NetworkSecurity;
                this.DenyMask &= ~DomainBranchPermissions.NetworkSecurity;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.NetworkSecurity;
            }
            RaisePropertyChanged("AllowNetworkSecurity");
            RaisePropertyChanged("DenyNetworkSecurity");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied Network Security permission
    /// </summary>
    public bool DenyNetworkSecurity
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.NetworkSecurity) == DomainBranchPermissions.NetworkSecurity;
        }
        // Deny side of NetworkSecurity. Setting false leaves the bit in neither mask.
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.NetworkSecurity;
                this.AllowMask &= ~DomainBranchPermissions.NetworkSecurity;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.NetworkSecurity;
            }
            RaisePropertyChanged("DenyNetworkSecurity");
            RaisePropertyChanged("AllowNetworkSecurity");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    public bool? AllowFullRemoteAccess
    {
        // Tri-state over RemoteAccessAll in AllowMask: all bits give true, some give null, none
        // give false.
        get
        {
            if ((AllowMask & DomainBranchPermissions.RemoteAccessAll) == DomainBranchPermissions.RemoteAccessAll)
                return true;
            if ((AllowMask & DomainBranchPermissions.RemoteAccessAll) > 0)
                return null;
            return false;
        }
        set
        {
            // Null is handled as false, clearing every remote grant.
            if (value == null)
                value = false;

            // Complement of the composite. It clears those bits from DenyMask on a grant and from
            // AllowMask on a revoke, and bits outside RemoteAccessAll are kept.
            var mask = ~DomainBranchPermissions.RemoteAccessAll;
            
            // Granting sets the whole composite directly on the masks, bypassing the
            // single-permission setters, so their cascades do not run.
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessAll;
                this.DenyMask &= mask;
            }
            else
            {
                this.AllowMask &= mask;
            }
            // Raises the composite pair and eight single-permission pairs, since any of them may
            // have moved.
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");

            RaisePropertyChanged("AllowRemoteDesktopRead");
            RaisePropertyChanged("DenyRemoteDesktopRead");

            RaisePropertyChanged("AllowRemoteDesktopWrite");
            RaisePropertyChanged("DenyRemoteDesktopWrite");

            RaisePropertyChanged("AllowRemoteFileRead");
            RaisePropertyChanged("DenyRemoteFileRead");

            RaisePropertyChanged("AllowRemoteFileWrite");
            RaisePropertyChanged("DenyRemoteFileWrite");

            RaisePropertyChanged("AllowRemoteSerialAndUSB");
            RaisePropertyChanged("DenyRemoteSerialAndUSB");

            RaisePropertyChanged("AllowRemoteChat");
            RaisePropertyChanged("DenyRemoteChat");

            RaisePropertyChanged("AllowRemoteSystem");
            RaisePropertyChanged("DenyRemoteSystem");

            RaisePropertyChanged("AllowRemoteVPN");
            RaisePropertyChanged("DenyRemoteVPN");

            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote assistance permission
    /// </summary>
    public bool? DenyFullRemoteAccess
    {
        get
        {
            // Mirrors AllowFullRemoteAccess on DenyMask.
            if ((DenyMask & DomainBranchPermissions.RemoteAccessAll) == DomainBranchPermissions.RemoteAccessAll)
                return true;
            if ((DenyMask & DomainBranchPermissions.RemoteAccessAll) > 0)
                return null;
            return false;
        }
        set
        {
            if (value == null)
                value = false;

            var mask = ~DomainBranchPermissions.RemoteAccessAll;

            // Denying the whole set also withdraws every remote grant. Setting false only lifts
            // the denials.
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessAll;
                this.AllowMask &= mask;
            }
            else 
            {
                this.DenyMask &= mask;
            }

            RaisePropertyChanged("DenyFullRemoteAccess");
            RaisePropertyChanged("AllowFullRemoteAccess");

            RaisePropertyChanged("AllowRemoteDesktopRead");
            RaisePropertyChanged("DenyRemoteDesktopRead");

            RaisePropertyChanged("AllowRemoteDesktopWrite");
            RaisePropertyChanged("DenyRemoteDesktopWrite");

            RaisePropertyChanged("AllowRemoteFileRead");
            RaisePropertyChanged("DenyRemoteFileRead");

            RaisePropertyChanged("AllowRemoteFileWrite");
            RaisePropertyChanged("DenyRemoteFileWrite");

            RaisePropertyChanged("AllowRemoteSerialAndUSB");
            RaisePropertyChanged("DenyRemoteSerialAndUSB");

            RaisePropertyChanged("AllowRemoteChat");
            RaisePropertyChanged("DenyRemoteChat");

            RaisePropertyChanged("AllowRemoteSystem");
            RaisePropertyChanged("DenyRemoteSystem");

            RaisePropertyChanged("AllowRemoteVPN");
            RaisePropertyChanged("DenyRemoteVPN");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether This Domain'suser is granted remote desktop read permission
    /// </summary>
    public bool AllowRemoteDesktopRead
    {
        get
        {
            // Tests for any overlap with the RemoteAccessDesktopRead flag, where most
            // single-permission reads require all of a flag's bits. The two tests agree when the
            // flag is a single bit.
            return ((int)this.AllowMask & (int)DomainBranchPermissions.RemoteAccessDesktopRead) > 0;
        }
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessDesktopRead;
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessDesktopRead;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessDesktopRead; 
            }
            RaisePropertyChanged("AllowRemoteDesktopRead");
            RaisePropertyChanged("DenyRemoteDesktopRead");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote desktop read permission
    /// </summary>
    public bool DenyRemoteDesktopRead
    {
        get
        {
            return ((int)this.DenyMask & (int)DomainBranchPermissions.RemoteAccessDesktopRead) > 0;
        }
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessDesktopRead;
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessDesktopRead;
                // Denying read also denies write by calling the DenyRemoteDesktopWrite setter.
                // That setter raises its names and calls SetBranchPermissions before this setter
                // makes its own final call.
                if (!DenyRemoteDesktopWrite)
                    DenyRemoteDesktopWrite = true;
            }
            else
            {
                // Lifting the read denial leaves any write denial in place.
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessDesktopRead;
            }
            RaisePropertyChanged("DenyRemoteDesktopRead");
            RaisePropertyChanged("AllowRemoteDesktopRead");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is granted remote desktop write permission
    /// </summary>
    public bool AllowRemoteDesktopWrite
    {
        get
        {
            return ((int)this.AllowMask & (int)DomainBranchPermissions.RemoteAccessDesktopWrite) > 0;
        }
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessDesktopWrite;
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessDesktopWrite;
                // Allowing write also allows read through the AllowRemoteDesktopRead setter. That
                // setter notifies and calls the manager first, and this setter then sends the same
                // masks again.
                if (!AllowRemoteDesktopRead)
                    AllowRemoteDesktopRead = true;
            }
            else
            {
                // Revoking write leaves read granted.
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessDesktopWrite;
            }
            RaisePropertyChanged("AllowRemoteDesktopWrite");
            RaisePropertyChanged("DenyRemoteDesktopWrite");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote desktop write permission
    /// </summary>
    public bool DenyRemoteDesktopWrite
    {
        get
        {
            return ((int)this.DenyMask & (int)DomainBranchPermissions.RemoteAccessDesktopWrite) > 0;
        }
        set
        {
            // Denying write does not touch read. Only DenyRemoteDesktopRead cascades, into write.
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessDesktopWrite;
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessDesktopWrite;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessDesktopWrite;
            }
            RaisePropertyChanged("DenyRemoteDesktopWrite");
            RaisePropertyChanged("AllowRemoteDesktopWrite");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether This Domain'suser is granted remote file read permission
    /// </summary>
    public bool AllowRemoteFileRead
    {
        get
        {
            // Full-bit test on RemoteAccessFileRead. File read and file write are independent,
            // with no cascade between them.
            return (this.AllowMask & DomainBranchPermissions.RemoteAccessFileRead) == DomainBranchPermissions.RemoteAccessFileRead;
        }
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessFileRead;
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessFileRead;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessFileRead;
            }
            RaisePropertyChanged("AllowRemoteFileRead");
            RaisePropertyChanged("DenyRemoteFileRead");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote file read permission
    /// </summary>
    public bool DenyRemoteFileRead
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.RemoteAccessFileRead) == DomainBranchPermissions.RemoteAccessFileRead;
        }
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessFileRead;
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessFileRead;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessFileRead;
            }
            RaisePropertyChanged("DenyRemoteFileRead");
            RaisePropertyChanged("AllowRemoteFileRead");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether This Domain'suser is granted remote file write permission
    /// </summary>
    public bool AllowRemoteFileWrite
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.RemoteAccessFileWrite) == DomainBranchPermissions.RemoteAccessFileWrite;
        }
        // Same single-bit pattern on RemoteAccessFileWrite. Granting write does not grant file
        // read.
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessFileWrite;
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessFileWrite;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessFileWrite;
            }
            RaisePropertyChanged("AllowRemoteFileWrite");
            RaisePropertyChanged("DenyRemoteFileWrite");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote file write permission
    /// </summary>
    public bool DenyRemoteFileWrite
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.RemoteAccessFileWrite) == DomainBranchPermissions.RemoteAccessFileWrite;
        }
        // Denying file write leaves file read as it is.
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessFileWrite;
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessFileWrite;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessFileWrite;
            }
            RaisePropertyChanged("DenyRemoteFileWrite");
            RaisePropertyChanged("AllowRemoteFileWrite");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether This Domain'suser is granted serial and usb permission
    /// </summary>
    public bool AllowRemoteSerialAndUSB
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.RemoteAccessSerialAndUSB) == DomainBranchPermissions.RemoteAccessSerialAndUSB;
        }
        set
        {
            if (value == true)
            {
                // Serial and USB needs VPN: granting it also grants RemoteAccessVPN and clears
                // both deny bits, which is why the VPN names are re-announced. Revoking removes
                // only SerialAndUSB, so VPN stays granted.
                this.AllowMask |= DomainBranchPermissions.RemoteAccessVPN | DomainBranchPermissions.RemoteAccessSerialAndUSB;
                this.DenyMask &= ~(DomainBranchPermissions.RemoteAccessVPN | DomainBranchPermissions.RemoteAccessSerialAndUSB);
            }
            else
            {
                this.AllowMask &= ~(DomainBranchPermissions.RemoteAccessSerialAndUSB);
            }
            RaisePropertyChanged("AllowRemoteSerialAndUSB");
            RaisePropertyChanged("DenyRemoteSerialAndUSB");
            RaisePropertyChanged("AllowRemoteVPN");
            RaisePropertyChanged("DenyRemoteVPN");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied serial and usb permission
    /// </summary>
    public bool DenyRemoteSerialAndUSB
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.RemoteAccessSerialAndUSB) == DomainBranchPermissions.RemoteAccessSerialAndUSB;
        }
        set
        {
            // Denying SerialAndUSB leaves VPN untouched. The dependency runs only from serial/USB
            // to VPN.
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessSerialAndUSB;
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessSerialAndUSB;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessSerialAndUSB;
            }
            RaisePropertyChanged("DenyRemoteSerialAndUSB");
            RaisePropertyChanged("AllowRemoteSerialAndUSB");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether This Domain'suser is granted remote chat permission
    /// </summary>
    public bool AllowRemoteChat
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.RemoteAccessChat) == DomainBranchPermissions.RemoteAccessChat;
        }
        // Chat has no cascade. Only its own pair and the composite pair are re-announced.
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessChat;
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessChat;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessChat;
            }
            RaisePropertyChanged("AllowRemoteChat");
            RaisePropertyChanged("DenyRemoteChat");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote chat permission
    /// </summary>
    public bool DenyRemoteChat
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.RemoteAccessChat) == DomainBranchPermissions.RemoteAccessChat;
        }
        // Deny side of chat. Setting false restores no grant.
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessChat;
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessChat;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessChat;
            }
            RaisePropertyChanged("DenyRemoteChat");
            RaisePropertyChanged("AllowRemoteChat");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    /// <summary>
    /// indicates whether This Domain'suser is granted remote management permission
    /// </summary>
    public bool AllowRemoteSystem
    {
        get
        {
            return (this.AllowMask & DomainBranchPermissions.RemoteAccessSystem) == DomainBranchPermissions.RemoteAccessSystem;
        }
        // RemoteAccessSystem likewise has no cascade.
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessSystem;
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessSystem;
            }
            else
            {
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessSystem;
            }
            RaisePropertyChanged("AllowRemoteSystem");
            RaisePropertyChanged("DenyRemoteSystem");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote management permission
    /// </summary>
    public bool DenyRemoteSystem
    {
        get
        {
            return (this.DenyMask & DomainBranchPermissions.RemoteAccessSystem) == DomainBranchPermissions.RemoteAccessSystem;
        }
        // Deny side of RemoteAccessSystem. Setting false leaves the bit in neither mask.
        set
        {
            if (value == true)
            {
                this.DenyMask |= DomainBranchPermissions.RemoteAccessSystem;
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessSystem;
            }
            else
            {
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessSystem;
            }
            RaisePropertyChanged("DenyRemoteSystem");
            RaisePropertyChanged("AllowRemoteSystem");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is granted remote connectivity permission
    /// </summary>
    public bool AllowRemoteVPN
    {
        get
        {
            // Uses an any-overlap test, like the desktop reads.
            return ((int)this.AllowMask & (int)DomainBranchPermissions.RemoteAccessVPN) > 0;
        }
        set
        {
            if (value == true)
            {
                this.AllowMask |= DomainBranchPermissions.RemoteAccessVPN;
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessVPN;
            }
            else
            {
                // Revoking VPN also revokes SerialAndUSB through its setter, which notifies and
                // calls the manager before this setter does. Example: with both granted, setting
                // false clears VPN here, then AllowRemoteSerialAndUSB = false clears the serial
                // bit, giving two manager calls.
                this.AllowMask &= ~DomainBranchPermissions.RemoteAccessVPN;
                if (AllowRemoteSerialAndUSB)
                    AllowRemoteSerialAndUSB = false;
            }
            RaisePropertyChanged("AllowRemoteVPN");
            RaisePropertyChanged("DenyRemoteVPN");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }
    /// <summary>
    /// indicates whether This Domain'suser is denied remote connectivity permission
    /// </summary>
    public bool DenyRemoteVPN
    {
        get
        {
            return ((int)this.DenyMask & (int)DomainBranchPermissions.RemoteAccessVPN) > 0;
        }
        set
        {
            if (value == true)
            {
                // Denying VPN withdraws both the VPN and SerialAndUSB grants directly on the
                // masks, without the cascading setter, and adds only the VPN deny bit.
                this.DenyMask |= DomainBranchPermissions.RemoteAccessVPN;
                this.AllowMask &= ~(DomainBranchPermissions.RemoteAccessVPN | DomainBranchPermissions.RemoteAccessSerialAndUSB);
            }
            else
            {
                // Lifting the denial restores no grants, including SerialAndUSB.
                this.DenyMask &= ~DomainBranchPermissions.RemoteAccessVPN;
            }

            RaisePropertyChanged("DenyRemoteVPN");
            RaisePropertyChanged("AllowRemoteVPN");
            RaisePropertyChanged("AllowRemoteSerialAndUSB");
            RaisePropertyChanged("DenyRemoteSerialAndUSB");
            RaisePropertyChanged("AllowFullRemoteAccess");
            RaisePropertyChanged("DenyFullRemoteAccess");
            ShellApplication.Manager.SetBranchPermissions(ObjectId, AllowMask, DenyMask);
        }
    }

    public int CompareTo(AccessEntry other)
    {
        // Returning 1 places this entry after a null.
        if (other == null) return 1;
        // The order is explicit before inherited, then group entries before others, then Name
        // through string.CompareTo, which is culture-sensitive. Because the inherited test comes
        // first, an explicit user "b" sorts before an inherited group "a".
        if (other.Inherited && !Inherited)
            return -1;
        else if (!other.Inherited && Inherited)
            return 1;
        else if (other.IsAppliedToGroup && !IsAppliedToGroup)
            return 1;
        else if (!other.IsAppliedToGroup && IsAppliedToGroup)
            return -1;
        else
            return this.Name.CompareTo(other.Name);
    }

    /// <summary>
    /// Raised for computed names too, so bound controls re-read getters such as the tri-state ones.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Public, so callers can re-announce a name. With no subscribers it does nothing.
    /// </summary>
    public void RaisePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Copies stored fields in a fixed order: the two counts, then Name, AllowMask, DenyMask,
    /// LockedMask and Inherited through their setters. The setters notify only for values that
    /// differ, and none of them calls SetBranchPermissions, so a reload never writes back to the
    /// manager. ObjectId is not touched here.
    /// </summary>
    public void LoadFromData(AccessEntryData domainObjectInfo)
    {
        // The counts are plain fields, so a change in ImagePath or CompareTo order raises no
        // notification.
        GroupAssignmentCount = domainObjectInfo.Mhgroupid;
        UserAssignmentCount = domainObjectInfo.Mhuserid;
        Name = domainObjectInfo.Caption;
        // The raw masks are cast straight to DomainBranchPermissions, and PermissionMask becomes
        // the locked mask.
        AllowMask = (DomainBranchPermissions)domainObjectInfo.AllowPermissionMask;
        DenyMask = (DomainBranchPermissions)domainObjectInfo.DenyPermissionMask;
        LockedMask = (DomainBranchPermissions)domainObjectInfo.PermissionMask;
        Inherited = domainObjectInfo.Inheres;
    }

}
