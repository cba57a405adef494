using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;

namespace App
{
	internal sealed partial class NewsPanel : UserControl
	{
		MainViewModel viewModel;

		public NewsPanel()
		{
			InitializeComponent();
			viewModel = new MainViewModel();
			this.DataContext = viewModel;
			this.Loaded += new System.Windows.RoutedEventHandler(OnLoaded);
		}

		bool IsNewsEnabled()
			=> AppContext.Manager.ShowProductNews && AppContext.Manager.AccessServerValidated;

		void OnLoaded(object sender, RoutedEventArgs e)
			=> this.Visibility = IsNewsEnabled() ? Visibility.Visible : Visibility.Collapsed;

		public void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			try
			{
				if(e.Uri == null)
                    return;
				
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
				e.Handled = true;
			}
			catch (Exception)
			{
				;
			}
		}

		public void RefreshNews()
		{
			if (IsNewsEnabled())
				viewModel.haf();
		}
	}
}
