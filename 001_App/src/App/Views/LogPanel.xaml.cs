using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace App.Views {
    /// <summary>
    /// Interaction logic for LogPanel.xaml
    /// </summary>
    internal sealed partial class LogPanel : UserControl
    {
        /// <summary>
        /// Six rolling buffers each collect every line, one starting later than the next. Each time
        /// the frame count reaches 1500 / 6 = 250 lines, the oldest buffer is emptied and the next
        /// one becomes the display, so the box holds roughly 1250 to 1500 lines.
        /// </summary>
        String[] LogCache = new String[6];
        Int32 m_Frame;
        Int32 m_Cache;
        public LogPanel()
        {
            InitializeComponent();
            // Only one sink is kept in the logger, so the last panel created receives all output.
            Logger.fhx = WriteLineConsoleLog;
        }

        private void WriteLineConsoleLog(String WriteThis)
        {
            Action action = delegate
            {
                m_Frame += 1;

                //Strings
                for (int i = 0; i < LogCache.Length; i++)
                {
                    LogCache[i] += WriteThis + Environment.NewLine;
                }

                //Very simple way to pop out old strings, and write new ones
                if (m_Frame % (1500 / LogCache.Length) == 0)
                {
                    m_Frame = 0;
                    LogCache[m_Cache] = String.Empty;
                    m_Cache = (m_Cache + 1) % LogCache.Length;
                    OutputBox.Text = LogCache[m_Cache];
                }
                else
                {
                    OutputBox.AppendText(WriteThis + Environment.NewLine);
                }

                OutputBox.ScrollToEnd();
                // When the text is empty this sets the caret to -1.
                OutputBox.CaretIndex = OutputBox.Text.Length - 1;
            };
            OutputBox.Dispatcher.BeginInvoke(action);
        }

        private void Button_Click(object sender,RoutedEventArgs e)
        {
            OutputBox.Text = String.Empty;
            m_Frame = 0;
            m_Cache = 0;
            for (int i = 0; i < LogCache.Length; i++)
            {
                LogCache[i] = String.Empty;
            }
        }

        private void Button_Click1(object sender,RoutedEventArgs e)
        {
            // The folder opens in the shell only if it exists; otherwise the click does nothing.
            String Path = Logger.fht;
            if (!Directory.Exists(Path))
            {
                return;
            }

            Process.Start(Path);
        }
    }
}
