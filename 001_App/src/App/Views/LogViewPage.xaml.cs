/*
 * Shows log lines in a text box while capping how much text it keeps, and offers buttons to clear
 * the view and open the log folder. Each line is appended to all six string buffers. Every 250
 * lines, the shown buffer is emptied and the next one, which still holds older lines, replaces the
 * box text.
 */
namespace App.Views
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;

    internal sealed partial class LogViewPage : System.Windows.Controls.UserControl
    {
        private string[] logBuffers = new string[6];
        private int lineCount = 0;
        private int currentBuffer = 0;

        public LogViewPage() {
            this.InitializeComponent();
            // Insert code required on object creation below this point.
            AppLog.deu = new AppLog.LogWriter((string line) => {
                // BeginInvoke queues each line on the text box's dispatcher, so the buffers and
                // the box are only changed on the UI thread, in order.
                this.logBox.Dispatcher.BeginInvoke(new Action(delegate() {
                    lineCount++;

                    // Lisätään rivi kaikkiin listoihin
                    for (int i = 0; i < this.logBuffers.Length; i++)
                        logBuffers[i] += line + Environment.NewLine;

                    // Joka (1500 / listojen määrä) rivin jälkeen
                    // tyhjennetään nykyinen lista ja siirrytään seuraavaan
                    if (lineCount % (1500 / logBuffers.Length) == 0) {
                        lineCount = 0;
                        this.logBuffers[this.currentBuffer] = string.Empty;
                        this.currentBuffer = (this.currentBuffer + 1) % this.logBuffers.Length;
                        this.logBox.Text = this.logBuffers[this.currentBuffer];
                    } else
                        this.logBox.AppendText(line + Environment.NewLine);

                    this.logBox.ScrollToEnd();
                    this.logBox.CaretIndex = this.logBox.Text.Length - 1;
                }));
            });
        }

        /// <summary>
        /// Resets the counters as well as the buffers so that the rotation restarts from buffer 0
        /// with nothing kept.
        /// </summary>
        private void ClearLog_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.logBox.Text = string.Empty;
            lineCount = 0;
            currentBuffer = 0;
            for (int i = 0; i < this.logBuffers.Length; i++)
                logBuffers[i] = string.Empty;
        }

        private void OpenLogFolder_Click(object sender, System.Windows.RoutedEventArgs e) {
            string _logsDir = AppLog.deq;
            // Process.Start on a directory path opens it in the shell. It is skipped when the
            // folder is missing.
            if (Directory.Exists(_logsDir))
                Process.Start(_logsDir);
        }
    }
}
