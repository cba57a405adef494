using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;

namespace App
{
    public sealed class BindingUpdateTextBox : TextBox
    {
        public BindingUpdateTextBox()
        {
            LostFocus += (s, e) =>
            {
                var expr = GetBindingExpression(TextBox.TextProperty);
                if (expr != null)
                    expr.UpdateSource();
            };
            PreviewKeyDown += _onPreviewKeyDown;
        }

        void _onPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var expr = GetBindingExpression(TextBox.TextProperty);
                if (expr != null)
                    expr.UpdateSource();
            }
        }
    }
}
