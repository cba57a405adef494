using System.ComponentModel;

namespace App.Views
{
    internal sealed partial class FolderItem : TreeItem
    {
        private FolderType containedType;

        public FolderItem(FolderType type, FirewallFolder model) : base(-1, model)
        {
            this.containedType = type;
            this.Name = GetFolderName(type);
            this.ImagePath = GetImagePath(type);
            // Sort descriptions apply in the order they are added, so children are grouped by type
            // first and ordered by name within each type. Swapping these two lines changes the
            // order.
            ChildrenView.SortDescriptions.Add(new SortDescription { PropertyName = LocalizationResources.AppResources.TypeProperty });
            ChildrenView.SortDescriptions.Add(new SortDescription { PropertyName = LocalizationResources.AppResources.NameProperty });
        }

        public FolderType ContainedType
        {
            get
            {
                return containedType;
            }
        }

        private static string GetFolderName(FolderType type)
        {
            switch (type)
            {
                case FolderType.Unknown:
                    return LocalizationResources.AppResources.UnknownFolder;

                case FolderType.Admin:
                    return LocalizationResources.AppResources.Administration;

                case FolderType.Waiting:
                    return LocalizationResources.AppResources.Waiting;

                case FolderType.Completed:
                    return LocalizationResources.AppResources.Completed;

                case FolderType.Personal:
                    return LocalizationResources.AppResources.Personal;

                default:
                    /* We should never reach this. */
                    return string.Empty;
            }
        }

        private static string GetImagePath(FolderType type)
        {
            switch (type)
            {
                case FolderType.Unknown:
                    return Strings.UnknownFolderIconPath;

                case FolderType.Admin:
                    return Strings.AdministrationFolderIconPath;

                case FolderType.Waiting:
                    return Strings.WaitingFolderIconPath;

                case FolderType.Completed:
                    return Strings.CompletedFolderIconPath;

                case FolderType.Personal:
                    return Strings.PersonalFolderIconPath;

                default:
                    /* We should never reach this. */
                    return string.Empty;
            }
        }

        public string Name { get; private set; }

        public string ImagePath { get; private set; }

        /// <summary>
        /// Returns null when the parent is not a FirewallFolder.
        /// </summary>
        public FirewallFolder ParentFolder
        {
            get
            {
                return Parent as FirewallFolder;
            }
        }

        /// <summary>
        /// A folder counts as matching only through its children, so an empty folder never matches,
        /// whatever its own name.
        /// </summary>
        public override bool DoesNameMatch()
        {
            foreach (TreeNodeViewModel child in this.Children)
            {
                if (child.DoesNameMatch())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each child gets the new filter before this view's filter is replaced, so that the filter
        /// built here sees each child's updated state.
        /// </summary>
        protected override void OnContentChanged(string filter, DeviceFilterFlags option)
        {
            foreach (TreeNodeViewModel child in this.Children)
            {
                child.SetContent(filter, option);
            }
            ChildrenView.Filter = CreateFilter(filter, option);
        }

        /// <summary>
        /// Undoes the filtering: children are cleared first, then the expansion state saved before
        /// filtering is restored.
        /// </summary>
        protected override void OnCleared()
        {
            foreach (TreeNodeViewModel child in this.Children)
            {
                child.Clear();
            }

            IsExpanded = WasExpandedBeforeFiltered;
            // A null filter shows every child again.
            ChildrenView.Filter = null;
        }
    }
}
