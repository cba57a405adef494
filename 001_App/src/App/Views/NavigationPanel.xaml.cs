using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace App.Views
{
    /// <summary>
    /// The remote display of a device (DevicePage.RemoteDisplayView, in the docked window and in the
    /// full-screen RemoteDisplayWindow): the device's screen, its page selector, the full-screen buttons,
    /// the chat panel's expand button and the connection indicators. Its DataContext is the device session.
    /// </summary>
    internal sealed partial class NavigationPanel : UserControl
    {
        public NavigationPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised by the expand button: the page opens or closes its chat side panel.
        /// </summary>
        public event Action ExpandButtonPressed;

        /// <summary>
        /// Set while the device window copies the selection from the other view, so that the copy is
        /// not taken for the user's choice.
        /// </summary>
        public bool IsSyncingSelection { get; set; }

        /// <summary>
        /// Keyboard input in the panel goes to the device while its window is in the foreground and the
        /// panel holds the focus (the window's focus timer switches it).
        /// </summary>
        public bool IsCapturingKeyboard { get; private set; }

        /// <summary>
        /// Shows a frame of the device's screen; frames may come from any thread.
        /// </summary>
        public void HandleDisplayUpdate(BitmapSource frame)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => HandleDisplayUpdate(frame)));
                return;
            }
            ScreenImage.Source = frame;
        }

        public void OnWindowBecameActive()
        {
            IsCapturingKeyboard = true;
        }

        public void OnWindowBecameInactive()
        {
            IsCapturingKeyboard = false;
        }

        /// <summary>
        /// Both buttons toggle the device window between docked and full screen.
        /// </summary>
        private void OnFullScreenButtonClick(object sender, RoutedEventArgs e)
        {
            ((DeviceModel)DataContext).DeviceWindow.ToggleRemoteDisplay();
        }

        private void OnExpandButtonClick(object sender, RoutedEventArgs e)
        {
            ExpandButtonPressed?.Invoke();
        }
    }
}
