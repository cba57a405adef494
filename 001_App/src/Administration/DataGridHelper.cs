/*
 * Lets XAML attach an ICommand to a DataGrid so that double-clicking the grid runs that command
 * with the grid's selected item. Setting the attached property subscribes one shared static
 * handler to the grid's MouseDoubleClick event, and clearing it unsubscribes. The handler looks
 * the command up again on every click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Administration
{
    internal static class DataGridHelper
    {
        public static readonly DependencyProperty DataGridDoubleClickCommandProperty =
            DependencyProperty.RegisterAttached("DataGridDoubleClickCommand", typeof(ICommand), typeof(DataGridHelper), new PropertyMetadata(OnDataGridCommandChanged));

        public static ICommand GetDataGridDoubleClickCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(DataGridDoubleClickCommandProperty);
        }

        public static void SetDataGridDoubleClickCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(DataGridDoubleClickCommandProperty, value);
        }

        /// <summary>
        /// Only a change from null to a value, or from a value to null, touches the event. Swapping
        /// one command for another keeps the existing single subscription, which is enough because
        /// the handler reads the current value. Targets that are not DataGrids are ignored.
        /// </summary>
        public static void OnDataGridCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;

            if (grid != null)
            {
                var command = (ICommand)e.NewValue;

                if (e.OldValue == null && e.NewValue != null)
                {
                    grid.MouseDoubleClick += Grid_MouseDoubleClick;
                }
                else if (e.OldValue != null && e.NewValue == null)
                {
                    grid.MouseDoubleClick -= Grid_MouseDoubleClick;
                }
            }
        }

        private static void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as DataGrid;

            ICommand command = (ICommand)grid.GetValue(DataGridDoubleClickCommandProperty);

            // SelectedItem goes to both CanExecute and Execute, so it is null when nothing is
            // selected, and the command decides whether to run then.
            if (command != null && command.CanExecute(grid.SelectedItem))
            {
                command.Execute(grid.SelectedItem);
            }
        }
    }
}
