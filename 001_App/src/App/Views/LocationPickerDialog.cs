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
	internal sealed class LocationPickerDialog : ModernDialog, INotifyPropertyChanged, IComponentConnector
	{
		private GeoPoint _selectedLocation;

		internal LocationSearchControl locationView;

		private bool _contentLoaded;

		public LocationPickerDialog()
		{
			this.InitializeComponent();
			base.DataContext = this;
			List<Button> list = new List<Button>();
			list.Add(new Button
			{
				Content = StringTable.GetString(739781846),
				Command = new RelayCommand(delegate(object parameter)
				{
					this.ConfirmSelection();
				}, (object parameter) => true)
			});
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

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri uri = new Uri(StringTable.GetString(739781787), UriKind.Relative);
			Application.LoadComponent(this, uri);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate CreateEventHandler(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId != 1)
			{
				this._contentLoaded = true;
				return;
			}
			this.locationView = (LocationSearchControl)target;
		}
	}
}
