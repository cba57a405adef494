/*
 * Mouse move, left-button down and left-button up on the preview image are turned from image
 * coordinates into screen coordinates through the view model's ScreenResolution, then sent to its
 * phmiClient as integers. Resizing the scroller pushes its rendered size into the view model's
 * container width and height. Arriving on the page calls UpdateConnectionPoll, and leaving it
 * calls ResetIdleTimer. Every handler casts DataContext to ScreenViewModel, so a ScreenViewModel
 * must be set as the data context before any event fires.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
    /// <summary>
    /// The panel (PHMI) screen page of the device window, served at the panel app link: the screen the
    /// session's capture client receives, and the mouse on it forwarded to the panel.
    /// </summary>
    internal sealed partial class ScreenPreviewPage : UserControl, IContent
    {
        public ScreenPreviewPage()
        {
            InitializeComponent();
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            // The point is taken relative to PreviewImage, not the page, so scroller offsets and
            // margins are already excluded.
            Point position = e.GetPosition(PreviewImage);
            ScaleToScreen(ref position);
            // The int casts drop the fraction, so 99.7 becomes 99 rather than rounding to 100.
            viewModel.phmiClient.SendMouseMove((int)position.X, (int)position.Y);
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            Point position = e.GetPosition(PreviewImage);
            ScaleToScreen(ref position);
            viewModel.phmiClient.SendMouseDown((int)position.X, (int)position.Y);
        }

        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            Point position = e.GetPosition(PreviewImage);
            ScaleToScreen(ref position);
            viewModel.phmiClient.SendMouseUp((int)position.X, (int)position.Y);
        }

        private void ScaleToScreen(ref Point position)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            // ActualWidth and ActualHeight give the image's current rendered size, so the same
            // point still lands on the same screen pixel after the image is resized.
            position = viewModel.ScreenResolution.ToScreen(position, PreviewImage.ActualWidth, PreviewImage.ActualHeight);
        }

        private void OnPreviewScrollerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            // This reads the scroller's rendered size rather than e.NewSize, which gives the same
            // dimensions for this handler's sender.
            viewModel.ScreenContainerWidth = PreviewScroller.ActualWidth;
            viewModel.ScreenContainerHeight = PreviewScroller.ActualHeight;
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            ((ScreenViewModel)base.DataContext).UpdateConnectionPoll();
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            ((ScreenViewModel)base.DataContext).ResetIdleTimer();
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }
    }
}
