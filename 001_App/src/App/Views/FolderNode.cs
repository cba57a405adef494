/*
 * Holds one node of a folder tree for data binding, copying ID, Name and IsInstaller from a
 * FirewallFolder when it is constructed. The Children list starts empty and is handed out as is,
 * so whoever builds the tree fills it; the node never adds to it. Selection is possible only on
 * installer nodes. Change notifications come only from the selection and expansion setters,
 * through a lock-free event whose handlers OnPropertyChanged invokes.
 */
namespace App.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal sealed class FolderNode :
            INotifyPropertyChanged
    {
        private int id;
        private string name;
        private bool isInstaller;
        private bool isExpanded;
        private bool isSelected;
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// The field is readonly, so the list object never changes and only its contents do; a
        /// binding to Children keeps seeing the same list.
        /// </summary>
        private readonly List<FolderNode> children = new List<FolderNode>();

        public FolderNode(
          FirewallFolder folder)
        {
            this.ID = folder.ID;
            this.Name = folder.Name;
            this.IsInstaller = folder.IsInstaller;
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

        /// <summary>
        /// Chosen from IsInstaller alone: true gives the plain folder image and false the protected
        /// one. No notification is raised here, so a later IsInstaller change is not pushed to
        /// bindings.
        /// </summary>
        public string ImagePath
        {
            get
            {
                if (this.IsInstaller)
                    return "/dorrero.privador.application;component/Images/Folder.png";
                else
                    return "/dorrero.privador.application;component/Images/FolderProtected.png";
            }
        }

        public List<FolderNode> Children
        {
            get
            {
                return this.children;
            }
        }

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
        /// The getter masks the stored flag with IsInstaller, so a non-installer node always reads
        /// false even if the field holds true.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.IsInstaller ? this.isSelected : false;
            }
            set
            {
                // Non-installer nodes ignore every set, and setting the current value does
                // nothing; for example, setting an installer node to true twice raises one
                // notification.
                if (!this.IsInstaller || value == this.isSelected)
                    return;
                this.isSelected = value;
                this.OnPropertyChanged("IsChecked");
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
                if (this.isExpanded == value)
                    return;
                this.isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler delegateBasket;
                // Builds the combined handler list from the last value read and stores it only if
                // the field still holds that value. If another thread changed the field in the
                // meantime, the returned value is used for a retry.
                do
                {
                    delegateBasket = propertyChangedEventHandler;
                    PropertyChangedEventHandler combineDelegates = (PropertyChangedEventHandler)Delegate.Combine((Delegate)delegateBasket, (Delegate)value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, combineDelegates, delegateBasket);
                }
                while (propertyChangedEventHandler != delegateBasket);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler delegateBasket;
                do
                {
                    delegateBasket = propertyChangedEventHandler;
                    PropertyChangedEventHandler removeDelegates = (PropertyChangedEventHandler)Delegate.Remove((Delegate)delegateBasket, (Delegate)value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, removeDelegates, delegateBasket);
                }
                while (propertyChangedEventHandler != delegateBasket);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Reading the handler into a local before the null check means a concurrent remove
            // cannot make it null between the check and the call.
            PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
            if (propertyChangedEventHandler == null)
                return;
            propertyChangedEventHandler((object)this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
