using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Firewall
{
    internal sealed class DeviceReportDialog : ModernDialog, INotifyPropertyChanged, IComponentConnector
    {
        public enum ReportAction
        {
            Skip = 1,
            Connect,
            ViewDevice
        }

        private string deviceName;
        private string requesterName;
        private string contactInformation;
        private string problemDescription;
        private DeviceReportDialog.ReportAction result;
        private bool contentLoaded;
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }
            set
            {
                if (this.deviceName != value)
                {
                    this.deviceName = value;
                    this.RaisePropertyChanged(Resources2.ehy(884142511));
                }
            }
        }
        public string RequesterName
        {
            get
            {
                return this.requesterName;
            }
            set
            {
                if (this.requesterName != value)
                {
                    this.requesterName = value;
                    this.RaisePropertyChanged(Resources2.ehy(884096238));
                }
            }
        }
        public string ContactInformation
        {
            get
            {
                return this.contactInformation;
            }
            set
            {
                if (this.contactInformation != value)
                {
                    this.contactInformation = value;
                    this.RaisePropertyChanged(Resources2.ehy(884096194));
                }
            }
        }
        public string ProblemDescription
        {
            get
            {
                return this.problemDescription;
            }
            set
            {
                if (this.problemDescription != value)
                {
                    this.problemDescription = value;
                    this.RaisePropertyChanged(Resources2.ehy(884096189));
                }
            }
        }
        public DeviceReportDialog.ReportAction Result
        {
            get
            {
                return this.result;
            }
            set
            {
                this.result = value;
            }
        }
        public DeviceReportDialog(string device, string requester, string contact, string problem)
        {
            InitializeComponent();
            base.DataContext = this;
            base.Title = Resources2.ehy(884096245);
            this.DeviceName = device;
            this.RequesterName = requester;
            this.ContactInformation = contact;
            this.ProblemDescription = problem;
            this.BuildButtons();
        }

        private void BuildButtons()
        {
            Grid grid = new Grid();
            ColumnDefinition item = new ColumnDefinition();
            ColumnDefinition item2 = new ColumnDefinition();
            RowDefinition item3 = new RowDefinition();
            grid.ColumnDefinitions.Add(item);
            grid.ColumnDefinitions.Add(item2);
            grid.RowDefinitions.Add(item3);
            Image image = new Image();
            image.Source = new BitmapImage(new Uri(Resources2.ehy(884096148), UriKind.Relative));
            image.HorizontalAlignment = HorizontalAlignment.Left;
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, 0);
            grid.Children.Add(image);
            TextBlock textBlock = new TextBlock();
            textBlock.Text = Resources2.ehy(884084428);
            textBlock.HorizontalAlignment = HorizontalAlignment.Right;
            textBlock.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);
            Grid.SetRow(textBlock, 0);
            Grid.SetColumn(textBlock, 1);
            grid.Children.Add(textBlock);
            base.OkButton.Content = grid;
            base.CancelButton.Content = Resources2.ehy(884096140);
            Button button = new Button();
            button.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);
            button.Content = Resources2.ehy(884096123);
            base.OkButton.Click += this.OnConnectClick;
            base.OkButton.Focus();
            base.CancelButton.Click += this.OnSkipClick;
            button.Click += this.OnViewDeviceClick;
            base.Buttons = new Button[]
            {
                base.OkButton,
                button,
                base.CancelButton
            };
        }

        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            this.Result = DeviceReportDialog.ReportAction.Connect;
        }

        private void OnSkipClick(object sender, RoutedEventArgs e)
        {
            this.Result = DeviceReportDialog.ReportAction.Skip;
        }

        private void OnViewDeviceClick(object sender, RoutedEventArgs e)
        {
            this.Result = DeviceReportDialog.ReportAction.ViewDevice;
            this.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator = new Uri(Resources2.ehy(884096087), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            this.contentLoaded = true;
        }
    }
}
