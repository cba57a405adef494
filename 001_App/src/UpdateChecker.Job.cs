// The hub's update check (ServerManager.VersionController) is this class; the installer download window
// it opens is App.Views.DownloadDialog, which logs through Logger (AppLog).
global using VersionChecker = UpdateChecker;
global using DownloadWindow = App.Views.DownloadDialog;
global using AppLog = Logger;

using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using App.Views;
using ControlCenter.APIClient;
using ZENSATIA.Common;

internal sealed partial class UpdateChecker
{
	private sealed partial class DownloadJob
	{
		/// <summary>
		/// Reads the channel's update from the web API (ComponentUpdate/{channel}) and offers a newer
		/// version than the one running; a check the user asked for (Mandatory) with nothing newer shows the
		/// channel's version as not newer, and a refusal's text.
		/// </summary>
		internal void Run()
		{
			ValidationResult<ComponentUpdate> result = Owner.componentHost.Get<ComponentUpdate>("ComponentUpdate/" + Item);
			if (!result.IsValid())
			{
				Logger.Error(result.ErrorMessage);
				if (Mandatory)
				{
					ShellApplication.Messages.ShowMessage(result.ErrorMessage, MessageBoxImage.Hand);
				}
				return;
			}
			Version running = Assembly.GetExecutingAssembly().GetName().Version;
			bool newer = result.GetValue().Version > new ZENSATIAVersion(running.Major, running.Minor, running.Build, running.Revision);
			if (newer || Mandatory)
			{
				Owner.ShowUpdatePrompt(result.GetValue(), Caption, newer);
			}
		}
	}

	/// <summary>A version as the update prompt shows it (FormatVersion).</summary>
	private sealed class VersionDisplay
	{
		private readonly ZENSATIAVersion version;

		public VersionDisplay(ZENSATIAVersion version)
		{
			this.version = version;
		}

		public override string ToString()
		{
			return FormatVersion(new Version(version.Major, version.Minor, version.Build, version.Revision));
		}
	}

	/// <summary>Whether the program runs with administrator rights, which installing an update needs.</summary>
	private static class OsChecker
	{
		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool GetTokenInformation(IntPtr token, int informationClass, out int information, int length, out int returnLength);

		/// <summary>Windows Vista and later: the process token is elevated (TokenElevation).</summary>
		public static bool IsElevated()
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				int elevated;
				int length;
				if (!GetTokenInformation(identity.Token, 20, out elevated, sizeof(int), out length))
				{
					throw new Win32Exception();
				}
				return elevated != 0;
			}
		}

		/// <summary>Earlier Windows: the user is a member of the Administrators group.</summary>
		public static bool IsAdministrator()
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
			}
		}
	}
}
