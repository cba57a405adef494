using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Behavior to support double click in a DataGrid.
    /// </summary>
    internal static class DataGridBehavior
    {
        /// <summary>
        /// Identifies the DataGridDoubleClickCommand dependency property
        /// </summary>
        public static readonly DependencyProperty DataGridDoubleClickCommandProperty =
            DependencyProperty.RegisterAttached(
                "DataGridDoubleClickCommand",
                typeof(ICommand),
                typeof(DataGridBehavior),
                new PropertyMetadata(
                    null,
                    OnDataGridDoubleClickCommandChanged));


        /// <summary>
        /// Gets the DataGridDoubleClickCommand dependency property.
        /// </summary>
        /// <param name="dependencyObject">Dependency object.</param>
        /// <returns>Returns the command dependency property.</returns>
        public static ICommand GetDataGridDoubleClickCommand(DependencyObject dependencyObject)
        {
            // This returns null when no command has been attached.
            return (ICommand)dependencyObject.GetValue(DataGridDoubleClickCommandProperty);
        }

        /// <summary>
        /// Sets the DataGridDoubleClickCommand dependency property to the specified command.
        /// </summary>
        /// <param name="dependencyObject">Dependency object.</param>
        /// <param name="value">Command to set.</param>
        public static void SetDataGridDoubleClickCommand(DependencyObject dependencyObject, ICommand value)
        {
            dependencyObject.SetValue(DataGridDoubleClickCommandProperty, value);
        }

        /// <summary>
        /// DataGridDoubleClickCommand propert changed.
        /// </summary>
        /// <param name="dependencyObject">Dependency Object.</param>
        /// <param name="dependencyPropertyChangedEventArgs">Event Args.</param>
        public static void OnDataGridDoubleClickCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Only a DataGrid takes part; on any other element the command is stored but never
            // runs.
            var dataGrid = dependencyObject as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            var oldCommand = (ICommand)dependencyPropertyChangedEventArgs.NewValue;
            // The handler is added only when going from null to a command, so swapping one command
            // for another keeps a single subscription, and the next double click reads whichever
            // command is current.
            if ((dependencyPropertyChangedEventArgs.OldValue == null) && (dependencyPropertyChangedEventArgs.NewValue != null))
            {
                dataGrid.MouseDoubleClick += DataGridMouseDoubleClick;
            }

            // The handler is removed only when going from a command to null.
            if ((dependencyPropertyChangedEventArgs.OldValue != null) && (dependencyPropertyChangedEventArgs.NewValue == null))
            {
                dataGrid.MouseDoubleClick -= DataGridMouseDoubleClick;
            }
        }

        /// <summary>
        /// DataGrid mouse handler.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="mouseButtonEventArgs">Event args.</param>
        private static void DataGridMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var dataGrid = sender as DataGrid;

            // The command is read at click time, so it always uses the latest bound value.
            var command = (ICommand)dataGrid.GetValue(DataGridDoubleClickCommandProperty);
            if (command == null)
            {
                return;
            }

            // SelectedItem is null when no row is selected, and it is passed to CanExecute and
            // Execute as is.
            if (command.CanExecute(dataGrid.SelectedItem))
            {
                command.Execute(dataGrid.SelectedItem);
            }
        }
    }
}
