/*
 * Shows a tree of folders built from the first entry of AppHost.Manager.DirectoryViewModel and
 * lets the user pick an installer folder. Reading Folders rebuilds the tree through BuildFolders,
 * which calls CreateFolderNode recursively and keeps a directory only if it is an installer or has
 * an installer somewhere below it. The tree's selection handler stores the picked node for
 * GetSelectedFolder and enables OK only for installer nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    internal sealed partial class FolderPickerDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog
    {
        private FolderNode selectedFolder;

        public FolderPickerDialog()
        {
            // The DataContext is set before the XAML loads, so bindings in the markup resolve
            // against this dialog's own properties.
            this.DataContext = this;
            InitializeComponent();
            this.Buttons = new List<Button>() { this.OkButton, this.CancelButton };
            // OK starts disabled and is switched on only by the selection handler.
            this.OkButton.IsEnabled = false;
        }

        public List<FolderNode> Folders
        {
            get
            {
                // No caching is done, so each read builds a new tree from the current directory
                // model.
                return this.BuildFolders();
            }
        }

        public FolderNode GetSelectedFolder()
        {
            return this.selectedFolder;
        }

        public void SetSelectedFolder(FolderNode value)
        {
            this.selectedFolder = value;
        }

        private List<FolderNode> BuildFolders()
        {
            var to = new List<FolderNode>();
            // Only the first root entry is used, and a null or empty model gives an empty list.
            if (AppHost.Manager.DirectoryViewModel != null && AppHost.Manager.DirectoryViewModel.Count > 0)
            {
                var directoryViewModel = AppHost.Manager.DirectoryViewModel[0] as DirectoryItem;
                var to1 = this.CreateFolderNode(directoryViewModel);
                if (to1 != null)
                {
                    to1.IsExpanded = true;
                    to.Add(to1);
                }
            }
            return to;
        }

        private FolderNode CreateFolderNode(DirectoryItem directory)
        {
            FolderNode to = null;
            // Subdirectories are read from the children of the first entry of Children, so each
            // directory visited needs at least one entry there.
            var subDirectories = System.Linq.Enumerable.OfType<DirectoryItem>(directory.Children[0].Children);
            foreach (var child in System.Linq.Enumerable.OrderBy(subDirectories, add => add.Name))
            {
                var to1 = this.CreateFolderNode(child);
                if (to1 != null)
                {
                    // The parent node is created only when the first child survives pruning.
                    if (to == null)
                    {
                        to = new FolderNode(directory);
                    }
                    to.Children.Add(to1);
                }
            }
            if (to != null)
            {
                return to;
            }
            // A directory with no surviving children is kept only if it is an installer, so empty
            // branches return null and drop out of the parent.
            if (directory.IsInstaller)
            {
                to = new FolderNode(directory);
            }
            return to;
        }

        private void FolderTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var folder = this.FolderTree.SelectedItem as FolderNode;
            this.OkButton.IsEnabled = folder != null && folder.IsInstaller;
            this.SetSelectedFolder(folder);
        }
    }
}
