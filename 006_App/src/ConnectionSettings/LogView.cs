/*
 * Shows the log lines handed to Logger.LogWritten in a text box, and keeps the text from growing
 * without limit by rotating six string buffers. Each new line is passed to the UI thread and
 * appended to all six buffers. Every 250th line (1500 / 6), the current buffer is emptied, the
 * next buffer becomes current, and its text replaces the box's contents. Once rotation is under
 * way, a buffer that becomes current was cleared five rotations earlier, so the box restarts at
 * 1250 lines and grows to 1499. The clear button resets the box and every buffer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ConnectionSettings
{
    internal sealed partial class LogView : UserControl
    {
        int linesInChunk = 0;
        int currentChunk = 0;

        string[] chunks = new string[6];

        public LogView()
        {
            InitializeComponent();
            // The assignment replaces any handler already set, so only the most recently
            // constructed view receives lines.
            Logger.LogWritten = AppendLine;
        }

        /// <summary>
        /// Appends a new line to the content of the TextBox asynchronously
        /// and ensures the new content scrolled to the end
        /// </summary>
        private void AppendLine(string newLine)
        {
            // BeginInvoke queues the update, so callers on any thread return at once and the
            // buffer state is only touched on the UI thread.
            LogBox.Dispatcher
                .BeginInvoke(new Action(() =>
                {
                    ++linesInChunk;
                    for (int index = 0;
                        index < chunks.Length;
                        ++index)
                    {
                        chunks[index] = chunks[index] + newLine + Environment.NewLine;
                    }

                    if (linesInChunk
                        % (1500 / chunks.Length) == 0)
                    {
                        linesInChunk =
                            0;
                        chunks[currentChunk] =
                            string.Empty;
                        currentChunk =
                            (currentChunk + 1)
                            % chunks.Length;
                        LogBox.Text =
                            chunks[currentChunk];
                    }
                    else
                        LogBox
                            .AppendText(newLine + Environment.NewLine);
                    LogBox.ScrollToEnd();
                    LogBox.CaretIndex = LogBox.Text.Length - 1;
                }));
        }

        private void ClearButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            LogBox.Text = string.Empty;
            linesInChunk = 0;
            currentChunk = 0;
            for (int index = 0; index < chunks.Length; ++index)
                chunks[index] = string.Empty;
        }

        private void OpenLogFolderButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            string logFileLocation = Logger.LogDirectory;
            // Nothing is opened while the log directory does not exist.
            if (!Directory.Exists(logFileLocation))
                return;
            Process.Start(logFileLocation);
        }
    }
}
