using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views {
    /// <summary>
    /// Interaction logic for ChatPanel.xaml
    /// </summary>
    internal sealed partial class ChatPanel : UserControl
    {
        private DeviceModel m_Device;
        public MessageSentHandler MessageSent;
        public ButtonClickedHandler ButtonClicked;
        public MessageSubmittedHandler MessageSubmitted;
        /// <summary>
        /// In remote mode the action button and status line are collapsed.
        /// </summary>
        public ChatPanel(bool Remote)
        {
            InitializeComponent();
            ActionButton.Visibility = Remote ? Visibility.Collapsed : Visibility.Visible;
            StatusText.Visibility = Remote ? Visibility.Collapsed : Visibility.Visible;
        }

        public DeviceModel Device
        {
            get { return m_Device; }
            set
            {
                // Each assignment adds another handler to the new device without removing one from
                // the old device, so setting the same device twice writes every message twice.
                m_Device = value;
                if (m_Device != null)
                {
                    m_Device.cdp += new MessageReceivedHandler(InnerLogWriteLn);
                }
            }
        }

        private void InnerLogWriteLn(String DeviceName, String szString)
        {
            // Received lines may arrive off the UI thread, so the text box update is queued on its
            // dispatcher.
            Action action = delegate
            {
                String Prefix = DeviceName;
                // Below 1015 on cey, the line is prefixed with this device's name, plus the sender
                // name in the surrounding strings when that name is not blank.
                if (m_Device.cey < 1015)
                {
                    Prefix = m_Device.DeviceName + (String.IsNullOrWhiteSpace(DeviceName) == true ? String.Empty : ResourceStrings.blv(739825646) + DeviceName + ResourceStrings.blv(739815438));
                }

                LogBox.AppendText(Prefix + ResourceStrings.blv(739812472) + szString + ResourceStrings.blv(739818242));
                LogScroller.ScrollToEnd();
                MessageSent?.Invoke();
            };
            LogBox.Dispatcher.BeginInvoke(action);
        }

        private void MessageKeyDown(object sender, KeyEventArgs e)
        {
            // Return sends the text to the device, raises MessageSubmitted, and then echoes it
            // locally; AppendMessage clears the input box.
            if(e.Key == Key.Return)
            {
                ChatPayload Chat = default(ChatPayload);
                Chat.hue = InputBox.Text;
                m_Device.clh(RequestKind.ChatMessage, (object)Chat, default(CommandOptions));
                MessageSubmitted?.Invoke(Chat.hue);
                AppendMessage(InputBox.Text);
            }
        }

        public void AppendMessage(String Message)
        {
            String Name = (ShellApplication.Manager.UserName + ResourceStrings.blv(739804021));
            LogBox.AppendText(Name + ResourceStrings.blv(739808594) + Message + ResourceStrings.blv(739818242));
            LogScroller.ScrollToEnd();
            InputBox.Text = String.Empty;
        }

        private void Button1_Clicked(object sender,RoutedEventArgs e)
        {
            ButtonClicked?.Invoke();
        }

        internal delegate void MessageSubmittedHandler(string message);

        internal delegate void MessageSentHandler();

        internal delegate void ButtonClickedHandler();
    }
}
