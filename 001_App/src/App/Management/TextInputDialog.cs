/*
 * A modern-style dialog that asks for a line of text and enables its single OK button only while
 * the input holds a non-whitespace character, rechecking on every text change.
 */
using System.Collections.Generic;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Controls;
namespace App.Management
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using FirstFloor.ModernUI.Windows.Controls;

    internal sealed partial class TextInputDialog : ModernDialog
    {
        public TextInputDialog()
        {
            this.InitializeComponent();
            // Replaces the dialog's button set so OK is the only button shown.
            this.Buttons = new List<Button> { OkButton };
            // Sets the starting state before any edit happens; an empty box leaves OK disabled.
            this.UpdateOkButtonState();
            this.InputTextBox.Focus();
        }

        private void UpdateOkButtonState()
        {
            // For example, "  " disables OK and "a" enables it.
            this.OkButton.IsEnabled = !string.IsNullOrWhiteSpace(this.InputTextBox.Text);
        }

        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateOkButtonState();
        }
    }
}
