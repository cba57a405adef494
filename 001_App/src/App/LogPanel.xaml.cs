using System;
using System.Windows;
using System.Windows.Controls;
using ControlCenterResources.Languages; using System.IO;
using System.Windows.Threading;
using System.Diagnostics;

namespace App {
	/// <summary>
	/// Interaction logic for LogPanel.xaml
	/// </summary>
	internal sealed partial class LogPanel : UserControl {
		private int lineCount;
		/// <summary>
		/// Each buffer holds the lines from the point where it was last cleared, so the view is
		/// never reset to empty.
		/// </summary>
		private string[] logBuffers = new string[6];
		private int currentBuffer;

		public LogPanel() {
			InitializeComponent();

			ErrorReporter.hmu = OnLogLine;
		}

		private void OnLogLine(string line) {
			LogBox.Dispatcher.BeginInvoke((Action)(() => {
				lineCount++;

				for (int index = 0; index < logBuffers.Length; index++) {
					logBuffers[index] += line + Environment.NewLine;
				}

				// With 6 buffers this rotates every 250 lines; the buffer shown next keeps 1250 to
				// 1500 lines, which bounds the text.
				if (lineCount % (1500 / logBuffers.Length) == 0) {
					lineCount = 0;

					logBuffers[currentBuffer] = string.Empty;
					currentBuffer = (currentBuffer + 1) % logBuffers.Length;

					LogBox.Text = logBuffers[currentBuffer];
				} else {
					LogBox.AppendText(line + Environment.NewLine);
				}				

				LogBox.ScrollToEnd();
				// On empty text this is set to -1.
				LogBox.CaretIndex = LogBox.Text.Length - 1;
			}));
		}

		private void OnClearClick(object sender, RoutedEventArgs e) {
			LogBox.Text = string.Empty;
			lineCount = 0;
			currentBuffer = 0;

			for (int index = 0; index < logBuffers.Length; index++) {
				logBuffers[index] = string.Empty;
			}
		}

		private void OnOpenLogFolderClick(object sender, RoutedEventArgs e) {
			string folder = ErrorReporter.hmq;

			if (Directory.Exists(folder)) {
				// Opens the folder in the shell, and only when it exists.
				Process.Start(folder);
			}
		}
	}
}
