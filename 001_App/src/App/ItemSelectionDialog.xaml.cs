/*
 * Dialog showing an item list that a caller fills and reads through GetItemList, with a progress
 * bar until SetListReady(true), and OK enabled only while something is selected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace App
{
    /// <summary>
    /// Interaction logic for ItemSelectionDialog.xaml
    /// </summary>
    sealed partial class ItemSelectionDialog : ModernDialog
    {
        public ItemSelectionDialog()
            : base()
        {
            InitializeComponent();

            var buttons = new List<Button>();
            buttons.Add(OkButton);
            buttons.Add(CancelButton);

            this.Buttons = buttons;
            // OK starts disabled because nothing is selected yet; the selection handler turns it
            // on.
            this.OkButton.IsEnabled = false;
        }
        public void SetListReady(bool ready)
        {
            // The progress bar and the list's border are always shown in opposite states.
            this.progressBar.Visibility = ready ? Visibility.Collapsed : Visibility.Visible;
            this.loadingBorder.Visibility = ready ? Visibility.Visible : Visibility.Collapsed;
        }
        public ListBox GetItemList()
        {
            return this.itemList;
        }
        private void ItemList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OkButton.IsEnabled = this.itemList.SelectedItems.Count > 0;
        }
    }
}
