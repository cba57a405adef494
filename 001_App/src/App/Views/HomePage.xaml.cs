using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
	internal sealed partial class HomePage : PageBase
	{
		/// <summary>
		/// Builds the view model from the shared Manager and configuration and makes it the data
		/// context for the page's bindings.
		/// </summary>
		public HomePage()
		{
			this.InitializeComponent();
			this.viewModel = new LoginViewModel(ShellApplication.Manager, ShellApplication.GetConfiguration());
			this.DataContext = this.viewModel;
		}

		public override void OnNavigatedTo(NavigationEventArgs e)
		{
			this.StatusControl.Refresh();
			// Until the authentication page configuration is loaded, only drw runs and the history
			// handling below is skipped.
			if (!this.viewModel.IsAuthenticationPageConfigurationLoaded)
			{
				this.viewModel.drw();
				return;
			}
			// Only Back or New navigation whose source matches the shell's login link calls
			// drx(false) and clears the frame history, so Back cannot leave this page.
			if ((e.NavigationType == NavigationType.Back || e.NavigationType == NavigationType.New) &&
			    e.Source == ShellApplication.shellWindow.LoginLink.Source)
			{
				this.viewModel.drx(false);
				e.Frame.ClearHistory();
			}
		}

		private void OnShellLinkClick(object sender, RoutedEventArgs e)
		{
			ShellApplication.shellWindow.NavigateToSupport(true);
		}

		private void OnReloadClick(object sender, RoutedEventArgs e)
		{
			this.viewModel.drx(true);
		}

		private void OnNextClick(object sender, RoutedEventArgs e)
		{
			this.SubmitIdentity();
		}

		private void OnEmailKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// The box's binding copies its text into Manager when it loses focus; Return
				// submits while it has the focus, so the text is copied here first.
				ShellApplication.Manager.EMail = ((TextBox)e.OriginalSource).Text;
				this.SubmitIdentity();
			}
		}

		private void OnUserNameKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ShellApplication.Manager.UserName = ((TextBox)e.OriginalSource).Text;
				this.SubmitIdentity();
			}
		}

		private void SubmitIdentity()
		{
			this.viewModel.dro();
		}

		private void OnPasswordKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				this.Login();
			}
		}

		private void OnLoginButtonClick(object sender, RoutedEventArgs e)
		{
			this.Login();
		}

		private void Login()
		{
			this.viewModel.drn(this.PasswordBox.Password);
		}

		private void OnForgotPasswordClick(object sender, RoutedEventArgs e)
		{
			RecoveryViewModel recoveryItem = new RecoveryViewModel(new RecoveryService(ShellApplication.GetConfiguration()));
			// The recovery request gets only the fields of the current login mode; the other
			// fields stay unset.
			if (this.viewModel.LoginByDomainAndUsername)
			{
				recoveryItem.DomainName = this.DomainTextBox.Text;
				recoveryItem.Username = this.UserNameTextBox.Text;
			}
			else
			{
				recoveryItem.EMail = this.EmailTextBox.Text;
			}

			new SendRequestDialog(recoveryItem).ShowDialog();
		}

		private LoginViewModel viewModel;
	}
}
