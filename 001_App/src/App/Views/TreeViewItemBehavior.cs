using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Behavior that brings a tree view item into view when it is selected.
    /// </summary>
    internal static class TreeViewItemBehavior
    {
        #region IsBroughtIntoViewWhenSelected

        /// <summary>
        /// Gets the is brought into view when selected.
        /// </summary>
        /// <param name="treeViewItem">The tree view item.</param>
        /// <returns>true if the item need to be brought into viex.</returns>
        public static bool GetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            // The default is false, so an item that was never set returns false.
            return (bool)treeViewItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        /// <summary>
        /// Sets if the item need to be brought into view when selected.
        /// </summary>
        /// <param name="treeViewItem">The tree view item.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }

        /// <summary>
        /// Identifies the IsBroughtIntoViewWhenSelected dependency property
        /// </summary>
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty =
            DependencyProperty.RegisterAttached(
            "IsBroughtIntoViewWhenSelected",
            typeof(bool),
            typeof(TreeViewItemBehavior),
            new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        /// <summary>
        /// Called when IsBroughtIntoViewWhenSelected is changed on "d."
        /// </summary>
        /// <param name="depObj">The dependency object.</param>
        /// <param name="e">Event args</param>
        private static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // Only a TreeViewItem can raise Selected, so the property does nothing when attached
            // to any other element.
            TreeViewItem item = depObj as TreeViewItem;
            if (item == null)
                return;

            // A null or non-bool value leaves the handler hooked or unhooked as it was.
            if (e.NewValue is bool == false)
                return;

            // True adds the handler and false removes it, so setting true twice adds it twice and
            // one false leaves a copy.
            if ((bool)e.NewValue)
                item.Selected += OnTreeViewItemSelected;
            else
                item.Selected -= OnTreeViewItemSelected;
        }

        /// <summary>
        /// Handle to BringIntoView when the item is selected event happen.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event args</param>
        private static void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            // Only react to the Selected event raised by the TreeViewItem
            // whose IsSelected property was modified.  Ignore all ancestors
            // who are merely reporting that a descendent's Selected fired.
            if (!Equals(e.OriginalSource, sender))
                return;

            // Because OriginalSource equals sender here, only the item that was selected scrolls
            // itself into view.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
                item.BringIntoView();
        }

        #endregion
    }
}
