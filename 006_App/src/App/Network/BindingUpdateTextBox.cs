/*
 * A TextBox that pushes its current Text to the binding source when it loses focus or when Return
 * is pressed, without waiting for the binding's own update trigger.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace App.Network;

public sealed class BindingUpdateTextBox : TextBox
{
    public BindingUpdateTextBox()
    {
        LostFocus += HandleLostFocus;
        PreviewKeyDown += HandlePreviewKeyDown;
    }

    private void HandleLostFocus(object sender, RoutedEventArgs e)
    {
        BindingExpression behind = GetBindingExpression(TextProperty);
        // If Text has no binding, the expression is null and the update is skipped.
        behind?.UpdateSource();
    }

    private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            BindingExpression behind = GetBindingExpression(TextProperty);
            behind?.UpdateSource();
        }
    }
}
