/*
 * Downloads a file into the temp folder while a modal dialog shows its progress, and records
 * whether it finished. The constructor picks the target path, wires WebClient's completion and
 * progress events, and starts the asynchronous download. The completion handler sets the success
 * flag and closes the dialog. Once the dialog has closed, the caller reads IsSucceeded and
 * GetTempFilePath. A setup failure is logged, and the dialog closes itself as soon as it loads,
 * leaving the flag false.
 */
namespace App.Views
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using FirstFloor.ModernUI.Windows.Controls;

    /// <summary>
    /// Lataa tiedoston tempiin ja näyttää latauksen edistymisen.
    /// </summary>
    internal sealed partial class DownloadDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog
    {
        /// <summary>
        /// Stays false unless the completion handler finds neither cancellation nor error.
        /// </summary>
        private bool succeeded;
        private string targetPath;
        private System.Net.WebClient client;
        private string url;
        private string description;

        public DownloadDialog(string address, string name) {
            this.InitializeComponent();
            this.url = address;
            this.description = name;
            try {
                // The default target is a fixed string-table name in the temp folder. A file
                // already at that path is deleted first so that the download starts fresh.
                string tempPath = Path.Combine(Path.GetTempPath(), StringTable.ckx(-1248979720));
                this.SetTargetPath(tempPath);
                if (File.Exists(this.GetTargetPath())) {
                    try {
                        File.Delete(this.GetTargetPath());
                    } catch {
                        // If the delete fails, Path.GetTempFileName creates a new empty file, and
                        // the string-table suffix appended to its name gives a different target
                        // path.
                        this.SetTargetPath(Path.GetTempFileName());
                        this.SetTargetPath(this.GetTargetPath() + StringTable.ckx(-1248928161));
                    }
                }
                this.client = new System.Net.WebClient();
                // Because the download is started from the UI thread, WebClient raises these
                // events through the captured synchronization context, so Close and the progress
                // bar run on that thread.
                this.client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler((object sender, System.ComponentModel.AsyncCompletedEventArgs e) => {
                    if (e.Cancelled) {
                        AppLog.dfa(string.Format(StringTable.ckx(-1248979803), this.description, this.url));
                    }
                    if (e.Error != null) {
                        AppLog.dfc(string.Format(StringTable.ckx(-1248979856), this.description, this.url, e.Error.Message));
                    }
                    this.SetSucceeded(!e.Cancelled && e.Error == null);
                    this.Close();
                });
                this.client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler((object sender, System.Net.DownloadProgressChangedEventArgs e) => {
                    this.progressBar.Value = e.ProgressPercentage;
                });
                // Returns at once. The Uri constructor throws here for a malformed address, which
                // sends control to the catch below.
                this.client.DownloadFileAsync(new System.Uri(address), this.GetTargetPath());
            } catch (System.Exception ex) {
                AppLog.dfc(string.Format(StringTable.ckx(-1248979747), name, address, ex.Message));
                this.SetSucceeded(false);
                // Close is deferred to Loaded so that ShowDialog still opens and then returns at
                // once with the flag false.
                this.Loaded += new System.Windows.RoutedEventHandler((object sender, System.Windows.RoutedEventArgs e) => {
                    this.Close();
                });
            }
        }
        public bool GetSucceeded()
        {
            return this.succeeded;
        }
        public void SetSucceeded(bool value)
        {
            this.succeeded = value;
        }
        /// <summary>Whether the download succeeded and the file it went to, for the update prompt (UpdateChecker).</summary>
        public bool IsSucceeded() => GetSucceeded();
        public string GetTempFilePath() => GetTargetPath();
        public string GetTargetPath()
        {
            return this.targetPath;
        }
        public void SetTargetPath(string value)
        {
            this.targetPath = value;
        }
        protected override void OnClosed(System.EventArgs e) {
            // Closing the dialog early cancels a running download, which then completes with
            // Cancelled set.
            this.client.CancelAsync();
        }
    }
}
