using System.Collections.Generic;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
	internal sealed partial class FolderPickerDialog : ModernDialog
	{
		public FolderPickerDialog()
		{
			this.InitializeComponent();
			base.Buttons = new List<Button>
			{
				base.OkButton,
				base.CancelButton
			};
			// OK starts disabled and is enabled only by a selection change.
			base.OkButton.IsEnabled = false;
		}

		public void SetListReady(bool ready)
		{
			this.BusyProgressBar.Visibility = (ready ? Visibility.Collapsed : Visibility.Visible);
			this.BusyBorder.Visibility = (ready ? Visibility.Visible : Visibility.Collapsed);
		}

		/// <summary>
		/// Exposes the list so the caller can fill it and read the selection.
		/// </summary>
		public ListBox GetItemList() => this.ItemList;

		private void OnItemListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Any non-empty selection enables OK, including several items in a multi-select list.
			this.OkButton.IsEnabled = (this.ItemList.SelectedItems.Count > 0);
		}
	}
}
