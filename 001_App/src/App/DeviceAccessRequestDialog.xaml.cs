using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace App
{
	internal sealed partial class DeviceAccessRequestDialog : ModernDialog, INotifyPropertyChanged
	{
        string deviceName, requesterName, contactInformation, problemDescription;
		public enum DeviceDialogAction { Skip = 1, Connect, ViewDevice };

        DeviceDialogAction _Result;

		public event PropertyChangedEventHandler PropertyChanged;

		public DeviceAccessRequestDialog(string device, string user, string contact, string problem)
		{
			InitializeComponent();
			this.DataContext = this;
			Title = $"Request Device Information";

			DeviceName = device;
			RequesterName = user;
			ContactInformation = contact;
			ProblemDescription = problem;

			SetupButtons();
		}

		public string DeviceName { get { return deviceName; } set { if (deviceName != value) { deviceName = value; OnPropertyChanged("DeviceName"); } } }
		public string RequesterName { get { return requesterName; } set { if (requesterName != value) { requesterName = value; OnPropertyChanged("RequesterName"); } } }
		public string ContactInformation { get { return contactInformation; } set { if (contactInformation != value) { contactInformation = value; OnPropertyChanged("ContactInformation"); } } }
		public string ProblemDescription { get { return problemDescription; } set { if (problemDescription != value) { problemDescription = value; OnPropertyChanged("ProblemDescription"); } } }
		public DeviceDialogAction Result { get { return _Result; } set { _Result = value; } }

		void SetupButtons()
		{
			var buttonGrid = new Grid();
			buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
			buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
			buttonGrid.RowDefinitions.Add(new RowDefinition());

			var ackImage = new System.Windows.Controls.Image();
			ackImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/ControlCenterResources;component/Icons/Image_054.png", UriKind.Relative));
			ackImage.HorizontalAlignment = HorizontalAlignment.Left;
			Grid.SetRow(ackImage, 0);
			Grid.SetColumn(ackImage, 0);
			buttonGrid.Children.Add(ackImage);

			var okContent = new TextBlock();
			okContent.Text = $"Connect";
			okContent.HorizontalAlignment = HorizontalAlignment.Right;
			okContent.Margin = new Thickness(5,0,0,0);
			Grid.SetRow(okContent, 0);
			Grid.SetColumn(okContent, 1);
			buttonGrid.Children.Add(okContent);

			OkButton.Content = buttonGrid;

			CancelButton.Content = $"Ignore";

			var viewDeviceButton = new Button();
			viewDeviceButton.Margin = new Thickness(5, 0, 0, 0);
			viewDeviceButton.Content = $"View Device";

			OkButton.Click += OnConnectClick;
			OkButton.Focus();

			CancelButton.Click += OnIgnoreClick;
			viewDeviceButton.Click += OnViewDeviceClick;

			Buttons = new Button[] { OkButton, viewDeviceButton , CancelButton };
		}

		void OnConnectClick(object sender, System.Windows.RoutedEventArgs e) => Result = DeviceDialogAction.Connect;
		void OnIgnoreClick(object sender, System.Windows.RoutedEventArgs e) => Result = DeviceDialogAction.Skip;
		void OnViewDeviceClick(object sender, System.Windows.RoutedEventArgs e)
		{
			Result = DeviceDialogAction.ViewDevice;
			Close();
		}

		protected void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
