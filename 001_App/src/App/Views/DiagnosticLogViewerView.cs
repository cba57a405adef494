using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace App.Views
{
    internal sealed partial class DiagnosticLogViewerView : PageBase
    {
        private ConnectionLogViewModel viewModel;

        public DiagnosticLogViewerView(ConnectionLogViewModel model)
        {
            SetViewModel(model);
            InitializeComponent();
            this.DataContext = model;
        }

        public ConnectionLogViewModel GetViewModel()
        {
            return viewModel;
        }

        private void SetViewModel(ConnectionLogViewModel model)
        {
            viewModel = model;
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ConnectionEvent> items = (ObservableCollection<ConnectionEvent>)EntriesGrid.ItemsSource;

            if (items.Count == 0)
            {
                ShellApplication.shellWindow.ShowMessage(LocalizationResources.AppResources.NoInformationToSave, MessageBoxImage.Error);
                return;
            }

            /* save as csv */

            ShellApplication.Manager.Domain.Replace(LocalizationResources.AppResources.Utf8BOM, string.Empty);

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = string.Format(LocalizationResources.AppResources.GuiControlCenterRecentActivities, DateTimeOffset.Now.ToString(LocalizationResources.AppResources.ResourceNameString));
            dialog.DefaultExt = LocalizationResources.AppResources.Csv;
            dialog.Filter = LocalizationResources.AppResources.FilterCsv;

            if (dialog.ShowDialog() != true) return;

            List<ConnectionEvent> sortedItems = items.ToList();
            sortedItems.Sort((first, second) => first.Timestamp.CompareTo(second.Timestamp));

            try
            {
                if (File.Exists(dialog.FileName))
                {
                    File.Delete(dialog.FileName);
                }
            }
            catch { }

            try
            {
                using (StreamWriter writer = File.AppendText(dialog.FileName))
                {
                    string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                    string header = LocalizationResources.AppResources.Description + separator
                        + LocalizationResources.AppResources.Timestamp;

                    writer.WriteLine(header);
                    writer.WriteLine(string.Empty);

                    foreach (ConnectionEvent item in sortedItems)
                    {
                        string line = item.Description + separator
                            + item.Timestamp.ToString(LocalizationResources.AppResources.ResourceNameString);
                        writer.WriteLine(line);
                    }
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLine(LocalizationResources.AppResources.DiaglogViewerFailedIOCause + ex.Message);
                ShellApplication.shellWindow.ShowMessage(LocalizationResources.AppResources.NotificationsSaveIOFailure, MessageBoxImage.Error);
            }
        }
    }
}
