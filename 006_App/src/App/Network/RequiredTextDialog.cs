/*
 * Dialog with only OK and Cancel buttons. OK stays disabled until the text box holds
 * non-whitespace text, and focus starts in the text box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Network;

internal sealed partial class RequiredTextDialog : ModernDialog
{
	public RequiredTextDialog()
	{
		InitializeComponent();
		List<Button> list = new List<Button>();
		list.Add(base.OkButton);
		list.Add(base.CancelButton);
		base.Buttons = list;
		base.OkButton.IsEnabled = false;
		inputTextBox.Focus();
	}

	private void OnInputTextChanged(object sender, RoutedEventArgs e)
	{
		base.OkButton.IsEnabled = !string.IsNullOrWhiteSpace(inputTextBox.Text);
	}
}
