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
    internal sealed class DiagnosticLogViewerView : PageBase, System.Windows.Markup.IComponentConnector
    {
        private ConnectionLogViewModel viewModel;
        internal DataGrid SummaryGrid;
        internal ComboBox CategoryBox;
        internal TextBox SearchBox;
        internal DataGrid EntriesGrid;
        private bool _contentLoaded;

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

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/views/diagnosticlogviewerview.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.SummaryGrid = ((System.Windows.Controls.DataGrid)(target));
            return;
            case 2:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ExportButton_Click);
            return;
            case 3:
            this.CategoryBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 4:
            this.SearchBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 5:
            this.EntriesGrid = ((System.Windows.Controls.DataGrid)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
