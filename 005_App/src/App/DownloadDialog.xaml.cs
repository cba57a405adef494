using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;

namespace App
{
    internal sealed partial class DownloadDialog : Window
    {
        private bool succeeded;

        private bool cancelRequested;

        private string targetPath;

        private readonly WebClient webClient;

        private readonly string downloadUri;

        private readonly string downloadName;

        private bool completed;

        public DownloadDialog(string protocolUri, string protocolName)
        {
            InitializeComponent();
            Title = ShellApplication.AppTitle + StringResolver.fgm(1213851913);
            downloadUri = protocolUri;
            downloadName = protocolName;
            try
            {
                SetTargetPath(Path.Combine(Path.GetTempPath(), StringResolver.fgm(1213851958)));
                if (File.Exists(GetTargetPath()))
                {
                    try
                    {
                        File.Delete(GetTargetPath());
                    }
                    catch
                    {
                        SetTargetPath(Path.GetTempFileName());
                        SetTargetPath(GetTargetPath() + StringResolver.fgm(1213844289));
                    }
                }

                webClient = new WebClient();
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler((sender, e) =>
                {
                    if (e.Cancelled)
                    {
                        Logger.LogInfo(string.Format(StringResolver.fgm(1213852003), downloadName, downloadUri));
                    }

                    if (e.Error != null)
                    {
                        Logger.LogError(string.Format(StringResolver.fgm(1213851318), downloadName, downloadUri, e.Error.Message));
                    }

                    SetSucceeded(!e.Cancelled && e.Error == null);
                    completed = true;
                    Close();
                });
                webClient.DownloadProgressChanged += OnDownloadProgressChanged;
                webClient.DownloadFileAsync(new Uri(protocolUri), GetTargetPath());
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format(StringResolver.fgm(1213851995), protocolName, protocolUri, ex.Message));
                SetSucceeded(false);
                Loaded += (sender, e) => Close();
            }
        }

        public bool GetSucceeded()
        {
            return succeeded;
        }

        public void SetSucceeded(bool val)
        {
            succeeded = val;
        }

        public bool IsCancelRequested()
        {
            return cancelRequested;
        }

        public void SetCancelRequested(bool val)
        {
            cancelRequested = val;
        }

        public string GetTargetPath()
        {
            return targetPath;
        }

        public void SetTargetPath(string val)
        {
            targetPath = val;
        }

        protected override void OnClosed(EventArgs args)
        {
            webClient.CancelAsync();
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            progressBar.Value = (double) args.ProgressPercentage;
        }

        private void OnWindowClosing(object sender, CancelEventArgs args)
        {
            args.Cancel = false;
            if (!completed)
            {
                SetCancelRequested(true);
            }
        }
    }
}
