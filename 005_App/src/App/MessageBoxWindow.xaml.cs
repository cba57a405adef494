/*
 * Custom message box: a constructor fills the caption and message, shows a chosen number of
 * buttons and at most one icon, and shows or hides a close button. Each button click stores which
 * position was pressed as a DialogChoice and closes the window, so the caller reads GetOutcome
 * after the window closes; the close button records DialogChoice.None. A separate MessageBoxResult
 * field is only written through SetResult. The two constructor overloads differ only in whether
 * the icon comes as a WPF MessageBoxImage or a DialogKind.
 */
using System.Windows;

namespace App
{
    /// <summary>
    /// MessageBoxWindow.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class MessageBoxWindow : Window
    {
        MessageBoxResult _result;
        /// <summary>
        /// Keeps the enum's zero value if the window closes without any of the four click handlers
        /// running.
        /// </summary>
        DialogChoice _dialogResult;

        internal MessageBoxWindow(string title, string text, ButtonLayout button, MessageBoxImage icon, bool isCheckMsg = false)
        {
            InitializeComponent();

            // Hidden, unlike Collapsed, still reserves the close button's space in the layout.
            CloseButton.Visibility = isCheckMsg ? Visibility.Visible : Visibility.Hidden;

            MessageText.Text = text;
            SetCaption(title);
            // Resolves to the ButtonLayout overload, since the parameter type is ButtonLayout.
            Button(button);
            // Resolves to the MessageBoxImage overload of Icon.
            Icon(icon);
        }

        internal MessageBoxWindow(string title, string text, ButtonLayout button, DialogKind icon, bool isCheckMsg = false)
        {
            InitializeComponent();

            CloseButton.Visibility = isCheckMsg ? Visibility.Visible : Visibility.Hidden;

            MessageText.Text = text;
            SetCaption(title);
            Button(button);
            // Here the DialogKind overload of Icon is chosen.
            Icon(icon);
        }


        internal string GetCaption()
        {
            return CaptionText.Text;
        }

        internal void SetCaption(string text)
        {
            CaptionText.Text = text;
        }

        public MessageBoxResult GetResult()
        {
            return _result;
        }

        public void SetResult(MessageBoxResult result)
        {
            _result = result;
        }

        public DialogChoice GetOutcome()
        {
            return _dialogResult;
        }

        public void SetOutcome(DialogChoice result)
        {
            _dialogResult = result;
        }

        /// <summary>
        /// Maps a WPF button set to visible buttons: OK shows one, OKCancel and YesNo show two,
        /// YesNoCancel shows three; any other value leaves the visibilities as they were.
        /// </summary>
        private void Button(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    FirstButton.Visibility = Visibility.Visible;
                    SecondButton.Visibility = ThirdButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    FirstButton.Visibility = SecondButton.Visibility = Visibility.Visible;
                    ThirdButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    FirstButton.Visibility = SecondButton.Visibility = Visibility.Visible;
                    ThirdButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    FirstButton.Visibility = SecondButton.Visibility = ThirdButton.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// For One and Two this only sets buttons to Visible, so buttons beyond the count keep
        /// whatever visibility they already had; only an unlisted value collapses all three. For
        /// example, Two makes the first and second visible and leaves the third untouched.
        /// </summary>
        private void Button(ButtonLayout button)
        {
            switch (button)
            {
                case ButtonLayout.One:
                    FirstButton.Visibility = Visibility.Visible;
                    break;
                case ButtonLayout.Two:
                    FirstButton.Visibility = SecondButton.Visibility = Visibility.Visible;
                    break;
                case ButtonLayout.Three:
                    FirstButton.Visibility = SecondButton.Visibility = ThirdButton.Visibility = Visibility.Visible;
                    break;
                default:
                    FirstButton.Visibility = SecondButton.Visibility = ThirdButton.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Shows exactly one of four icon elements per known kind and collapses the other three;
        /// None or an unlisted value collapses all four. Warning maps to the exclamation icon,
        /// Error to the hand and Information to the asterisk.
        /// </summary>
        private void Icon(DialogKind icon)
        {
            switch (icon)
            {
                case DialogKind.Warning:
                    ExclamationIcon.Visibility = Visibility.Visible;
                    AsteriskIcon.Visibility = QuestionIcon.Visibility = HandIcon.Visibility = Visibility.Collapsed;
                    break;
                case DialogKind.Error:
                    HandIcon.Visibility = Visibility.Visible;
                    AsteriskIcon.Visibility = QuestionIcon.Visibility = ExclamationIcon.Visibility = Visibility.Collapsed;
                    break;
                case DialogKind.Information:
                    AsteriskIcon.Visibility = Visibility.Visible;
                    ExclamationIcon.Visibility = QuestionIcon.Visibility = HandIcon.Visibility = Visibility.Collapsed;
                    break;
                case DialogKind.Question:
                    QuestionIcon.Visibility = Visibility.Visible;
                    AsteriskIcon.Visibility = ExclamationIcon.Visibility = HandIcon.Visibility = Visibility.Collapsed;
                    break;
                case DialogKind.None:
                default:
                    AsteriskIcon.Visibility = QuestionIcon.Visibility = HandIcon.Visibility = ExclamationIcon.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Applies the same one-visible rule to WPF MessageBoxImage; values that share a number
        /// with these members, such as Warning with Exclamation, land in the same case.
        /// </summary>
        private void Icon(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Exclamation:
                    ExclamationIcon.Visibility = Visibility.Visible;
                    AsteriskIcon.Visibility = QuestionIcon.Visibility = HandIcon.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxImage.Hand:
                    HandIcon.Visibility = Visibility.Visible;
                    AsteriskIcon.Visibility = QuestionIcon.Visibility = ExclamationIcon.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxImage.Asterisk:
                    AsteriskIcon.Visibility = Visibility.Visible;
                    ExclamationIcon.Visibility = QuestionIcon.Visibility = HandIcon.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxImage.Question:
                    QuestionIcon.Visibility = Visibility.Visible;
                    AsteriskIcon.Visibility = ExclamationIcon.Visibility = HandIcon.Visibility = Visibility.Collapsed;
                    break;
                default:
                    AsteriskIcon.Visibility = QuestionIcon.Visibility = HandIcon.Visibility = ExclamationIcon.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void FirstButton_Click(object sender, RoutedEventArgs e)
        {
            // The choice is stored before Close, so it is already set when the caller reads
            // GetOutcome.
            _dialogResult = DialogChoice.First;

            Close();
        }

        private void SecondButton_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = DialogChoice.Second;

            Close();
        }

        private void ThirdButton_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = DialogChoice.Third;

            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Dismissing through the close button reports None, distinct from any of the three
            // button positions.
            _dialogResult = DialogChoice.None;

            Close();
        }
    }
}
