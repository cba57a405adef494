using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using App.Network;

/// <summary>
/// The picker of the folder a router is registered in (RouterSettingsViewModel's registration folder):
/// the session's directory (AppDialogs.Session.DirectoryViewModel, whose first entry is the domain's root)
/// as a tree of ComponentNode, where only the folders the user may install in can be chosen.
/// </summary>
internal sealed partial class FolderPickerDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog
{
    private ComponentNode selectedFolder;

    public FolderPickerDialog()
    {
        this.DataContext = this;
        InitializeComponent();
        this.Buttons = new List<Button>() { this.OkButton, this.CancelButton };
        this.OkButton.IsEnabled = false;
    }

    public List<ComponentNode> Folders
    {
        get
        {
            List<ComponentNode> folders = new List<ComponentNode>();
            ComponentInfo root = AppDialogs.Session.DirectoryViewModel?.FirstOrDefault();
            if (root != null)
            {
                ComponentNode node = CreateNode(root);
                node.IsExpanded = true;
                folders.Add(node);
            }
            return folders;
        }
    }

    public ComponentNode GetSelectedFolder()
    {
        return this.selectedFolder;
    }

    private static ComponentNode CreateNode(ComponentInfo folder)
    {
        ComponentNode node = new ComponentNode(folder);
        foreach (ComponentInfo child in folder.Children.OrderBy(child => child.Name))
        {
            node.Children.Add(CreateNode(child));
        }
        return node;
    }

    private void FolderTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        this.selectedFolder = this.FolderTree.SelectedItem as ComponentNode;
        this.OkButton.IsEnabled = this.selectedFolder != null && this.selectedFolder.IsInstaller;
    }
}
