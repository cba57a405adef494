/*
 * A grouping node under a FolderItem that stands for one LogCategory. Its display name and image
 * come from that category. It passes -1 to the base as its ID and sorts its children by two
 * properties. Filter and clear requests are passed to every child before this node's own view is
 * changed, and it reports an assistance request when any child has one.
 */
namespace App.Firewall
{
    using System.ComponentModel;

    internal sealed partial class DeviceNode : ClipboardItem
    {
        private LogCategory containedType;
        private string name;
        private string imagePath;

        /// <summary>
        /// The sort descriptions are added in order, so the first property is the primary key and
        /// the second breaks ties, both ascending by default.
        /// </summary>
        public DeviceNode(LogCategory category, FolderItem folder) : base(-1, folder)
        {
            this.containedType = category;
            this.name = GetName(category);
            this.imagePath = GetImagePath(category);
            base.ChildrenView.SortDescriptions.Add(new SortDescription { PropertyName = Resources2.ehy(884088822) });
            base.ChildrenView.SortDescriptions.Add(new SortDescription { PropertyName = Resources2.ehy(884115636) });
        }

        public LogCategory ContainedType =>
            this.containedType;

        /// <summary>
        /// Each known category maps to its own resource string; any other value yields an empty
        /// name.
        /// </summary>
        private static string GetName(LogCategory category)
        {
            switch (category)
            {
                case LogCategory.Servers:
                    return Resources2.ehy(884115582);
                case LogCategory.Computers:
                    return Resources2.ehy(884088807);
                case LogCategory.Policies:
                    return Resources2.ehy(884088789);
                case LogCategory.Users:
                    return Resources2.ehy(884088770);
                case LogCategory.Groups:
                    return Resources2.ehy(884088782);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Case order differs from GetName, but each category still gets its own image; unknown
        /// values yield an empty path.
        /// </summary>
        private static string GetImagePath(LogCategory category)
        {
            switch (category)
            {
                case LogCategory.Servers:
                    return Resources2.ehy(884088765);
                case LogCategory.Policies:
                    return Resources2.ehy(884088728);
                case LogCategory.Computers:
                    return Resources2.ehy(884088695);
                case LogCategory.Users:
                    return Resources2.ehy(884088684);
                case LogCategory.Groups:
                    return Resources2.ehy(884088649);
                default:
                    return string.Empty;
            }
        }

        public string Name =>
            this.name;

        public string ImagePath =>
            this.imagePath;

        /// <summary>
        /// Null when the parent is not a FolderItem, which DeviceLeaf.ParentFolder then passes on.
        /// </summary>
        public FolderItem ParentFolder =>
            (base.Parent as FolderItem);

        /// <summary>
        /// Stops at the first child that reports a request; a node with no children returns false.
        /// </summary>
        public override bool HasAssistanceRequest()
        {
            foreach (DirectoryView child in base.Children)
            {
                if (child.HasAssistanceRequest())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Children apply the text first, then this node's view gets the filter from CreateFilter,
        /// so only matching children stay visible.
        /// </summary>
        protected override void OnContentChanged(string text, ClipboardItem.DeviceFilterFlags kind)
        {
            foreach (DirectoryView child in base.Children)
            {
                child.SetContent(text, kind);
            }
            base.ChildrenView.Filter = ClipboardItem.CreateFilter(text, kind);
        }

        /// <summary>
        /// Restores the expansion state saved before filtering, then removes the view filter so
        /// every child shows again.
        /// </summary>
        protected override void OnCleared()
        {
            foreach (DirectoryView child in base.Children)
            {
                child.Clear();
            }
            base.IsExpanded = base.WasExpandedBeforeFiltered;
            base.ChildrenView.Filter = null;
        }
    }
}
