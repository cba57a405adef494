/*
 * Dialog that lets the user pick one node from a tree and confirm the choice with OK. ItemsSource,
 * SelectedItem and IsReady are dependency properties on the dialog itself, and the constructor
 * sets DataContext to the dialog so bindings can reach them by name. TreeView_SelectedItemChanged
 * copies the tree's selection into SelectedItem. A binding on SelectedItem then drives whether OK
 * is enabled. Pressing OK sets FinalResult to true and closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
    public sealed partial class TreeSelectionDialog : ModernDialog
    {
        private Button OkButton;

        /// <summary>
        /// The default is null, so SelectedItem holds nothing until the tree reports a selection.
        /// </summary>
        internal static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(TreeItem), typeof(TreeSelectionDialog), new PropertyMetadata(null));
        internal static readonly DependencyProperty IsReadyProperty = DependencyProperty.Register("IsReady", typeof(bool), typeof(TreeSelectionDialog), new PropertyMetadata(false));
        internal static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(TreeSelectionDialog), new PropertyMetadata(null));

        internal TreeItem SelectedItem
        {
            get
            {
                return (TreeItem)GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        internal bool IsReady
        {
            get
            {
                return (bool)GetValue(IsReadyProperty);
            }
            set
            {
                SetValue(IsReadyProperty, value);
            }
        }

        internal IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public TreeSelectionDialog()
        {
            InitializeComponent();
            
            OkButton = new Button { Content = "OK" };
            // The can-execute delegate always returns true, so the command never blocks OK. Its
            // enablement comes from the IsEnabled binding below.
            OkButton.Command = new RelayCommand(_ => { FinalResult = true; Close(); }, _ => true);
            OkButton.IsEnabled = false;

            // Enablement follows SelectedItem through NotNullToBoolConverter used as the binding
            // converter, so the button is clickable only when that converter maps the current
            // selection to true; the false set just above holds until the binding first evaluates.
            OkButton.SetBinding(IsEnabledProperty, new Binding("SelectedItem") { Source = this, Converter = new NotNullToBoolConverter() });

            // OK is placed before the base dialog's CloseButton, and these two are the only
            // buttons the dialog shows.
            this.Buttons = new List<Button> { OkButton, this.CloseButton };
            DataContext = this;
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            // If the sender is not a TreeView, the handler returns and leaves SelectedItem
            // unchanged.
            if (treeView == null)
                return;
            // The as cast yields null when the selected node is not a TreeItem. That clears
            // SelectedItem, and the OK binding re-evaluates from that null.
            this.SelectedItem = treeView.SelectedItem as TreeItem;
        }
    }
}
