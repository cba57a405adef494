 /*
  * Dialog that asks for a name. Its only button is OK, which is enabled only while the text box
  * holds non-whitespace text and is rechecked on each edit.
  */
 using System.Windows.Controls;
using System.Collections.Generic;

        using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
    internal sealed partial class NameInputDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog
    {
        // Creates new instance
        public NameInputDialog()
        {
            InitializeComponent();
			// Replacing Buttons with a list holding only OkButton leaves OK as the sole dialog
			// button.
			var buttons = new List<System.Windows.Controls.Button>(); buttons.Add(OkButton); Buttons = buttons;

            
            UpdateOKButtonState();
            nameTextBox.Focus();
        }

        //--------------------------------------------------------------------
        private void UpdateOKButtonState()
        {
            OkButton.IsEnabled = !string.IsNullOrWhiteSpace(nameTextBox.Text);
        }

        private void OnNameTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateOKButtonState();
        }
    }
}
