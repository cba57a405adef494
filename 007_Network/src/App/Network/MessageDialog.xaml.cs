using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace App.Network
{
    internal sealed class MessageDialog : Window, IComponentConnector
    {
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

        public void SetDialogResult(DialogResultCode value)
        {
            dialogResult = value;
        }

        private void SetButtons(DialogButtons buttons)
        {
            switch (buttons)
            {
            case DialogButtons.Ok:
                yesButton.Visibility = Visibility.Visible;
                return;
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

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Application.LoadComponent(this, new Uri(StringDecoder.eai(-1160711846), UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                buttonPanel = (StackPanel)target;
                return;
            case 2:
                okButton = (Button)target;
                okButton.Click += delegate(object sender, RoutedEventArgs e)
                {
                    SetDialogResult(DialogResultCode.Ok);
                    Close();
                };
                return;
            case 3:
                questionIcon = (Control)target;
                return;
            case 4:
                handIcon = (Control)target;
                return;
            case 5:
                asteriskIcon = (Control)target;
                return;
            case 6:
                exclamationIcon = (Control)target;
                return;
            case 7:
                messageText = (TextBlock)target;
                return;
            case 8:
                titleText = (TextBlock)target;
                return;
            case 9:
                yesButton = (Button)target;
                yesButton.Click += delegate(object sender, RoutedEventArgs e)
                {
                    SetDialogResult(DialogResultCode.Yes);
                    Close();
                };
                return;
            case 10:
                noButton = (Button)target;
                noButton.Click += NoButton_Click;
                return;
            case 11:
                cancelButton = (Button)target;
                cancelButton.Click += CancelButton_Click;
                return;
            }
            contentLoaded = true;
        }

        private MessageBoxResult result;

        private DialogResultCode dialogResult;

        internal StackPanel buttonPanel;

        internal Button okButton;

        internal Control questionIcon;

        internal Control handIcon;

        internal Control asteriskIcon;

        internal Control exclamationIcon;

        internal TextBlock messageText;

        internal TextBlock titleText;

        internal Button yesButton;

        internal Button noButton;

        internal Button cancelButton;

        private bool contentLoaded;
    }
}
