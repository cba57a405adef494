/*
 * Shows a device's file-exchange log as a scrolling list and points a local and a remote device
 * panel at the same device. The constructor binds LogListBox's ItemsSource to a property of this
 * control, so the list follows ListFileExchangeLog. Setting Device subscribes to its
 * PropertyChanged. When the watched property name is raised, the device's current FileExchangeLog
 * text is appended to the collection and the view scrolls to the newest entry.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.FileExchange
{
    internal sealed partial class ExchangeLogView : UserControl
    {
        private ExchangeDevice device;

        private System.Collections.ObjectModel.ObservableCollection<string> listFileExchangeLog = new System.Collections.ObjectModel.ObservableCollection<string>();

        public ExchangeLogView()
        {
            InitializeComponent();
            Binding binding = new Binding(StringLookup.bmj(-1040926407)) { Source = this };
            LogListBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);
        }

        public ExchangeDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
                value.PropertyChanged += new PropertyChangedEventHandler((sender, e) =>
                {
                    string propertyName = e.PropertyName;
                    if (propertyName == StringLookup.bmj(-1040926222))
                    {
                        // Invoke runs the append on the list box's UI thread, because a collection
                        // bound to ItemsSource must be changed there. It waits until the entry is
                        // added.
                        LogListBox.Dispatcher.Invoke(new Action(() =>
                        {
                            ListFileExchangeLog.Add(device.FileExchangeLog);
                            LogScrollViewer.ScrollToBottom();
                        }));
                    }
                });
                // The local panel's DataContext is device.edf, while the remote panel's
                // DataContext is the device itself. Both panels still receive the same device
                // through Device.
                LocalDevicePanel.DataContext = device.edf;
                LocalDevicePanel.SetStatus(StringLookup.bmj(-1040926461));
                LocalDevicePanel.Device = device;
                RemoteDevicePanel.DataContext = device;
                RemoteDevicePanel.SetStatus(StringLookup.bmj(-1040926229));
                RemoteDevicePanel.Device = device;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> ListFileExchangeLog
        {
            get
            {
                return listFileExchangeLog;
            }
            set => listFileExchangeLog = value;
        }
    }
}
