/*
 * WPF page code-behind that lists past connections in a grid, newest first, and acts on them. The
 * search handler passes user and device filters and a date range to the manager, and this class
 * does not fill the grid itself. The export handler writes the grid's rows to a CSV file that the
 * user picks. Selecting a row can show its performance history or its comment. A double-click or
 * the details button copies the selected record into the active session and switches to the active
 * connections view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using QRCoder;
using System.IO;
using System.Collections.ObjectModel;

namespace App
{
    internal sealed partial class PGConnectionHistory : ViewBase
    {
        public PGConnectionHistory()
        {
            InitializeComponent();

            StartDatePicker.SelectedDate = DateTime.Today;
            EndDatePicker.SelectedDate = DateTime.Now;

            // The grid's default view is sorted by ConnectionTime, descending. The null check
            // skips sorting when no view is returned.
            ICollectionView view = CollectionViewSource.GetDefaultView(ConnectionsGrid.ItemsSource);
            if (view != null)
            {
                if (view.CanSort)
                {
                    view.SortDescriptions.Clear();
                    view.SortDescriptions.Add(new System.ComponentModel.SortDescription("ConnectionTime", ListSortDirection.Descending));
                }
            }
        }

        private void BtnSearch(object sender, RoutedEventArgs e)
        {
            DateTime startDate = StartDatePicker.SelectedDate.GetValueOrDefault(DateTime.Today);
            DateTime endDate = EndDatePicker.SelectedDate.GetValueOrDefault(DateTime.Today);
            // Stretches the end to the last second of the chosen day, so a day picked at 00:00:00
            // becomes 23:59:59 and that whole day is included.
            endDate = endDate.AddDays(1).AddSeconds(-1);

            // The two zero arguments are passed as they stand. Any results reach the grid through
            // the manager, not through a return value here.
            ControlCenterApp.Manager.GetConnectionLogs(0, UserFilterBox.Text, 0, DeviceFilterBox.Text, startDate, endDate);
        }

        private void BtnExportToExcel(object sender, RoutedEventArgs e)
        {
            // The cast requires ItemsSource to be an ObservableCollection<ConnectionRecord>.
            if (((ObservableCollection<ConnectionRecord>)ConnectionsGrid.ItemsSource).Count == 0)
            {
                MessageBoxes.ShowMessageBox("No history found to export", MessageBoxImage.Hand);
                return;
            }

            var sws = "";
            var domain = ControlCenterApp.Manager.Domain.Replace("https://", string.Empty);

            var fileTime = DateTimeOffset.Now;
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = fileTime.ToString("yyyyMMdd-hhmm-ss") + "-ConnectionHistory-" + domain.Replace("https://", string.Empty) + ".csv";
            sfd.DefaultExt = ".csv";
            sfd.Filter = "CSV (C-Values separated)|*.csv";

            if (sfd.ShowDialog().GetValueOrDefault())
            {
                var cdh = ConnectionsGrid.ItemsSource as ObservableCollection<ConnectionRecord>;
                var cdhl = cdh.ToList<ConnectionRecord>();
                // Sorts a copy oldest first, so the file runs in time order while the grid keeps
                // its newest-first order.
                cdhl.Sort((n1, n2) => n1.ConnectionTime.CompareTo(n2.ConnectionTime));

                try
                {
                    // Removes any earlier file first, because AppendText would otherwise add rows
                    // to the end of it. A failed delete is ignored and writing still goes ahead.
                    File.Delete(sfd.FileName);
                }
                catch { }
                try
                {
                    using (StreamWriter outfile = File.AppendText(sfd.FileName))
                    {
                        // Uses the current culture's list separator, such as a comma in en-US, so
                        // spreadsheet software under the same culture splits the columns.
                        sws = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                        var content = "Username" + sws + "Device Name" + sws + "Supervisor Public IP" + sws + "Connect time" + sws + "Disconnect time" + sws + "Session duration";
                        outfile.WriteLine(content.ToString());
                        outfile.WriteLine("");
                        foreach (var cd in cdhl)
                        {
                            // The duration is written as hours:minutes:seconds. Hours come from
                            // ConnectionSpanTotalHours, and minutes and seconds come from
                            // ConnectionSpan.
                            var connectionData = cd.UserName + sws
                                + cd.DeviceName + sws
                                + cd.SupervisorPublicIP + sws
                                + cd.ConnectionTime.ToString("yyyy-MM-dd HH:mm:ss") + sws
                                + cd.DisconnectionTime.ToString("yyyy-MM-dd HH:mm:ss") + sws
                                + cd.ConnectionSpanTotalHours + ":" + cd.ConnectionSpan.Minutes + ":" + cd.ConnectionSpan.Seconds;
                            outfile.WriteLine(connectionData);
                        }
                        outfile.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while writing is logged and shown to the user. The file may be
                    // left partly written.
                    Logger.Error("Export error: " + ex.Message);
                    MessageBoxes.ShowMessageBox("Export error. Please contact Control Center distributor for support", MessageBoxImage.Hand);
                }
            }
        }

        private void BtnPerformanceDetails(object sender, RoutedEventArgs e)
        {
            ConnectionRecord cldata = ConnectionsGrid.SelectedItem as ConnectionRecord;

            if (cldata != null)
            {
                // Rows with no comment load performance history by ConnectionID. Rows with a
                // comment show that comment instead.
                if (string.IsNullOrWhiteSpace(cldata.Comment))
                {
                    ControlCenterApp.Manager.GetSessionPerformanceHistory(cldata.ConnectionID);
                }
                else
                {
                    ControlCenterApp.Manager.ShowConnectionsComment(cldata.Comment);
                }
            }
        }

        private void onItemIconMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GetSingleRecord();
        }

        private void BtnShowDetails(object sender, RoutedEventArgs e)
        {
            GetSingleRecord();
        }

        private void GetSingleRecord()
        {
            // Acts only when exactly one row is selected. Zero or several rows do nothing.
            if (ConnectionsGrid.SelectedItems.Count != 1) return;

            ConnectionRecord cdata = ConnectionsGrid.SelectedItem as ConnectionRecord;
            ConnectionSession ccdata = ControlCenterApp.ActiveMainView.ICServerService.GetSession();
            // BeginUpdate and EndUpdate bracket every change to the session, so the ID change, the
            // added record and the navigation all fall inside one update.
            ccdata.BeginUpdate();
            ccdata.ConnectionID = cdata.ConnectionID;
            // Adds a new record with copied fields rather than the grid's own row object. Any
            // field not copied keeps its default value.
            ConnectionRecord ccdat = new ConnectionRecord();
            ccdat.ConnectionID = cdata.ConnectionID;
            ccdat.UserName = cdata.UserName;
            ccdat.UserID = cdata.UserID;
            ccdat.DeviceName = cdata.DeviceName;
            ccdat.DeviceID = cdata.DeviceID;
            ccdat.ConnectionTime = cdata.ConnectionTime;
            ccdat.DisconnectionTime = cdata.DisconnectionTime;
            ccdat.HasComment = cdata.HasComment;
            ccdat.Comment = cdata.Comment;
            ccdat.SupervisorPublicIP = cdata.SupervisorPublicIP;

            ccdata.CurrentConnectionList.Add(ccdat);
            ControlCenterApp.ActiveMainView.SetChatLinkVisible(true);
            ControlCenterApp.ActiveMainView.NavigateTo(MainWindow.NavigationTarget.ActiveConnections);
            ccdata.EndUpdate();
        }
    }
}
