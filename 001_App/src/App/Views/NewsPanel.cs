using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace App.Views
{
    internal sealed class NewsPanel : UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private NewsViewModel viewModel;
        internal ListView NewsList;
        private bool _contentLoaded;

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

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/controls/productnews/productnewscontrol.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.NewsList = ((System.Windows.Controls.ListView)(target));
                return;
            }
            this._contentLoaded = true;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate +=
                            new System.Windows.Navigation.RequestNavigateEventHandler(this.OnNavigate);
                    break;
            }
        }
    }
}
