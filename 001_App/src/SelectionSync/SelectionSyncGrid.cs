/*
 * Exposes a DataGrid's multi-row selection as a dependency property, reassigning it from
 * SelectedItems whenever the selection changes so bindings can read the current rows.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelectionSync {
	internal sealed
	class SelectionSyncGrid : DataGrid {
		/// <summary>
		/// The default is null until the first selection change.
		/// </summary>
		public static readonly DependencyProperty
		SelectedItemsListProperty = DependencyProperty.Register( ad.aud( 1268798285 ),
		typeof( System.Collections.IList ), typeof( SelectionSyncGrid ),
		new PropertyMetadata( null ) );

		public SelectionSyncGrid() : base() {
			// Deselections also raise SelectionChanged, so the property is refreshed when rows are
			// removed from the selection.
			this.SelectionChanged += OnSelectionChanged;
		}

		private
		 void OnSelectionChanged( object sender, SelectionChangedEventArgs e ) {
			 SelectedItemsList
 = this.SelectedItems;
		 }

		public System.Collections.IList
		SelectedItemsList {
			get {
				return (System.Collections.IList)GetValue( SelectedItemsListProperty );
			}
			set {
				SetValue( SelectedItemsListProperty, value );
			}
		}
	}
}
