/*
 * Wraps a user access group as a bindable tree node, copying its ID, name and installer flag once
 * at construction. The installer flag picks the icon and also gates selection: only installer
 * nodes can be selected. IsSelected and IsExpanded raise PropertyChanged only when their value
 * actually changes, while the other setters raise no notification.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace App
{
	internal sealed class TreeNode : INotifyPropertyChanged
	{
		/// <summary>
		/// Values are copied, so later changes to the source group are not reflected here.
		/// </summary>
		public TreeNode(dje_qX5MYQGD7VP588UNZ7LFXLK9H674BPPL4YCWPS2YWD2WFCL5ENMMPY9GFZ3CT4GWZDEACBH9HD3N72_ejd userAccessGroup)
		{
			this.ID = userAccessGroup.ID;
			this.Name = userAccessGroup.Name;
			this.IsInstaller = userAccessGroup.IsInstaller;
		}

		public int ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string ImagePath
		{
			get
			{
				if (this.IsInstaller)
				{
					return "Images/Administration/Icon_UserAccessGroup_Installer.png";
				}
				return "Images/Administration/Icon_UserAccessGroup.png";
			}
		}

		public List<TreeNode> Children
		{
			get
			{
				return this.children;
			}
		}

		/// <summary>
		/// This setter raises no notification, so bound ImagePath and IsSelected values do not
		/// refresh when it changes.
		/// </summary>
		public bool IsInstaller
		{
			get
			{
				return this.isInstaller;
			}
			set
			{
				this.isInstaller = value;
			}
		}

		/// <summary>
		/// Non-installer nodes always read as unselected and ignore writes without raising an
		/// event; the stored flag survives, so a node whose IsInstaller turns true again reads as
		/// selected if it was before.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return this.IsInstaller && this.isSelected;
			}
			set
			{
				if (this.IsInstaller && value != this.isSelected)
				{
					this.isSelected = value;
					this.RaisePropertyChanged("IsSelected");
				}
			}
		}

		public bool IsExpanded
		{
			get
			{
				return this.isExpanded;
			}
			set
			{
				if (this.isExpanded != value)
				{
					this.isExpanded = value;
					this.RaisePropertyChanged("IsExpanded");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			// Copying the handler to a local first keeps the null check and the call on the same
			// delegate even if subscribers change in between.
			PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
			if (propertyChangedEventHandler != null)
			{
				propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private int id;

		private string name;

		private bool isInstaller;

		private bool isExpanded;

		private bool isSelected;

		/// <summary>
		/// The list is created once and exposed as is, so callers fill it directly.
		/// </summary>
		private readonly List<TreeNode> children = new List<TreeNode>();
	}
}
