/*
 * Hosts a toolbar whose chat header row starts collapsed and expands to 48 pixels after the
 * pointer rests on the hover label for 400 ms; leaving earlier stops the timer, so nothing
 * expands. On closing, it restores the main window's remote desktop control and shows the main
 * window again.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace App
{
    /// <summary>
    /// ExpandingPanelWindow.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class ExpandingPanelWindow : Window
    {
        private Timer hoverTimer = new Timer();

        public ExpandingPanelWindow()
        {
            hoverTimer.Elapsed += HoverTimer_Elapsed;
            hoverTimer.Interval = 400;
            // With AutoReset off, each Start produces at most one Elapsed.
            hoverTimer.AutoReset = false;

            InitializeComponent();

            Toolbar.Chat.HeaderRow.Tag = this;
            Toolbar.Chat.HeaderRow.Height = new GridLength(0);
            Toolbar.Chat.Margin = new Thickness(0, 0, 0, 0);
            Toolbar.Panel.Margin = new Thickness(0, 12, 23, 12);
            Toolbar.Splitter.Margin = new Thickness(23, 0, 23, 0);
        }

        private void HoverLabel_MouseEnter(object sender, MouseEventArgs e)
        {
            hoverTimer.Start();
        }

        private void HoverLabel_MouseLeave(object sender, MouseEventArgs e)
        {
            hoverTimer.Stop();
        }

        private void HoverTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the row height is changed through the
            // toolbar's dispatcher.
            Toolbar.Dispatcher.Invoke(new Action(ExpandHeader));
        }

        private void ExpandHeader()
        {
            Toolbar.Chat.HeaderRow.Height = new GridLength(48);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ShellApplication.CurrentMainWindow.CtlRemoteDesktop.Restore();
            ShellApplication.CurrentMainWindow.Show();
        }
    }
}
