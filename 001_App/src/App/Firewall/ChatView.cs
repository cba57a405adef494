namespace App.Firewall
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    internal sealed class ChatView : UserControl, IComponentConnector
    {
        private ChatDevice device;

        public ReceivedHandler MessageReceived;

        public ClosedHandler CloseRequested;

        public TextSubmittedHandler TextSubmitted;

        internal Button SendButton;

        internal ListBox HistoryList;

        internal TextBlock StatusText;

        internal ScrollViewer MessageScroller;

        internal TextBox MessageLog;

        internal TextBox InputBox;

        private bool contentLoaded;

        /// <summary>
        /// Gets or sets the device that this control represents.
        /// </summary>
        public ChatDevice Device
        {
            get
            {
                return device;
            }

            set
            {
                device = value;
                if (device != null)
                {
                    device.clc += new DeviceMessageHandler((string source, string message) =>
                    {
                        MessageDispatch dispatch = new MessageDispatch();
                        dispatch.Owner = this;
                        dispatch.Source = source;
                        dispatch.Message = message;
                        MessageLog.Dispatcher.BeginInvoke(new Action(dispatch.Deliver), new object[0]);
                    });
                }
            }
        }

        /// <summary>
        /// Appends the given message to the log display.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public void AppendMessage(string message)
        {
            string text = MainApplication.Manager.UserName + Resources2.ehy(884113963);
            MessageLog.AppendText(text + Resources2.ehy(884117143) + message + Resources2.ehy(884125315));
            MessageScroller.ScrollToEnd();
            InputBox.Text = string.Empty;
        }

        /// <summary>
        /// Handles the Click event of the close buttons.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs"/> instance containing the event data.
        /// </param>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            CloseRequested?.Invoke();
        }

        public ChatView(bool compact)
        {
            InitializeComponent();
            SendButton.Visibility = (compact ? Visibility.Collapsed : Visibility.Visible);
            StatusText.Visibility = (compact ? Visibility.Collapsed : Visibility.Visible);
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Uri resourceLocator = new Uri(Resources2.ehy(884132891), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    SendButton = (Button)target;
                    SendButton.Click += OnCloseClick;
                    return;
                case 2:
                    HistoryList = (ListBox)target;
                    return;
                case 3:
                    StatusText = (TextBlock)target;
                    return;
                case 4:
                    ((Button)target).Click += OnCloseClick;
                    return;
                case 5:
                    MessageScroller = (ScrollViewer)target;
                    return;
                case 6:
                    MessageLog = (TextBox)target;
                    return;
                case 7:
                    InputBox = (TextBox)target;
                    InputBox.KeyDown += delegate(object sender, KeyEventArgs e)
                    {
                        if (e.Key == Key.Return)
                        {
                            ChatMessage chatMessage = default(ChatMessage);
                            chatMessage.iym = InputBox.Text;
                            device.crp(MessageKind.Chat, chatMessage, SendOptions.None);
                            TextSubmittedHandler textSubmitted = TextSubmitted;
                            textSubmitted?.Invoke(chatMessage.iym);
                            AppendMessage(InputBox.Text);
                        }
                    };
                    return;
                default:
                    contentLoaded = true;
                    return;
            }
        }

        private sealed class MessageDispatch
        {
            public string Source;

            public string Message;

            public ChatView Owner;

            internal void Deliver()
            {
                string text = Source;
                if (Owner.device.cmk < 1015u)
                {
                    text = Owner.device.DeviceName + (string.IsNullOrWhiteSpace(Source) ? string.Empty : Resources2.ehy(884132905) + Source + Resources2.ehy(884118496));
                }
                Owner.MessageLog.AppendText(text + Resources2.ehy(884132880) + Message + Resources2.ehy(884125315));
                Owner.MessageScroller.ScrollToEnd();
                Owner.MessageReceived?.Invoke();
            }
        }

        internal delegate void ReceivedHandler();
        internal delegate void ClosedHandler();
        internal delegate void TextSubmittedHandler(string p0);
    }

}
