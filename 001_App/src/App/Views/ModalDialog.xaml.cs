using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Dialog that asks the user for a text value
    /// </summary>
    internal sealed partial class ModalDialog : ModernDialog
    {
        public ModalDialog()
        {
            InitializeComponent();

            // define the dialog buttons
            var buttons = new List<Button> {
                OkButton,
                CancelButton,
            };

            // OK stays disabled until the text changes to something that is not blank.
            OkButton.IsEnabled = false;

            Buttons = buttons;

            // Set Focus
            InputTextBox.Focus();
        }

        private void dialogTextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            // Text made only of spaces counts as empty, so OK stays disabled for it.
            OkButton.IsEnabled = !string.IsNullOrWhiteSpace(InputTextBox.Text);
        }
    }
}
