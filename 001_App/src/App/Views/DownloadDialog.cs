using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
	internal sealed class DownloadDialog : ModernDialog, IComponentConnector
	{
		private bool succeeded;

		private string filepath;

		private WebClient wc;

		private string url;

		private string filename;

		internal ProgressBar progressBar;

		private bool _contentLoaded;

		public DownloadDialog(string url, string filename)
		{
			this.InitializeComponent();
			this.url = url;
			this.filename = filename;
			try
			{
				this.filepath = Path.Combine(Path.GetTempPath(), StringTable.GetString(739791612));
				if (File.Exists(this.filepath))
				{
					try
					{
						File.Delete(this.filepath);
					}
					catch
					{
						this.filepath = Path.GetTempFileName();
						this.filepath = this.filepath + StringTable.GetString(739776112);
					}
				}
				this.wc = new WebClient();
				this.wc.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
				{
					if (e.Cancelled)
					{
						Logger.Info(string.Format(StringTable.GetString(739791451), this.filename, this.url));
					}
					if (e.Error != null)
					{
						Logger.Error(string.Format(StringTable.GetString(739791460), new object[]
						{
							this.filename,
							this.url,
							e.Error.Message
						}));
					}
					this.SetSucceeded(!e.Cancelled && e.Error == null);
					base.Close();
				};
				this.wc.DownloadProgressChanged += this.OnDownloadProgressChanged;
				this.wc.DownloadFileAsync(new Uri(url), this.filepath);
			}
			catch (Exception ex)
			{
				Logger.Error(string.Format(StringTable.GetString(739791491), new object[]
				{
					filename,
					url,
					ex.Message
				}));
				this.SetSucceeded(false);
				base.Loaded += delegate(object sender, RoutedEventArgs e)
				{
					base.Close();
				};
			}
		}

		public bool IsSucceeded()
		{
			return this.succeeded;
		}

		public void SetSucceeded(bool value)
		{
			this.succeeded = value;
		}

		public string GetTempFilePath()
		{
			return this.filepath;
		}

		public void SetTempFilePath(string value)
		{
			this.filepath = value;
		}

		protected override void OnClosed(EventArgs e)
		{
			this.wc.CancelAsync();
		}

		private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			this.progressBar.Value = (double)e.ProgressPercentage;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri uri = new Uri(StringTable.GetString(739791419), UriKind.Relative);
			Application.LoadComponent(this, uri);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId != 1)
			{
				this._contentLoaded = true;
				return;
			}
			this.progressBar = (ProgressBar)target;
		}
	}
}
