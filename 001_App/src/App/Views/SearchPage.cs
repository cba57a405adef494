/*
 * Search results page that keeps the view model it was given, returns it from GetCriteria and uses
 * it as DataContext. On construction it sorts the results grid by its Time column, newest first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for SearchPage.xaml
    /// </summary>
    internal sealed partial class SearchPage : PageBase
    {
        public SearchPage(DomainOperationLogViewModel value)
        {
            // The view model is stored before the XAML loads, and DataContext is assigned only
            // after the grid sort is set up.
            InitializeDataContext(value);
            InitializeComponent();
            InitializePage();
            this.DataContext = value;
        }

       DomainOperationLogViewModel _vm;

        //--------------------------------------------------------------------------
        public DomainOperationLogViewModel GetCriteria()
        {
            return _vm;
        }

        private void InitializeDataContext(DomainOperationLogViewModel value)
        {
            _vm = value;
        }
       
        private void InitializePage()
        {
            // Single throws unless exactly one column has the header "Time".
            var storeDataSource = this.resultsGrid.Columns.Single(i => (System.String)i.Header == "Time");

            resultsGrid.Items.SortDescriptions.Clear();
            resultsGrid.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(storeDataSource.SortMemberPath, System.ComponentModel.ListSortDirection.Descending));

            // Clears every column's sort arrow so that only the Time column shows one.
            foreach (DataGridColumn col in resultsGrid.Columns)
                col.SortDirection = null;

            storeDataSource.SortDirection = System.ComponentModel.ListSortDirection.Descending;
            resultsGrid.Items.Refresh();
        }
    }
}
