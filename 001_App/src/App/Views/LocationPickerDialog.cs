/*
 * A dialog for picking a location from the embedded locationView. Its confirm button copies the
 * view's current selection into SelectedLocation, which raises PropertyChanged. The dialog closes
 * with FinalResult true only when a location was chosen; otherwise it shows a message and stays
 * open.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
	internal sealed partial class LocationPickerDialog : ModernDialog, INotifyPropertyChanged
	{
		private GeoPoint _selectedLocation;

		public LocationPickerDialog()
		{
			this.InitializeComponent();
			// The dialog is its own DataContext, so bindings can read SelectedLocation.
			base.DataContext = this;
			List<Button> list = new List<Button>();
			// The confirm command can always execute, and the null check happens in
			// ConfirmSelection instead.
			list.Add(new Button
			{
				Content = StringTable.GetString(739781846),
				Command = new RelayCommand(delegate(object parameter)
				{
					this.ConfirmSelection();
				}, (object parameter) => true)
			});
			// The base cancel button is kept beside confirm and leaves FinalResult untouched.
			list.Add(base.CancelButton);
			base.Buttons = list;
		}

		private void ConfirmSelection()
		{
			this.SelectedLocation = this.locationView.SelectedLocation;
			if (this.SelectedLocation == null)
			{
				ShellApplication.Messages.ShowMessage(StringTable.GetString(739781855), MessageBoxImage.Hand);
				return;
			}
			base.Close();
			this.FinalResult = true;
		}

		public GeoPoint SelectedLocation
		{
			get
			{
				return this._selectedLocation;
			}
			private set
			{
				this._selectedLocation = value;
				this.RaisePropertyChanged(StringTable.GetString(739781856));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
