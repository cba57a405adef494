/*
 * Pushes the bound Text value to its source when the box loses focus or when Return is pressed, so
 * an edit is committed even while the binding waits for its own update trigger.
 */
namespace App.Views
{
    public sealed class CommitOnEntryTextBox : System.Windows.Controls.TextBox
    {
        public CommitOnEntryTextBox()
        {
            this.LostFocus += new System.Windows.RoutedEventHandler(CommitOnLostFocus);
            // PreviewKeyDown runs before the TextBox handles the key, and e.Handled is left unset,
            // so Return still reaches the box afterwards.
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(CommitOnReturnKey);
        }

        private void CommitOnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Data.BindingExpression binding = GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            // GetBindingExpression yields null when Text has no binding, and the null-conditional
            // call then does nothing.
            binding?.UpdateSource();
        }

        private void CommitOnReturnKey(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                System.Windows.Data.BindingExpression binding = GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                binding?.UpdateSource();
            }
        }
    }
}
