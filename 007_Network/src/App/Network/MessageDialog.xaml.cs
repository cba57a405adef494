using System.Windows;
using System.Windows.Controls;

namespace App.Network
{
    internal sealed partial class MessageDialog : Window
    {
        internal MessageDialog(string message, bool showOkButton)
            : this(string.Empty, message, showOkButton)
        {
        }

        internal MessageDialog(string caption, string message, bool showOkButton)
            : this(caption, message, DialogButtons.OK, showOkButton)
        {
        }

        internal MessageDialog(string caption, string message, DialogButtons buttons, bool showOkButton)
            : this(caption, message, buttons, MessageBoxImage.None, showOkButton)
        {
        }

        internal MessageDialog(string caption, string message, DialogButtons buttons, MessageBoxImage icon, bool showOkButton = false)
        {
            InitializeComponent();
            okButton.Visibility = ((showOkButton) ? Visibility.Visible : Visibility.Hidden);
            messageText.Text = message;
            SetCaption(caption);
            SetButtons(buttons);
            SetIcon(icon);
        }

        internal MessageDialog(string caption, string message, DialogButtons buttons, DialogStyle style, bool showOkButton = false)
        {
            InitializeComponent();
            okButton.Visibility = ((showOkButton) ? Visibility.Visible : Visibility.Hidden);
            messageText.Text = message;
            SetCaption(caption);
            SetButtons(buttons);
            SetIcon(style);
        }

        internal string GetCaption()
        {
            return titleText.Text;
        }

        internal void SetCaption(string caption)
        {
            titleText.Text = caption;
        }

        public MessageBoxResult GetResult()
        {
            return result;
        }

        public void SetResult(MessageBoxResult value)
        {
            result = value;
        }

        public DialogResultCode GetDialogResult()
        {
            return dialogResult;
        }

        public DialogResultCode GetResultCode() => GetDialogResult();

        // The three buttons of a layout, by the names MessageDialogs gives them (the first answers Yes, the
        // second No, the third Cancel).
        internal Button OkButton => yesButton;

        internal Button OtherButton => noButton;

        internal Button CancelButton => cancelButton;

        public void SetDialogResult(DialogResultCode value)
        {
            dialogResult = value;
        }

        private void SetButtons(DialogButtons buttons)
        {
            switch (buttons)
            {
            case DialogButtons.OK:
                yesButton.Visibility = Visibility.Visible;
                return;
            case DialogButtons.OKCancel:
            case DialogButtons.YesNo:
                yesButton.Visibility = Visibility.Visible;
                noButton.Visibility = Visibility.Visible;
                return;
            case DialogButtons.YesNoCancel:
                yesButton.Visibility = Visibility.Visible;
                noButton.Visibility = Visibility.Visible;
                cancelButton.Visibility = Visibility.Visible;
                return;
            default:
                yesButton.Visibility = Visibility.Collapsed;
                noButton.Visibility = Visibility.Collapsed;
                cancelButton.Visibility = Visibility.Collapsed;
                return;
            }
        }

        private void SetIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
            case MessageBoxImage.Hand:
                handIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed));
                return;
            case MessageBoxImage.Question:
                questionIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (exclamationIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case MessageBoxImage.Exclamation:
                exclamationIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case MessageBoxImage.Asterisk:
                asteriskIcon.Visibility = Visibility.Visible;
                exclamationIcon.Visibility = (handIcon.Visibility = (questionIcon.Visibility = Visibility.Collapsed));
                return;
            default:
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed)));
                return;
            }
        }

        private void SetIcon(DialogStyle style)
        {
            switch (style)
            {
            case DialogStyle.Information:
                asteriskIcon.Visibility = Visibility.Visible;
                exclamationIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.Question:
                questionIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (exclamationIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.Warning:
                exclamationIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.Error:
                handIcon.Visibility = Visibility.Visible;
                asteriskIcon.Visibility = (questionIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed));
                return;
            case DialogStyle.None:
            default:
                asteriskIcon.Visibility = (questionIcon.Visibility = (handIcon.Visibility = (exclamationIcon.Visibility = Visibility.Collapsed)));
                return;
            }
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult(DialogResultCode.No);
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult(DialogResultCode.Cancel);
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult(DialogResultCode.OK);
            Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult(DialogResultCode.Yes);
            Close();
        }

        private MessageBoxResult result;

        private DialogResultCode dialogResult;
    }
}
