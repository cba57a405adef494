/*
 * Adds an attached boolean property that, when true on a TreeViewItem, makes that item scroll
 * itself into view each time it becomes selected. Setting the value to true hooks the item's
 * Selected event. Setting it to false unhooks it.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.FileExchange
{
    internal static class TreeViewItemBehavior
    {
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty = DependencyProperty.RegisterAttached(StringLookup.bmj(-1040858078), typeof(bool), typeof(TreeViewItemBehavior), new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        public static bool GetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        public static void SetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }

        private static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Values set on anything other than a TreeViewItem are ignored.
            TreeViewItem item = dependencyObject as TreeViewItem;
            if (item == null)
            {
                return;
            }

            if (!(e.NewValue is bool))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                item.Selected += new RoutedEventHandler(OnTreeViewItemSelected);
                return;
            }

            // The handler is a static method, so this new delegate equals the one added earlier,
            // and that earlier subscription is removed.
            item.Selected -= new RoutedEventHandler(OnTreeViewItemSelected);
        }

        private static void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            // Selected bubbles up through ancestor items. Without this check, every ancestor that
            // has the property set would also scroll itself into view, not only the item that was
            // actually selected.
            if (sender != e.OriginalSource)
            {
                return;
            }

            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                item.BringIntoView();
            }
        }
    }
}
