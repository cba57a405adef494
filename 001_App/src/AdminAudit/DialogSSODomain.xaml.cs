/*
 * Holds domain, user name and e-mail values for a credentials prompt and keeps the OK button's
 * enabled state in step with them. Each property setter ignores unchanged values. Otherwise it
 * stores the value, re-runs updateWindow and raises PropertyChanged so bindings against the dialog
 * itself refresh. ForgotPassword decides which fields updateWindow requires.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AdminAudit
{
    /// <summary>
    /// Interaction logic for DialogSSODomain.xaml
    /// </summary>
    internal sealed partial class CredentialsDialog : ModernDialog, INotifyPropertyChanged
    {
        public CredentialsDialog(string domain, string user)
        {
            // The dialog is its own binding source, so its XAML binds straight to these
            // properties.
            DataContext = this;
            DomainName = domain;
            Username = user;
            InitializeComponent();
            List<Button> buttons = new List<Button>();

            OkButton.Content = "Common_Button_OK";
            buttons.Add(OkButton);

            buttons.Add(CancelButton);
            Buttons = buttons;
            // Evaluates the OK button once after all controls exist, covering values that matched
            // the field defaults and so skipped their setters.
            updateWindow();
        }

        private string domainName;
        public string DomainName
        {
            get { return domainName; }
            set
            {
                if (domainName == value)
                    return;
                domainName = value;
                updateWindow();
                OnPropertyChanged("DomainName");
            }
        }

        private string username;
        public string Username
        {
            get { return username; }
            set
            {
                if (username == value)
                    return;
                username = value;
                updateWindow();
                OnPropertyChanged("Username");
            }
        }

        private string eMail;
        public string EMail
        {
            get { return eMail; }
            set
            {
                if (eMail == value)
                    return;
                eMail = value;
                updateWindow();
                OnPropertyChanged("EMail");
            }
        }

        /// <summary>
        /// Starts true, so a new dialog requires a domain and user name rather than an e-mail.
        /// </summary>
        private bool forgotPassword = true;
        public bool ForgotPassword
        {
            get { return forgotPassword; }
            set
            {
                if (forgotPassword == value)
                    return;
                forgotPassword = value;
                updateWindow();
                OnPropertyChanged("ForgotPassword");
            }
        }

        /// <summary>
        /// When ForgotPassword is true, OK needs a non-blank user name and domain; when false, it
        /// needs a non-blank e-mail that EmailValidator.IsValidEmail accepts.
        /// </summary>
        private void updateWindow()
        {
            // -> ForgotPassword
            if (ForgotPassword)
            {
                OkButton.IsEnabled = !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(DomainName);
            }
            // -> Normal
            else
            {
                OkButton.IsEnabled = !string.IsNullOrWhiteSpace(EMail) && EmailValidator.IsValidEmail(EMail);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot turn the invocation into a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
