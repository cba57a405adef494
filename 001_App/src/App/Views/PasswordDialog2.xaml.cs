using FirstFloor.ModernUI.Windows.Controls;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace App.Views
{
	internal sealed partial class PasswordDialog2 : ModernDialog, IComponentConnector
	{
		string ndx;

		public PasswordDialog2()
		{
			Buttons = new Button[] { OkButton, CancelButton };
			OkButton.Command = null;
			OkButton.IsEnabled = false;
			OkButton.Click += new RoutedEventHandler((sender, e) =>
			{
				ShellApplication.Manager.nwg(RequestKind.ChangePassword,
					new CredentialInfo
					{
						brg = PasswordInput.Password,
						brh = ShellApplication.Manager.UserPassword
					});
				ndx = PasswordInput.Password;
				e.Handled = true;
			});
			CancelButton.Click += new RoutedEventHandler((sender, e) =>
			{
				ShellApplication.Manager.nwd();
			});

			InitializeComponent();
			ShellApplication.Manager.nsy(new ActionCallback(nec));

			Binding binding = new Binding(StringTable.blv(739781615)) { Source = PasswordInput };
			OkButton.SetBinding(IsEnabledProperty, binding);
		}

		void OnClosing(object sender, CancelEventArgs e)
		{
			ShellApplication.Manager.nsz(new ActionCallback(nec));
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			var resourceLocater = new System.Uri(StringTable.blv(739781695), System.UriKind.Relative);
			Application.LoadComponent(this, resourceLocater);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
		{
			return System.Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((PasswordDialog2)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
				return;
			case 2:
				this.PasswordInput = ((dje_zF8GTSUCJMZNGGN26L3BWAM85R9UQ_ejd)(target));
				return;
			default:
				this._contentLoaded = true;
				return;
			}
		}
		internal dje_zF8GTSUCJMZNGGN26L3BWAM85R9UQ_ejd PasswordInput;

		private bool _contentLoaded;

		private void nef()
		{
			Close();
		}
	}
}
