namespace App.Views
{
    using FirstFloor.ModernUI.Windows.Controls;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// The browse folder dialog.
    /// </summary>
    internal sealed partial class FolderSelectDialog : ModernDialog
    {
        /// <summary>
        /// The selected folder.
        /// </summary>
        private FolderNode selectedFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderSelectDialog"/> class.
        /// </summary>
        public FolderSelectDialog()
        {
            // Set before InitializeComponent so the Folders binding resolves as soon as the markup
            // loads.
            DataContext = this;

            InitializeComponent();

            List<Button> dialogButtons = new List<Button>() { this.OkButton, this.CancelButton };
            this.Buttons = dialogButtons;
            // OK stays disabled until an installer folder is selected.
            this.OkButton.IsEnabled = false;
        }

        /// <summary>
        /// Gets the folders.
        /// </summary>
        /// <value>The folders.</value>
        public List<FolderNode> Folders
        {
            // Each read rebuilds the whole tree from the directory model; nothing is cached.
            get { return this.InitializeFolders(); }
        }

        /// <summary>
        /// Gets the selected folder.
        /// </summary>
        /// <returns>The folder that's selected.</returns>
        public FolderNode GetSelectedFolder()
        {
            return this.selectedFolder;
        }

        /// <summary>
        /// Sets the selected folder.
        /// </summary>
        /// <param name="folder">The folder to set as selected.</param>
        public void SetSelectedFolder(FolderNode folder)
        {
            this.selectedFolder = folder;
        }

        /// <summary>
        /// Initializes the folders.
        /// </summary>
        /// <returns>
        /// List of folders.
        /// </returns>
        private List<FolderNode> InitializeFolders()
        {
            List<FolderNode> folders = new List<FolderNode>();

            // With no directory model or an empty one the tree is empty. Only the first entry is
            // used as the root.
            if (ShellApplication.Manager.DirectoryViewModel != null && ShellApplication.Manager.DirectoryViewModel.Count > 0)
            {
                FirewallFolder backupStorage = ShellApplication.Manager.DirectoryViewModel[0] as FirewallFolder;
                FolderNode rootFolder = this.InitializeFoldersUsingRecursion(backupStorage);

                if (rootFolder != null)
                {
                    rootFolder.IsExpanded = true;
                    folders.Add(rootFolder);
                }
            }

            return folders;
        }

        /// <summary>
        /// Initializes the folders using recursion.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>
        /// The folder models.
        /// </returns>
        private FolderNode InitializeFoldersUsingRecursion(FirewallFolder parent)
        {
            FolderNode folder = null;
            // Subfolders are read from the first child of each folder, not from the folder itself.
            // A folder with no children throws here.
            var directories = parent.Children[0].Children.OfType<FirewallFolder>();
            // Siblings are shown in name order.
            foreach (var directory in directories.OrderBy(d => d.Name))
            {
                FolderNode childFolder = this.InitializeFoldersUsingRecursion(directory);
                if (childFolder != null)
                {
                    if (folder == null)
                    {
                        folder = new FolderNode(parent);
                    }

                    folder.Children.Add(childFolder);
                }
            }

            // A folder is kept only if it is an installer or has an installer below it. Other
            // branches are pruned, so the result can be null.
            if (folder == null)
            {
                if (parent.IsInstaller)
                {
                    folder = new FolderNode(parent);
                }
            }

            return folder;
        }

        /// <summary>
        /// Handles the SelectedItemChanged event of the FolderTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{T}"/> instance containing the event data.</param>
        private void FolderTree_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            var folder = this.FolderTree.SelectedItem as FolderNode;
            // Only installer nodes enable OK. The selection is still stored for any node,
            // including null when nothing is selected.
            this.OkButton.IsEnabled = folder != null ? folder.IsInstaller : false;

            this.SetSelectedFolder(folder);
        }
    }
}
