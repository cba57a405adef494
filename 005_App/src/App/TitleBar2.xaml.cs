using System;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// Interaction logic for TitleBar2.xaml
    /// </summary>
    internal sealed partial class TitleBar2 : UserControl
    {
        public event EventHandler MaximizeRequested;
        public event EventHandler MinimizeRequested;
        public event EventHandler CloseRequested;

        private bool endDetectMaximize;

        public TitleBar2()
        {
            this.InitializeComponent();

            // Hide the restore button and the popup by default
            this.restoreButton.Visibility = Visibility.Collapsed;
            this.popupPanel.Visibility = Visibility.Collapsed;
        }

        private void ToolButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow mw = (MainWindow)Window.GetWindow(this);

            if (e.ClickCount == 2)
            {
                mw.MaximizeApp();
            }
            else
            {
                this.endDetectMaximize = true;
            }
        }

        private void ToolButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.endDetectMaximize = false;

            System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
            System.Windows.Forms.Screen ss = System.Windows.Forms.Screen.FromPoint(p);
            if (p.Y == ss.Bounds.Top)
            {
                MainWindow mw = (MainWindow)Window.GetWindow(this);
                mw.UnmaximizeApp(ss);
            }
        }

        private void ToolButton_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.endDetectMaximize)
            {
                this.endDetectMaximize = false;
                MainWindow mw = (MainWindow)Window.GetWindow(this);
                if (mw.MainWindowState == WindowState.Maximized)
                {
                    mw.RestoreAtPoint(System.Windows.Forms.Cursor.Position);
                }

                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    mw.DragMove();
                }
            }
        }

        private void ButtonMin_Click(object sender, RoutedEventArgs e)
        {
            if (this.MinimizeRequested != null)
            {
                this.MinimizeRequested.Invoke(this, EventArgs.Empty);
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseRequested != null)
            {
                this.CloseRequested.Invoke(this, EventArgs.Empty);
            }
        }

        private void ButtonMax_Click(object sender, RoutedEventArgs e)
        {
            if (this.MaximizeRequested != null)
            {
                this.MaximizeRequested.Invoke(this, EventArgs.Empty);
            }
        }

        private void addQuickCommandButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.popupPanel.Visibility == Visibility.Visible)
            {
                this.popupPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.popupPanel.Visibility = Visibility.Visible;
            }
        }
    }
}
