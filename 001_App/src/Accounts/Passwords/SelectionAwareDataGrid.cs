namespace Accounts.Passwords
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A data grid that exposes its selected items through a bindable property.
    /// </summary>
    internal sealed class SelectionAwareDataGrid : DataGrid
    {
        /// <summary>
        /// Dependency property to hold the selected items.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsListProperty = DependencyProperty.Register("SelectedItemsList", typeof(IList), typeof(SelectionAwareDataGrid), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionAwareDataGrid" /> class.
        /// </summary>
        public SelectionAwareDataGrid()
        {
            // The handler is attached to the grid's own event, so it lives exactly as long as the
            // grid and needs no detaching.
            this.SelectionChanged += new SelectionChangedEventHandler(this.SelectionAwareDataGrid_SelectionChanged);
        }

        /// <summary>
        /// Handles the data grid selection changed event.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">A SelectionChangedEventArgs containing the event data.</param>
        private void SelectionAwareDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItems is the grid's live collection, so a bound SelectedItemsList reflects
            // the current selection. After the first assignment the same instance is passed again,
            // and its contents change in place as rows are selected.
            SelectedItemsList = SelectedItems;
        }

        /// <summary>
        /// Gets or sets a list of selected items.
        /// </summary>
        public IList SelectedItemsList
        {
            // Holds null until the first selection change, because the registered default is null.
            get { return (IList)GetValue(SelectedItemsListProperty); }
            set { SetValue(SelectedItemsListProperty, value); }
        }
    }
}
