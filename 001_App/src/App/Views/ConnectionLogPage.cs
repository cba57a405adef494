namespace App.Views;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Windows.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;

internal sealed partial class ConnectionLogPage : PageBase
{
	public ConnectionLogPage()
	{
		this.InitializeComponent();
		// Both pickers start on today, so a first search covers the current day.
		this.fromDatePicker.SelectedDate = new DateTime?(DateTime.Today);
		this.toDatePicker.SelectedDate = new DateTime?(DateTime.Now);
		// Newest rows first, by the property named in the resource string; skipped when the grid
		// has no source view or it cannot sort.
		ICollectionView dataView = CollectionViewSource.GetDefaultView(this.connectionGrid.ItemsSource);
		if (dataView != null && dataView.CanSort)
		{
			dataView.SortDescriptions.Clear();
			dataView.SortDescriptions.Add(new SortDescription(ResourceStrings.Get(739828513), ListSortDirection.Descending));
		}
	}

	private void OnSearchClick(object sender, RoutedEventArgs e)
	{
		DateTime date1 = this.fromDatePicker.SelectedDate.GetValueOrDefault(DateTime.Today);
		DateTime date2 = this.toDatePicker.SelectedDate.GetValueOrDefault(DateTime.Today);
		// Makes the end date inclusive: a "to" date of 5 March 00:00 becomes 5 March 23:59:59.
		date2 = date2.AddDays(1.0).AddSeconds(-1.0);
		ShellApplication.Manager.SearchConnections(0, this.userNameBox.Text, 0, this.deviceNameBox.Text, date1, date2);
	}

	private void OnExportClick(object sender, RoutedEventArgs e)
	{
		// Assumes the grid is bound to an ObservableCollection of ConnectionInfo; another source
		// type throws here.
		if (((ObservableCollection<ConnectionInfo>)this.connectionGrid.ItemsSource).Count == 0)
		{
			ShellApplication.shellWindow.ShowMessage(ResourceStrings.Get(739828442), MessageBoxImage.Hand);
			return;
		}
		Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
		string ip = ShellApplication.Manager.Domain.Replace(ResourceStrings.Get(739808594), string.Empty);
		DateTimeOffset now = DateTimeOffset.Now;
		sfd.FileName = now.ToString(ResourceStrings.Get(739826504)) + ResourceStrings.Get(739809905) + ip.Replace(ResourceStrings.Get(739808594), string.Empty) + ResourceStrings.Get(739828372);
		sfd.DefaultExt = ResourceStrings.Get(739826557);
		sfd.Filter = ResourceStrings.Get(739826536);
		bool? flag = sfd.ShowDialog();
		// True only when the user confirmed the save dialog; cancel or null skips the export.
		if (flag.GetValueOrDefault() && flag != null)
		{
			List<ConnectionInfo> itemsToExport = ((ObservableCollection<ConnectionInfo>)this.connectionGrid.ItemsSource).ToList();
			// The export is ordered oldest first, unlike the grid.
			itemsToExport.Sort((ConnectionInfo a, ConnectionInfo b) => a.ConnectionTime.CompareTo(b.ConnectionTime));
			try
			{
				// Removes any existing file so the appending writer starts empty; a failed delete
				// is ignored and the write attempt decides.
				File.Delete(sfd.FileName);
			}
			catch
			{
			}
			try
			{
				using (StreamWriter sw = File.AppendText(sfd.FileName))
				{
					// The field separator follows the current culture's list separator, so the
					// file matches what local spreadsheet tools expect.
					string sp = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
					string header = ResourceStrings.Get(739828367) + sp + ResourceStrings.Get(739828415) + sp + ResourceStrings.Get(739828304) + sp + ResourceStrings.Get(739828292) + sp + ResourceStrings.Get(739828350) + sp + ResourceStrings.Get(739828247);
					sw.WriteLine(header);
					sw.WriteLine(string.Empty);
					foreach (ConnectionInfo item in itemsToExport)
					{
						// Duration is written as total hours, then minutes and seconds of the
						// span, joined by the same resource separator; e.g. 1 h 5 min 9 s gives
						// hours 1, minutes 5, seconds 9.
						string msg = item.UserName + sp + item.SupervisorPublicIP + sp + item.DeviceName + sp + item.ConnectionTime.ToString(ResourceStrings.Get(739826475)) + sp + item.DisconnectionTime.ToString(ResourceStrings.Get(739826475)) + sp + item.ConnectionSpanTotalHours.ToString() + ResourceStrings.Get(739804021) + item.ConnectionSpan.Minutes.ToString() + ResourceStrings.Get(739804021) + item.ConnectionSpan.Seconds.ToString();
						sw.WriteLine(msg);
					}
					sw.Close();
				}
			}
			catch (Exception ex)
			{
				// Any write failure is logged and reported; a partly written file is left in
				// place.
				Logger.Error(ResourceStrings.Get(739828230) + ex.Message);
				ShellApplication.shellWindow.ShowMessage(ResourceStrings.Get(739829202), MessageBoxImage.Hand);
			}
		}
	}

	private void OnCommentClick(object sender, RoutedEventArgs e)
	{
		ConnectionInfo item = this.connectionGrid.SelectedItem as ConnectionInfo;
		if (item == null)
		{
			return;
		}
		// With no comment text yet, the comment is requested by connection id instead of shown.
		if (string.IsNullOrWhiteSpace(item.Comment))
		{
			ShellApplication.Manager.RequestComment(item.ConnectionID);
			return;
		}
		ShellApplication.Manager.ShowComment(item.Comment);
	}

	private void OnRowDoubleClick(object sender, EventArgs e)
	{
		this.ShowConnectionDetails();
	}

	private void ShowConnectionDetails()
	{
		// Details open only for exactly one selected row.
		if (this.connectionGrid.SelectedItems.Count != 1)
		{
			return;
		}
		ConnectionInfo selectedItem = this.connectionGrid.SelectedItem as ConnectionInfo;
		ConnectionLogViewModel sc = ShellApplication.shellWindow.filterPanel.GetViewModel();
		// The details view model is reset and given a copy of the row, so edits there leave the
		// grid item untouched.
		sc.Reset();
		sc.ConnectionID = selectedItem.ConnectionID;
		ConnectionInfo tmp = new ConnectionInfo();
		tmp.ConnectionID = selectedItem.ConnectionID;
		tmp.UserName = selectedItem.UserName;
		tmp.UserID = selectedItem.UserID;
		tmp.DeviceName = selectedItem.DeviceName;
		tmp.DeviceID = selectedItem.DeviceID;
		tmp.ConnectionTime = selectedItem.ConnectionTime;
		tmp.DisconnectionTime = selectedItem.DisconnectionTime;
		tmp.HasComment = selectedItem.HasComment;
		tmp.Comment = selectedItem.Comment;
		tmp.SupervisorPublicIP = selectedItem.SupervisorPublicIP;
		sc.CurrentConnectionList.Add(tmp);
		ShellApplication.shellWindow.SetDetailsLinkVisible(true);
		ShellApplication.shellWindow.NavigateTo(PageTarget.ConnectionDetails);
		// Logs are requested after navigating, so the details page is already showing when they
		// arrive.
		sc.RequestLogs();
	}
}
