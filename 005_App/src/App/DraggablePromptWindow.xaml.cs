/*
 * Lets the user type a value and confirm it: OK is enabled only for non-blank text, clicking it
 * sets DialogResult to true, and a left-button press on the window drags it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App
{
    /// <summary>
    /// DraggablePromptWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class DraggablePromptWindow : Window
    {
        public DraggablePromptWindow()
        {
            InitializeComponent();
        }

        private void InputBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            OkButton.IsEnabled = !string.IsNullOrWhiteSpace(InputBox.Text);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // WPF's DragMove requires the left button to be down, so presses of other buttons
                // are ignored.
                DragMove();
            }
        }
    }
}
