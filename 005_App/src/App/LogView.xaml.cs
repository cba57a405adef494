using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    internal sealed partial class LogView : UserControl
    {
        private DeviceModel currentItem;

        private int lineCount;

        private int bufferIndex;

        private string[] buffers;

        public LogView()
        {
            buffers = new string[6];
            InitializeComponent();
            Logger.messageCallback = OnLogMessage;
        }

        internal DeviceModel GetCurrentItem()
        {
            return currentItem;
        }

        internal void SetCurrentItem(DeviceModel profilePasswordHolders)
        {
            currentItem = profilePasswordHolders;
            DataContext = currentItem;
        }

        private void OnLogMessage(string message)
        {
            LogUpdater updater = new LogUpdater();
            updater.owner = this;
            updater.line = message;
            logBox.Dispatcher.BeginInvoke(new Action(updater.Apply));
        }

        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            logBox.Text = string.Empty;
            lineCount = 0;
            bufferIndex = 0;
            for (int i = 0; i < buffers.Length; i++)
            {
                string[] array = buffers;
                int num = i;
                array[num] = string.Empty;
            }
        }

        private void OnOpenFolderClick(object sender, RoutedEventArgs e)
        {
            string logDirectory = Logger.logDirectory;
            if (!Directory.Exists(logDirectory))
            {
                return;
            }

            Process.Start(logDirectory);
        }

        private sealed class LogUpdater
        {
            public LogView owner;

            public string line;

            internal void Apply()
            {
                owner.lineCount++;
                for (int i = 0; i < owner.buffers.Length; i++)
                {
                    ref string ptr = ref owner.buffers[i];
                    ptr = ptr + line + Environment.NewLine;
                }

                if (owner.lineCount % (1500 / owner.buffers.Length) == 0)
                {
                    owner.lineCount = 0;
                    owner.buffers[owner.bufferIndex] = string.Empty;
                    owner.bufferIndex = (owner.bufferIndex + 1) % owner.buffers.Length;
                    owner.logBox.Text = owner.buffers[owner.bufferIndex];
                }
                else
                {
                    owner.logBox.AppendText(line + Environment.NewLine);
                }

                owner.logBox.ScrollToEnd();
                owner.logBox.CaretIndex = owner.logBox.Text.Length - 1;
            }
        }
    }
}
