using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace App.Views
{
    internal sealed partial class NewsPanel : UserControl
    {
        private NewsViewModel viewModel;

        public NewsPanel()
        {
            InitializeComponent();
            viewModel = new NewsViewModel();
            this.DataContext = viewModel;
            Loaded += NewsPanel_Loaded;
        }

        // Do not show the user control if we do not have access to the server resources or news is disabled.
        private bool CanShowNews()
        {
            return (ShellApplication.Manager != null && ShellApplication.Manager.ShowProductNews && ShellApplication.Manager.AccessServerValidated);
        }

        /* Callback to hide the control at startup if we do not meet the conditions. */
        private void NewsPanel_Loaded(object sender, RoutedEventArgs e)
        {
            Visibility = this.CanShowNews() ? Visibility.Visible : Visibility.Collapsed;
        }

        public void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (e.Uri == null) return;

                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch {}
        }

        public void Refresh()
        {
            /* only show news if it is enabled and we have access to the server resources. */
            if (this.CanShowNews())
            {
                /* render the news created. */
                viewModel.RefreshNewsIndicators();
            }
        }
    }
}
