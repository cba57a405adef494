using System.ComponentModel;

namespace App.Views
{
    /// <summary>
    /// The login page's state (HomePage): how the user names the account (an e-mail address, or a
    /// domain and a user name), the step the page is at (the account first, then the password) and
    /// what is wrong with the account given. The page's boxes are bound to EMail, Domain and UserName,
    /// the page hands the typed password to drn, and the hub signs in with them. The steps: drw loads
    /// the page's configuration, drx goes back to the first step, dro submits the account, drn signs in.
    /// </summary>
    internal sealed class LoginViewModel : INotifyPropertyChanged
    {
        private readonly DeviceManager manager;
        private HttpApiClient configuration;
        private bool loginByDomainAndUsername;
        private bool isAuthenticationPageConfigurationLoaded;
        private bool isPasswordStep;
        private bool isDomainMissing;
        private bool isUserNameMissing;
        private bool isEmailInvalid;

        public LoginViewModel(DeviceManager manager, HttpApiClient configuration)
        {
            this.manager = manager;
            this.configuration = configuration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DeviceManager Manager => manager;

        /// <summary>True when the account is named by domain and user name, false by e-mail address.</summary>
        public bool LoginByDomainAndUsername
        {
            get { return loginByDomainAndUsername; }
            set { Set(ref loginByDomainAndUsername, value, nameof(LoginByDomainAndUsername)); }
        }

        /// <summary>True once the page has loaded its configuration (drw) and shows its first step.</summary>
        public bool IsAuthenticationPageConfigurationLoaded
        {
            get { return isAuthenticationPageConfigurationLoaded; }
            private set { Set(ref isAuthenticationPageConfigurationLoaded, value, nameof(IsAuthenticationPageConfigurationLoaded)); }
        }

        /// <summary>True once the account is accepted and the page asks for the password.</summary>
        public bool IsPasswordStep
        {
            get { return isPasswordStep; }
            private set { Set(ref isPasswordStep, value, nameof(IsPasswordStep)); }
        }

        public bool IsDomainMissing
        {
            get { return isDomainMissing; }
            private set { Set(ref isDomainMissing, value, nameof(IsDomainMissing)); }
        }

        public bool IsUserNameMissing
        {
            get { return isUserNameMissing; }
            private set { Set(ref isUserNameMissing, value, nameof(IsUserNameMissing)); }
        }

        public bool IsEmailInvalid
        {
            get { return isEmailInvalid; }
            private set { Set(ref isEmailInvalid, value, nameof(IsEmailInvalid)); }
        }

        /// <summary>
        /// Loads the page's configuration: takes the shell's web API client (the start makes it) when it has
        /// none, and starts the page at its first step; the page signs in through the hub.
        /// </summary>
        public void drw()
        {
            if (configuration == null)
            {
                configuration = ShellApplication.GetConfiguration();
            }
            IsAuthenticationPageConfigurationLoaded = true;
            drx(false);
        }

        /// <summary>
        /// Goes back to the first step: the password is asked again and the account's errors are
        /// cleared. The page names the account by domain and user name: the sign-in request carries
        /// no e-mail address. With reload the configuration is loaded again first.
        /// </summary>
        public void drx(bool reload)
        {
            if (reload)
            {
                configuration = null;
                IsAuthenticationPageConfigurationLoaded = false;
                drw();
                return;
            }
            IsPasswordStep = false;
            IsDomainMissing = false;
            IsUserNameMissing = false;
            IsEmailInvalid = false;
            LoginByDomainAndUsername = true;
        }

        /// <summary>
        /// Submits the account: a domain and a user name must both be given, an e-mail address must be
        /// given and well formed. Then the page asks for the password.
        /// </summary>
        public void dro()
        {
            if (LoginByDomainAndUsername)
            {
                IsDomainMissing = string.IsNullOrWhiteSpace(manager.Domain);
                IsUserNameMissing = string.IsNullOrWhiteSpace(manager.UserName);
                IsEmailInvalid = false;
            }
            else
            {
                IsDomainMissing = false;
                IsUserNameMissing = false;
                IsEmailInvalid = string.IsNullOrWhiteSpace(manager.EMail) || !EmailValidator.IsValidEmail(manager.EMail);
            }
            IsPasswordStep = !IsDomainMissing && !IsUserNameMissing && !IsEmailInvalid;
        }

        /// <summary>Signs in through the hub with the account and the password typed on the page.</summary>
        public void drn(string password)
        {
            manager.ApplyPassword(password);
        }

        private void Set(ref bool field, bool value, string propertyName)
        {
            if (field == value)
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
