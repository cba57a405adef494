/*
 * Represents one user in a directory tree and backs a user-editing view. Each editable field has a
 * "Current" value holding what was last loaded from a UserInfo, plus an edit value the view binds
 * to. LoadUserData fills both sides of every pair. Each setter re-raises EditUserApplyEnable, so
 * the apply button follows the edits. onExecuteEditUserApplyCommand sends only the differences to
 * AppContext.Manager, and UpdateGroups links this node into the group nodes found under the tree
 * root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ControlCenter.Cc.Tm.Resources;

namespace App.Singletons;

internal sealed class DirectoryUserReferenceItem : DirectoryNode
{
	/// <summary>
	/// Each command is built on its first get and cached in its field, so the view always gets the
	/// same instance.
	/// </summary>
	private ICommand _DeleteCommand;

	private ICommand _RenameCommand;

	/// <summary>
	/// Holds the picker only while onExecutePreviewDomainCommand has it open. SetPickerItemsSource
	/// writes into it through this field.
	/// </summary>
	private PickerWindow _ConfigureDialog;

	private ICommand _PreviewDomainCommand;

	private bool _IsReference;

	private ObservableCollection<GroupItem> _Groups;

	private ICommand _EditUserCommand;

	/// <summary>
	/// Fields named Current hold the values last loaded. The matching field without the prefix
	/// holds the value being edited. The apply logic compares the two.
	/// </summary>
	private bool _CurrentMustChangePasswordNextLogin;

	private bool _MustChangePasswordNextLogin;

	/// <summary>
	/// This public field bypasses the CurrentExpirationTime setter, so writing it directly skips
	/// the DateTime.MinValue-to-null mapping and the change notifications.
	/// </summary>
	public System.Nullable<DateTime> currentExpirationTime;

	private System.Nullable<DateTime> _ExpirationTime;

	private bool _IsUserEMailActivated;

	private string _CurrentFirstName;

	private string _FirstName;

	private string _CurrentLastName;

	private string _LastName;

	private string _Phone;

	private bool _CurrentForceTwoFactorActivation;

	private bool _ForceTwoFactorActivation;

	/// <summary>
	/// The password fields start empty. EditUserApplyEnable and the apply handler treat two empty
	/// fields as "leave the password unchanged".
	/// </summary>
	private string _password = string.Empty;

	private string _confirmPassword = string.Empty;

	private string _CurrentUserEmail = string.Empty;

	private string _UserEMail = string.Empty;

	private string _CurrentPhone = string.Empty;

	public bool IsAdministratorViewDomainOperationLogs => AppContext.Manager.IsAdministratorViewDomainOperationLogs;

	/// <summary>
	/// Deleting the account you are logged on with is refused with a warning whenever
	/// Manager.AccountID is nonzero. Without write permission nothing happens, since CanExecute is
	/// always true. The confirmation is queued through BeginInvoke, so it runs after this handler
	/// returns.
	/// </summary>
	public override ICommand DeleteCommand
	{
		get
		{
			if (_DeleteCommand == null)
			{
				_DeleteCommand = new RelayCommand(delegate
				{
					if (AppContext.Manager.AccountID != 0 && AppContext.Manager.AccountID == ID)
					{
						AppContext.MainWindow.ShowWarning(Resources.WarningYouCannotDeleteYourLogonAccount);
					}
					else if (IsAdministratorWriteUsers)
					{
						DispatcherHelper.GetDispatcher().BeginInvoke(new Action(onExecuteDeleteUserCommand), new object[0]);
					}
				}, (object arg) => true);
			}
			return _DeleteCommand;
		}
	}

	/// <summary>
	/// The write-permission check for renaming happens inside onExecuteRenameUserCommand, not in
	/// CanExecute.
	/// </summary>
	public override ICommand RenameCommand
	{
		get
		{
			if (_RenameCommand == null)
			{
				_RenameCommand = new RelayCommand(onExecuteRenameUserCommand, (object arg) => true);
			}
			return _RenameCommand;
		}
	}

	/// <summary>
	/// Queued on the dispatcher because onExecutePreviewDomainCommand blocks on a modal dialog.
	/// </summary>
	public ICommand PreviewDomainCommand
	{
		get
		{
			if (_PreviewDomainCommand == null)
			{
				_PreviewDomainCommand = new RelayCommand(delegate
				{
					DispatcherHelper.GetDispatcher().BeginInvoke(new Action(onExecutePreviewDomainCommand), new object[0]);
				}, (object arg) => true);
			}
			return _PreviewDomainCommand;
		}
	}

	/// <summary>
	/// Plain flag that raises no change notification.
	/// </summary>
	public bool IsReference
	{
		get
		{
			return _IsReference;
		}
		set
		{
			_IsReference = value;
		}
	}

	public ObservableCollection<GroupItem> Groups => _Groups;

	public ICommand EditUserCommand
	{
		get
		{
			if (_EditUserCommand == null)
			{
				_EditUserCommand = new RelayCommand(delegate
				{
					onExecuteEditUserApplyCommand();
				}, (object arg) => true);
			}
			return _EditUserCommand;
		}
	}

	/// <summary>
	/// Changing either password field re-evaluates EditUserApplyEnable, which checks that the two
	/// entries match.
	/// </summary>
	public string Password
	{
		get
		{
			return _password;
		}
		set
		{
			if (_password != value)
			{
				_password = value;
				this.notifyPropertyChanged("Password");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public string ConfirmPassword
	{
		get
		{
			return _confirmPassword;
		}
		set
		{
			if (_confirmPassword != value)
			{
				_confirmPassword = value;
				this.notifyPropertyChanged("ConfirmPassword");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public bool CurrentMustChangePasswordNextLogin
	{
		get
		{
			return _CurrentMustChangePasswordNextLogin;
		}
		set
		{
			if (_CurrentMustChangePasswordNextLogin != value)
			{
				_CurrentMustChangePasswordNextLogin = value;
				this.notifyPropertyChanged("CurrentMustChangePasswordNextLogin");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public bool MustChangePasswordNextLogin
	{
		get
		{
			return _MustChangePasswordNextLogin;
		}
		set
		{
			if (_MustChangePasswordNextLogin != value)
			{
				_MustChangePasswordNextLogin = value;
				this.notifyPropertyChanged("MustChangePasswordNextLogin");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	/// <summary>
	/// DateTime.MinValue is stored as null, so "no expiration" is always kept as null. For example,
	/// LoadUserData passing MinValue leaves this null, and it then compares equal to a null
	/// ExpirationTime.
	/// </summary>
	public System.Nullable<DateTime> CurrentExpirationTime
	{
		get
		{
			return currentExpirationTime;
		}
		set
		{
			if (currentExpirationTime == value)
			{
				return;
			}
			DateTime dateTime = DateTime.MinValue;
			System.Nullable<DateTime> newExpirationTime;
			if (!(value == dateTime))
			{
				newExpirationTime = value;
			}
			else
			{
				value = default(System.Nullable<DateTime>);
				newExpirationTime = value;
			}
			currentExpirationTime = newExpirationTime;
			this.notifyPropertyChanged("CurrentExpirationTime");
			this.notifyPropertyChanged("EditUserApplyEnable");
		}
	}

	/// <summary>
	/// Uses the same MinValue-to-null mapping as CurrentExpirationTime, so both sides of the pair
	/// compare on the same terms.
	/// </summary>
	public System.Nullable<DateTime> ExpirationTime
	{
		get
		{
			return _ExpirationTime;
		}
		set
		{
			if (_ExpirationTime == value)
			{
				return;
			}
			DateTime dateTime = DateTime.MinValue;
			System.Nullable<DateTime> expirationTime;
			if (!(value == dateTime))
			{
				expirationTime = value;
			}
			else
			{
				value = default(System.Nullable<DateTime>);
				expirationTime = value;
			}
			_ExpirationTime = expirationTime;
			this.notifyPropertyChanged("ExpirationTime");
			this.notifyPropertyChanged("EditUserApplyEnable");
		}
	}

	/// <summary>
	/// IsEmailChanged depends on this value too, so it is notified along with the apply state.
	/// </summary>
	public string CurrentEmail
	{
		get
		{
			return _CurrentUserEmail;
		}
		set
		{
			if (!(_CurrentUserEmail == value))
			{
				_CurrentUserEmail = value;
				this.notifyPropertyChanged("CurrentEmail");
				this.notifyPropertyChanged("EditUserApplyEnable");
				this.notifyPropertyChanged("IsEmailChanged");
			}
		}
	}

	/// <summary>
	/// Also notifies IsValidEmailAddress, so the view's validity indicator updates while the
	/// address is typed.
	/// </summary>
	public string EMail
	{
		get
		{
			return _UserEMail;
		}
		set
		{
			if (!(_UserEMail == value))
			{
				_UserEMail = value;
				this.notifyPropertyChanged("EMail");
				this.notifyPropertyChanged("IsEmailChanged");
				this.notifyPropertyChanged("EditUserApplyEnable");
				this.notifyPropertyChanged("IsValidEmailAddress");
			}
		}
	}

	public bool IsEmailChanged => EMail != CurrentEmail;

	/// <summary>
	/// Not part of the edit pairs, so it never affects EditUserApplyEnable or the update that is
	/// sent.
	/// </summary>
	public bool IsEmailActivated
	{
		get
		{
			return _IsUserEMailActivated;
		}
		set
		{
			if (_IsUserEMailActivated != value)
			{
				_IsUserEMailActivated = value;
				this.notifyPropertyChanged("IsEmailActivated");
			}
		}
	}

	/// <summary>
	/// Only the Current names feed UserDisplayName. Editing FirstName therefore leaves the
	/// displayed name alone until new data is loaded.
	/// </summary>
	public string CurrentFirstName
	{
		get
		{
			return _CurrentFirstName;
		}
		set
		{
			if (!(_CurrentFirstName == value))
			{
				_CurrentFirstName = value;
				this.notifyPropertyChanged("CurrentFirstName");
				this.notifyPropertyChanged("UserDisplayName");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public string FirstName
	{
		get
		{
			return _FirstName;
		}
		set
		{
			if (!(_FirstName == value))
			{
				_FirstName = value;
				this.notifyPropertyChanged("FirstName");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public string CurrentLastName
	{
		get
		{
			return _CurrentLastName;
		}
		set
		{
			if (!(_CurrentLastName == value))
			{
				_CurrentLastName = value;
				this.notifyPropertyChanged("CurrentLastName");
				this.notifyPropertyChanged("UserDisplayName");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public string LastName
	{
		get
		{
			return _LastName;
		}
		set
		{
			if (!(_LastName == value))
			{
				_LastName = value;
				this.notifyPropertyChanged("LastName");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	/// <summary>
	/// The name parts are joined even if one is blank. For example, first "Ann" with last null
	/// gives "Ann ". The node Name is used only when both parts are null or whitespace.
	/// </summary>
	public string UserDisplayName
	{
		get
		{
			if (!string.IsNullOrWhiteSpace(CurrentFirstName) || !string.IsNullOrWhiteSpace(CurrentLastName))
			{
				return CurrentFirstName + " " + CurrentLastName;
			}
			return Name;
		}
	}

	public string CurrentPhone
	{
		get
		{
			return _CurrentPhone;
		}
		set
		{
			if (!(_CurrentPhone == value))
			{
				_CurrentPhone = value;
				this.notifyPropertyChanged("CurrentPhone");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public string Phone
	{
		get
		{
			return _Phone;
		}
		set
		{
			if (!(_Phone == value))
			{
				_Phone = value;
				this.notifyPropertyChanged("Phone");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public bool CurrentForceTwoFactorActivation
	{
		get
		{
			return _CurrentForceTwoFactorActivation;
		}
		set
		{
			if (_CurrentForceTwoFactorActivation != value)
			{
				_CurrentForceTwoFactorActivation = value;
				this.notifyPropertyChanged("CurrentForceTwoFactorActivation");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public bool ForceTwoFactorActivation
	{
		get
		{
			return _ForceTwoFactorActivation;
		}
		set
		{
			if (_ForceTwoFactorActivation != value)
			{
				_ForceTwoFactorActivation = value;
				this.notifyPropertyChanged("ForceTwoFactorActivation");
				this.notifyPropertyChanged("EditUserApplyEnable");
			}
		}
	}

	public bool IsValidEmailAddress => Validation.CheckMailAddress(EMail);

	/// <summary>
	/// Three conditions must all hold. First, the passwords are both empty or pass
	/// CheckEqualPassword. Second, the e-mail is unchanged or passes CheckMailAddress. Third,
	/// something differs from the loaded values. modified starts true and is recomputed only when
	/// no password is typed and the e-mail is unchanged. In that case the remaining pairs are
	/// compared in turn. For example, if only Phone differs, the inner if is skipped and modified
	/// stays true. If every pair is equal, modified becomes the two-factor comparison, which is
	/// false.
	/// </summary>
	public bool EditUserApplyEnable
	{
		get
		{
			bool result = (string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ConfirmPassword)) || Validation.CheckEqualPassword(Password, ConfirmPassword);
			bool result2 = (EMail == CurrentEmail) || Validation.CheckMailAddress(EMail);
			bool modified = true;
			if (string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ConfirmPassword) && !(EMail != CurrentEmail))
			{
				System.Nullable<DateTime> nullable = ExpirationTime;
				System.Nullable<DateTime> nullable2 = CurrentExpirationTime;
				bool num = nullable != nullable2;
				if (!num && !(FirstName != CurrentFirstName) && !(LastName != CurrentLastName) && !(Phone != CurrentPhone) && MustChangePasswordNextLogin == CurrentMustChangePasswordNextLogin)
				{
					modified = ForceTwoFactorActivation != CurrentForceTwoFactorActivation;
				}
			}
			return result && result2 && modified;
		}
	}

	/// <summary>
	/// Groups must exist before LoadUserData runs. The node ID comes from info.id.
	/// </summary>
	public DirectoryUserReferenceItem(UserInfo info, FolderNode parent)
		: base(info.id, parent)
	{
		_Groups = new ObservableCollection<GroupItem>();
		LoadUserData(info);
	}

	/// <summary>
	/// Copies every loaded value back into its edit field, which makes EditUserApplyEnable false
	/// again unless a password is typed. Password, ConfirmPassword and IsEmailActivated are not
	/// touched.
	/// </summary>
	public void RevertChanges()
	{
		EMail = CurrentEmail;
		FirstName = CurrentFirstName;
		LastName = CurrentLastName;
		Phone = CurrentPhone;
		ExpirationTime = CurrentExpirationTime;
		MustChangePasswordNextLogin = CurrentMustChangePasswordNextLogin;
		ForceTwoFactorActivation = CurrentForceTwoFactorActivation;
	}

	/// <summary>
	/// Pending user and data synchronization for this ID is cancelled only when the parent folder
	/// grants write access.
	/// </summary>
	public override void Dispose()
	{
		this.notifyPropertyChanged("EditUserApplyEnable");
		if (IsAdministratorWriteUsers)
		{
			AppContext.Manager.cancelUserSynchronize(ID);
			AppContext.Manager.cancelDataSynchronize(ID);
		}
	}

	/// <summary>
	/// Returns false when the parent is not a FolderNode or has no ParentFolder.
	/// </summary>
	public bool IsAdministratorWriteUsers
	{
		get
		{
			FolderItem parentFolder = ParentFolder;
			if (parentFolder == null)
			{
				return false;
			}
			return parentFolder.IsAdministratorWriteUsers;
		}
	}

	public FolderItem ParentFolder
	{
		get
		{
			if (Parent is FolderNode)
			{
				return ((FolderNode)Parent).ParentFolder;
			}
			return null;
		}
	}

	/// <summary>
	/// The icon reflects write permission on the parent folder, not any property of the user.
	/// </summary>
	public string ImagePath
	{
		get
		{
			if (IsAdministratorWriteUsers)
			{
				return "/Resources/Images/User_Administrator.png";
			}
			return "/Resources/Images/User.png";
		}
	}

	/// <summary>
	/// Each pair is assigned so that edit and Current end up equal, so right after loading
	/// EditUserApplyEnable is false unless a password is typed. The expiration passes through the
	/// setter, which turns MinValue into null. The final notify makes sure bindings re-read the
	/// apply state.
	/// </summary>
	public void LoadUserData(UserInfo info)
	{
		Name = info.name;
		CurrentExpirationTime = new System.Nullable<DateTime>(info.expirationTime);
		ExpirationTime = CurrentExpirationTime;
		EMail = (CurrentEmail = info.email);
		IsEmailActivated = info.isEmailActivated;
		FirstName = (CurrentFirstName = info.firstName);
		LastName = (CurrentLastName = info.lastName);
		Phone = (CurrentPhone = info.phone);
		CurrentMustChangePasswordNextLogin = (MustChangePasswordNextLogin = info.mustChangePasswordNextLogin);
		CurrentForceTwoFactorActivation = (ForceTwoFactorActivation = info.forceTwoFactorActivation);
		this.notifyPropertyChanged("EditUserApplyEnable");
	}

	/// <summary>
	/// Rebuilds Groups from scratch. Each reference is first resolved as an existing group under
	/// the root and refreshed with setup. If the group is missing, a new GroupItem is created
	/// inside the folder found by folderId. If that folder is missing too, a structure refresh is
	/// requested and the loop stops, leaving Groups with only the entries added so far. If the root
	/// is not a FolderItem, Groups stays empty.
	/// </summary>
	public void UpdateGroups(List<GroupRef> groupEntries)
	{
		Groups.Clear();
		FolderItem rootFolder = GetRoot() as FolderItem;
		if (rootFolder == null)
		{
			return;
		}
		foreach (GroupRef item in groupEntries)
		{
			GroupItem groupItem = rootFolder.hitGroupById<GroupItem>(item.groupId);
			if (groupItem == null)
			{
				FolderItem folderItem = rootFolder.hitGroupById<FolderItem>(item.folderId);
				if (folderItem == null)
				{
					AppContext.Manager.updateServerConfigurationStructureWorker(0);
					return;
				}
				groupItem = new GroupItem(item, folderItem.Owner);
				folderItem.addUserGroupStatus(groupItem);
			}
			else
			{
				groupItem.setup(item);
			}
			Groups.Add(groupItem);
			// The IndexOf check keeps repeated UpdateGroups calls from adding this user to the
			// group twice.
			if (groupItem.Users.IndexOf(this) < 0)
			{
				groupItem.Users.Add(this);
			}
		}
	}

	/// <summary>
	/// Items arriving when no picker is open are dropped. Setting IsReady tells the open picker
	/// that its list is filled.
	/// </summary>
	public void SetPickerItemsSource(ObservableCollection<DirectoryNode> items)
	{
		if (_ConfigureDialog != null)
		{
			_ConfigureDialog.ItemsSource = items;
			_ConfigureDialog.IsReady = true;
		}
	}

	/// <summary>
	/// A password is sent only when both fields are filled and match. If only one field is filled,
	/// text stays null and setPassword is false. A null ExpirationTime is sent as DateTime.MinValue
	/// with its modified flag set. The e-mail is validated only if it changed. Every modified flag
	/// compares an edit value with its Current value. The Current values are not updated here.
	/// </summary>
	private void onExecuteEditUserApplyCommand()
	{
		string text = null;
		DateTime value = DateTime.MinValue;
		if (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ConfirmPassword))
		{
			if (!Validation.CheckEqualPassword(Password, ConfirmPassword))
			{
				AppContext.MainWindow.ShowMessage(Resources.WarningPasswordMistmatch, MessageBoxImage.Hand);
				return;
			}
			text = Password;
		}
		bool modifiedExpirationTime = false;
		System.Nullable<DateTime> nullable = ExpirationTime;
		System.Nullable<DateTime> nullable2 = CurrentExpirationTime;
		if (nullable != nullable2)
		{
			value = ExpirationTime ?? DateTime.MinValue;
			modifiedExpirationTime = true;
		}
		if (EMail != CurrentEmail && !Validation.CheckMailAddress(EMail))
		{
			AppContext.MainWindow.ShowMessage(Resources.WarningInvalidMailAddress, MessageBoxImage.Hand);
			return;
		}
		UserUpdate webOperationParamsUserEdit = new UserUpdate
		{
			userId = ID,
			changePassword = false,
			userName = Name,
			setPassword = (text != null),
			password = text,
			modifiedExpirationTime = modifiedExpirationTime,
			expirationTime = value,
			modifiedEMail = (EMail != CurrentEmail),
			eMail = EMail,
			modifiedFirstName = (FirstName != CurrentFirstName),
			firstName = FirstName,
			modifiedLastName = (LastName != CurrentLastName),
			lastName = LastName,
			modifiedPhone = (Phone != CurrentPhone),
			phone = Phone,
			modifiedMustChangePasswordNextLogin = (MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin),
			mustChangePasswordNextLogin = MustChangePasswordNextLogin,
			modifiedForceTwoFactorActivation = (ForceTwoFactorActivation != CurrentForceTwoFactorActivation),
			forceTwoFactorActivation = ForceTwoFactorActivation
		};
		AppContext.Manager.modifyUser(WebOperationCommands.EditUser, webOperationParamsUserEdit);
	}

	/// <summary>
	/// Runs from the dispatcher queue. The user is deleted only if the confirmation is accepted.
	/// </summary>
	private void onExecuteDeleteUserCommand()
	{
		if (AppContext.MainWindow.ShowQuestion(Resources.ConfirmDeleteUserRequest, Resources.CaptionConfirm, MessageBoxImage.Question))
		{
			AppContext.Manager.deleteUser(ID);
		}
	}

	/// <summary>
	/// The rename request is sent only when the modal dialog returns true, using the name typed in
	/// it.
	/// </summary>
	private void onExecuteRenameUserCommand(object arg)
	{
		if (IsAdministratorWriteUsers)
		{
			DirectoryItem renameDirectoryItemWindow = RenameDialogFactory.Create(Name, 90);
			if (renameDirectoryItemWindow.ShowModal())
			{
				AppContext.Manager.renameUser(ID, renameDirectoryItemWindow.DirectoryItemName);
			}
		}
	}

	/// <summary>
	/// The dialog is created before fireGetReferenceItems, so SetPickerItemsSource can fill it when
	/// the items arrive. ShowDialog blocks until the dialog closes. On OK with a selection, the
	/// selected node is looked up by ID under the root, using its runtime type. A FolderNode
	/// selection exits with no action.
	/// </summary>
	private void onExecutePreviewDomainCommand()
	{
		_ConfigureDialog = new PickerWindow();
		AppContext.Manager.ServerProtocol.fireGetReferenceItems(ID);
		_ConfigureDialog.Title = string.Format(Resources.SelectGroupItemUserGroupMembershipTitleInfo, Name);
		_ConfigureDialog.ShowDialog();
		bool? finalResult = _ConfigureDialog.FinalResult;
		if (finalResult == true && _ConfigureDialog.SelectedItem != null)
		{
			DirectoryNode selectedItem = _ConfigureDialog.SelectedItem;
			DirectoryNode rootNode = GetRoot() as DirectoryNode;
			if (rootNode == null)
			{
				return;
			}
			DirectoryNode directoryItem = null;
			if (selectedItem is FolderNode)
			{
				return;
			}
			if (selectedItem is FolderItem)
			{
				directoryItem = rootNode.hitGroupById<FolderItem>(selectedItem.ID);
			}
			else if (selectedItem is UserItem)
			{
				directoryItem = rootNode.hitGroupById<UserItem>(selectedItem.ID);
			}
			else if (selectedItem is DirectoryUserReferenceItem)
			{
				directoryItem = rootNode.hitGroupById<DirectoryUserReferenceItem>(selectedItem.ID);
			}
			else if (selectedItem is GroupItem)
			{
				directoryItem = rootNode.hitGroupById<GroupItem>(selectedItem.ID);
			}
			else if (selectedItem is RoleItem)
			{
				directoryItem = rootNode.hitGroupById<RoleItem>(selectedItem.ID);
			}
			// A null result means no node with that ID and type is under the root any more, so the
			// user is warned instead of navigated.
			if (directoryItem == null)
			{
				AppContext.MainWindow.ShowMessage(Resources.WarningTheFolderNoLongerExists, MessageBoxImage.Asterisk);
			}
			else
			{
				// The folder tree is told to select first, and then the found node is expanded and
				// marked selected.
				AppContext.MainWindow.FolderTree.SelectFolder();
				directoryItem.IsExpanded = true;
				directoryItem.IsSelected = true;
			}
		}
		_ConfigureDialog = null;
	}
}
