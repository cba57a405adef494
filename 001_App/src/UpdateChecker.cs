/*
 * Offers and installs component updates. BeginDownload fills a DownloadJob and runs its Run method
 * on a task. ShowUpdatePrompt builds the message text and, if the user lacks admin rights, only
 * shows that message. Otherwise it queues ShowChangelog on the application dispatcher, which asks
 * for confirmation, downloads the installer in a modal window, starts it and shuts the application
 * down once a process is running.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using App.Views;

internal sealed partial class UpdateChecker
{
	private sealed partial class DownloadJob
	{
		/// <summary>
		/// Filled in by BeginDownload before the job is queued.
		/// </summary>
		public ReleaseChannel Item;

		public UpdateChecker Owner;

		public string Caption;

		public bool Mandatory;
	}

	private sealed class UpdatePromptState
	{
		public string Message;

		public bool IsUpdate;

		public VersionDisplay Version;

		public string ComponentName;

		public ControlCenter.APIClient.ComponentUpdate Update;

		internal void ShowChangelog()
		{
			// Message already names the version and component; the changelog text and closing line
			// are appended, with different wording for an update than otherwise.
			StringBuilder stringBuilder = new StringBuilder(Message);
			if (IsUpdate)
			{
				stringBuilder.Append(string.Format(ResourceStrings.GetString(739814391), LocalizationResources.AppResources.ProductChangelog, Version, ComponentName));
				stringBuilder.AppendLine(ResourceStrings.GetString(739814327));
			}
			else
			{
				stringBuilder.Append(string.Format(ResourceStrings.GetString(739814209), LocalizationResources.AppResources.ProductChangelog, Version, ComponentName));
				stringBuilder.AppendLine(ResourceStrings.GetString(739814147));
			}
			if (!ShellApplication.Messages.Confirm(IsUpdate ? ResourceStrings.GetString(739814205) : ResourceStrings.GetString(739814346), stringBuilder.ToString(), IsUpdate ? MessageBoxImage.Asterisk : MessageBoxImage.Exclamation))
			{
				return;
			}
			DownloadWindow downloadWindow = new DownloadWindow(Update.URL, Version.ToString());
			downloadWindow.ShowDialog();
			// Only a successful download is launched. If starting it throws, the error is logged
			// and shown and the application keeps running, as it also does when Process.Start
			// returns null.
			if (downloadWindow.IsSucceeded())
			{
				Process process = null;
				try
				{
					process = Process.Start(downloadWindow.GetTempFilePath());
				}
				catch (Exception ex)
				{
					Logger.Error(ResourceStrings.GetString(739814100) + downloadWindow.GetTempFilePath() + ResourceStrings.GetString(739814140) + ex.Message);
					ShellApplication.Messages.ShowMessage(ex.Message, MessageBoxImage.Hand);
				}
				if (process != null)
				{
					Application.Current.Shutdown();
				}
			}
		}
	}

	private readonly ComponentHost componentHost;

	public UpdateChecker(ComponentHost componentHost)
	{
		this.componentHost = componentHost;
	}

	public void BeginDownload(ReleaseChannel channel, bool mandatory)
	{
		DownloadJob job = new DownloadJob();
		job.Item = channel;
		job.Owner = this;
		job.Mandatory = mandatory;
		job.Caption = ResourceStrings.GetString(739814123);
		// The job runs on a task-pool thread, so BeginDownload returns at once.
		Task.Factory.StartNew(job.Run);
	}

	private static string FormatVersion(Version version)
	{
		// Parts equal to -1 are left out, and a revision of 0 is also dropped; for new Version(2,
		// 1) only the major and minor parts are formatted.
		string text = ((version.Major != -1) ? string.Format(ResourceStrings.GetString(739814025), version.Major) : string.Empty);
		string text2 = ((version.Minor != -1) ? string.Format(ResourceStrings.GetString(739814076), version.Minor) : string.Empty);
		string text3 = ((version.Build != -1) ? string.Format(ResourceStrings.GetString(739813971), version.Build) : string.Empty);
		string text4 = ((version.Revision != -1 && version.Revision != 0) ? string.Format(ResourceStrings.GetString(739813958), version.Revision) : string.Empty);
		return text + text2 + text3 + text4;
	}

	private void ShowUpdatePrompt(ControlCenter.APIClient.ComponentUpdate update, string componentName, bool isUpdate)
	{
		UpdatePromptState state = new UpdatePromptState();
		state.IsUpdate = isUpdate;
		state.ComponentName = componentName;
		state.Update = update;
		// Without a download URL, no prompt is shown at all.
		if (string.IsNullOrEmpty(state.Update.URL))
		{
			return;
		}
		state.Version = new VersionDisplay(state.Update.Version);
		if (state.IsUpdate)
		{
			state.Message = string.Format(ResourceStrings.GetString(739814008), state.Version, state.ComponentName);
		}
		else
		{
			state.Message = string.Format(ResourceStrings.GetString(739813942), state.Version, state.ComponentName);
		}
		if (!HasAdminRights())
		{
			if (state.IsUpdate)
			{
				state.Message += ResourceStrings.GetString(739814909);
			}
			else
			{
				state.Message += ResourceStrings.GetString(739814827);
			}
			ShellApplication.Messages.ShowMessage(state.Message, MessageBoxImage.Asterisk);
			return;
		}
		// Dispatched so that the confirmation and download windows are created on the UI thread.
		AppDispatcher.GetDispatcher().BeginInvoke(new Action(state.ShowChangelog), Array.Empty<object>());
	}

	private bool HasAdminRights()
	{
		try
		{
			// Windows version 6 and later use the elevation check and earlier versions the
			// administrator check; any exception is logged and counts as having no rights.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				return OsChecker.IsElevated();
			}
			return OsChecker.IsAdministrator();
		}
		catch (Exception ex)
		{
			Logger.Error(ResourceStrings.GetString(739814679) + ex.Message);
			return false;
		}
	}
}
