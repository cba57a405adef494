using System.Collections.Generic;
using System.Security;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
	internal sealed partial class AnonymousDeviceDialog : ModernDialog
	{
		public AnonymousDeviceDialog()
		{
			this.InitializeComponent();
			base.Buttons = new List<Button>
			{
				base.OkButton,
				base.CancelButton
			};
			// Run once here so OK starts disabled while both boxes are empty.
			this.UpdateOkButton();
			this.FirstTextBox.Focus();
		}

		private void OnFirstTextChanged(object sender, TextChangedEventArgs e)
		{
			this.UpdateOkButton();
		}

		private void OnSecondTextChanged(object sender, TextChangedEventArgs e)
		{
			this.UpdateOkButton();
		}

		private void UpdateOkButton()
		{
			// Whitespace-only text counts as empty; OK needs both fields filled.
			this.OkButton.IsEnabled = (!string.IsNullOrWhiteSpace(this.FirstTextBox.Text) &&
			                           !string.IsNullOrWhiteSpace(this.SecondTextBox.Text));
		}
	}
}
