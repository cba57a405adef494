/*
 * Presents one user access group as a tree item built from a MembershipLink, holding the group's
 * member list in an observable collection. LoadUsers fills that list by resolving each incoming
 * record against existing users, or creating one under its owning group, and links each user back
 * to this group. Delete, rename, remove-user and add-user commands are created lazily and forward
 * the group's ID to ControlCenterApp.Manager. Write permission comes from the folder above the
 * parent item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace App
{
	internal sealed class UserAccessGroupFolder : ManagedItemBase
	{
		public UserAccessGroupFolder(MembershipLink folder, dje_qKUB6ZVNACJU27HR6URXRMZEADRKESLSLSJNW99M8AXZ69Z8VJK9N8HA8URCY8LWHHR36F4SNWRMTE_ejd parent) : base(folder.dxk, parent)
		{
			this.users = new ObservableCollection<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd>();
			this.InitializeFrom(folder);
		}

		public bool IsAdministratorViewDomainOperationLogs
		{
			get
			{
				return ControlCenterApp.Manager.IsAdministratorViewDomainOperationLogs;
			}
		}

		public ObservableCollection<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd> Users
		{
			get
			{
				return this.users;
			}
		}

		/// <summary>
		/// Every command's can-execute predicate returns true, so permission is enforced inside the
		/// handlers rather than by disabling the command.
		/// </summary>
		public override ICommand DeleteCommand
		{
			get
			{
				if (this.deleteCommand == null)
				{
					this.deleteCommand = new RelayCommand(new Action<object>(this.DeleteGroup), (object _) => true);
				}
				return this.deleteCommand;
			}
		}

		public override ICommand RenameCommand
		{
			get
			{
				if (this.renameCommand == null)
				{
					this.renameCommand = new RelayCommand(new Action<object>(this.RenameGroup), (object _) => true);
				}
				return this.renameCommand;
			}
		}

		public ICommand RemoveUserCommand
		{
			get
			{
				if (this.removeUserCommand == null)
				{
					this.removeUserCommand = new RelayCommand(new Action<object>(this.RemoveUser), (object _) => true);
				}
				return this.removeUserCommand;
			}
		}

		public ICommand AddUserCommand
		{
			get
			{
				if (this.addUserCommand == null)
				{
					this.addUserCommand = new RelayCommand(new Action<object>(this.AddUser), (object _) => true);
				}
				return this.addUserCommand;
			}
		}

		public bool IsAdministratorWriteUsers
		{
			get
			{
				dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd parentFolder = this.ParentFolder;
				return parentFolder != null && parentFolder.IsAdministratorWriteUsers;
			}
		}

		public string ImagePath
		{
			get
			{
				if (this.IsAdministratorWriteUsers)
				{
					return "Images/Point-of-Interest/Icon_POI_FolderOpen.png";
				}
				return "Images/Point-of-Interest/Icon_POI_FolderClose.png";
			}
		}

		public override void Refresh()
		{
			this.__n557cce7728370446aab4ae09("Children");
			ControlCenterApp.Manager.lpy(this.ID);
			ControlCenterApp.Manager.lqa(this.ID);
		}

		/// <summary>
		/// Resolves only when Parent is of the
		/// dje_qKUB6ZVNACJU27HR6URXRMZEADRKESLSLSJNW99M8AXZ69Z8VJK9N8HA8URCY8LWHHR36F4SNWRMTE_ejd
		/// type; for any other parent it returns null, which makes IsAdministratorWriteUsers false.
		/// </summary>
		public dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd ParentFolder
		{
			get
			{
				if (this.Parent is dje_qKUB6ZVNACJU27HR6URXRMZEADRKESLSLSJNW99M8AXZ69Z8VJK9N8HA8URCY8LWHHR36F4SNWRMTE_ejd)
				{
					return (this.Parent as dje_qKUB6ZVNACJU27HR6URXRMZEADRKESLSLSJNW99M8AXZ69Z8VJK9N8HA8URCY8LWHHR36F4SNWRMTE_ejd).ParentFolder;
				}
				return null;
			}
		}

		internal void InitializeFrom(MembershipLink folder)
		{
			this.Name = folder.dxm;
			this.__n557cce7728370446aab4ae09("ImagePath");
		}

		internal void LoadUsers(List<UserData> groupUserIDs)
		{
			// Clearing first means an unresolved ial() leaves the list empty rather than stale.
			this.users.Clear();
			dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd parent = this.ial() as dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd;
			if (parent == null)
			{
				return;
			}
			// Each record is first matched to an existing user by hio; only if none is found is
			// its group looked up by hip so a new user can be created and registered there.
			foreach (UserData userData in groupUserIDs)
			{
				dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd user = parent.hcj<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd>(userData.hio);
				if (user == null)
				{
					dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd group = parent.hcj<dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd>(userData.hip);
					if (group == null)
					{
						// A missing group ends the whole loop, so later records are skipped while
						// users already added stay in the list.
						ControlCenterApp.Manager.lop(0);
						break;
					}
					user = new dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd(userData, group.mjn);
					group.mli(user);
				}
				else
				{
					user.LoadUser(userData);
				}
				this.users.Add(user);
				// The back-link is added only when absent, so repeated loads do not duplicate this
				// group in a user's Groups.
				if (user.Groups.IndexOf(this) < 0)
				{
					user.Groups.Add(this);
				}
			}
		}

		private void DeleteGroup(object obj)
		{
			if (!this.IsAdministratorWriteUsers)
			{
				return;
			}
			// The confirmation is queued through BeginInvoke, so this handler returns before the
			// prompt is shown.
			AppEnvironment.cgp().BeginInvoke(new Action(this.ConfirmDeleteGroup));
		}

		private void ConfirmDeleteGroup()
		{
			if (MessageBoxes.lgz(ControlCenterResources.Language.strDeleteGroupTitle, ControlCenterResources.Language.strDeleteGroupText, MessageBoxImage.Question))
			{
				ControlCenterApp.Manager.lnn(this.ID);
			}
		}

		private void RenameGroup(object obj)
		{
			if (!this.IsAdministratorWriteUsers)
			{
				return;
			}
			// The prompt starts with the current name; the manager call goes out only when the
			// result reports enabled, and the local Name is not changed here.
			FlagLabel inputBox = InputDialogs.PromptText(this.Name, 90);
			if (inputBox.IsEnabled())
			{
				ControlCenterApp.Manager.lnu(this.ID, inputBox.GetLabel());
			}
		}

		private void RemoveUser(object obj)
		{
			// A direct cast: a null argument passes it and is rejected below, but an object of
			// another type throws.
			dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd user = (dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd)obj;
			if (user == null || !this.IsAdministratorWriteUsers)
			{
				return;
			}
			ControlCenterApp.Manager.lnq(this.ID, user.ID);
		}

		private void AddUser(object obj)
		{
			// The argument must be a boxed int; unboxing null or another type throws. The user ID
			// is passed first and the group ID second.
			int groupUserID = (int)obj;
			ControlCenterApp.Manager.lod(groupUserID, this.ID);
		}

		private ObservableCollection<dje_qCNKW6Y3EXSUZUF7VC4B3NTR39ZNUMPABANT4SN3BNZXDDMPLE5ABS524VYE2RHY7JG99632WMYTT5_ejd> users;

		private RelayCommand deleteCommand;

		private RelayCommand renameCommand;

		private RelayCommand removeUserCommand;

		private RelayCommand addUserCommand;
	}
}
