using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Firewall
{
	/// <summary>
	/// Interaction logic for UsbPnPDomainJobLanWanNetworkSharedInternet.xaml
	/// </summary>
	internal sealed partial class UsbPnPDomainJobLanWanNetworkSharedInternet : UserControl
	{
		ChatDevice device;
		ObservableCollection<string> listFileExchangeLog = new ObservableCollection<string>();

		public UsbPnPDomainJobLanWanNetworkSharedInternet()
		{
			InitializeComponent();

			// Binds to this control's property, so replacing the collection through the setter
			// does not refresh the list box.
			Binding newBinding = new Binding("ListFileExchangeLog");
			newBinding.Source = this;
			LogListBox.SetBinding(ItemsControl.ItemsSourceProperty, newBinding);
		}

		public ChatDevice Device
		{
			get
			{
				return device;
			}
			set
			{
				device = value;
				// Subscribes on every assignment and never unsubscribes; a null value throws here
				// before any control is set up.
				value.PropertyChanged += OnPropertyChanged;

				SettingsControl.DataContext = device.Configuration;
				SettingsControl.SetCategory("Shared_Internet_LanWan");
				SettingsControl.Device = device;

				StatusControl.DataContext = device;
				StatusControl.SetCategory("Shared_Internet_LanWan_Status");
				StatusControl.Device = device;
			}
		}

		public ObservableCollection<string> ListFileExchangeLog
		{
			get {
				return listFileExchangeLog;
			}
			set {
				listFileExchangeLog = value;
			}
		}

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "FileExchangeLog")
			{
				// Change notifications may arrive off the UI thread, so the log is appended
				// through the dispatcher.
				LogListBox.Dispatcher.Invoke(new Action(
					delegate()
					{
						// Each "FileExchangeLog" notification appends the device's current entry;
						// repeated values are added again.
						ListFileExchangeLog.Add(device.FileExchangeLog);
						LogScrollViewer.ScrollToBottom();
					}
				));
			}
		}
	}
}
