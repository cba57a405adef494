/*
 * Backs a settings screen for the cloud connection port and the proxy. On construction it reads
 * the stored values into bindable properties and then builds the port and proxy-type choice lists
 * from them. Setters raise PropertyChanged only when a value changes, and ProxyType also notifies
 * the two flags computed from it. ApplyCommand writes the values back through yo.dqs(), blanking
 * fields the chosen proxy type does not use, and then shows a restart notice or an error dialog.
 * ImportCACommand lets the user pick a .pem file, passes it on, and reports the result in a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Microsoft.Win32;

namespace App.Network {

    internal sealed class ProxySettingsViewModel : INotifyPropertyChanged {
        /// <summary>
        /// Maps each offered port choice to its localized label. It is built once in the
        /// constructor, so later changes to the selected port do not add or remove entries.
        /// </summary>
        private Dictionary<ConnectionPortType, string> _connectionPortOptions;
        private ConnectionPortType _selectedConnectionPortOption;
        private List<ProxyOption> _proxyTypes;
        private ProxyScheme _proxyType = ProxyScheme.None;
        private string _proxyAddress;
        private int _proxyPort;
        private string _proxyUserName;
        private string _proxyPassword;
        /// <summary>
        /// Created on the first read of ApplyCommand and reused after that.
        /// </summary>
        private ij _applyCommand;

        public ProxySettingsViewModel() {
            // LoadSettings must run first, because LoadConnectionPortOptions reads
            // SelectedConnectionPortOption to decide whether the Port8888 entry is added. No
            // handler can be attached yet, so the change notifications raised while loading reach
            // nobody.
            LoadSettings();
            LoadConnectionPortOptions();
            LoadProxyTypes();
        }

        /// <summary>
        /// Gets the connection port options.
        /// </summary>
        /// <value>The connection port options.</value>
        public Dictionary<ConnectionPortType, string> ConnectionPortOptions => _connectionPortOptions;

        /// <summary>
        /// Gets or sets the selected connection port option.
        /// </summary>
        /// <value>The selected option.</value>
        public ConnectionPortType SelectedConnectionPortOption {
            get { return _selectedConnectionPortOption; }
            set {
                // The equality guard keeps bindings from being notified when the same value is
                // assigned again. The other setters use the same pattern.
                if (_selectedConnectionPortOption != value) {
                    _selectedConnectionPortOption = value;
                    RaisePropertyChanged(nameof(SelectedConnectionPortOption));
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance is manual proxy.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is manual proxy; otherwise, <c>false</c>.
        /// </value>
        public bool IsManualProxy {
            // True for HTTP and SOCKS5. False for None.
            get { return ProxyType == ProxyScheme.HTTP ? true : ProxyType == ProxyScheme.SOCKS5;  }
        }

        /// <summary>
        /// Gets a value indicating whether [is proxy authentication supported].
        /// </summary>
        /// <value><c>true</c> if [is proxy authentication supported]; otherwise, <c>false</c>.</value>
        public bool IsProxyAuthenticationSupported {
            // Only HTTP counts here, so SOCKS5 gets no user name or password. SaveSettings relies
            // on this to decide whether the credentials are written.
            get { return ProxyType == ProxyScheme.HTTP; }
        }
        /// <summary>
        /// Gets a value indicating whether this instance can import CA.
        /// </summary>
        /// <value><c>true</c> if this instance can import CA; otherwise, <c>false</c>.</value>
        public bool CanImportCA
        {
            // Constant, so the import option is offered whatever proxy type is chosen.
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the proxy types.
        /// </summary>
        /// <value>The proxy types.</value>
        public List<ProxyOption> ProxyTypes {
            get { return _proxyTypes; }
            set {
                if (_proxyTypes != value) {
                    _proxyTypes = value;
                    RaisePropertyChanged(nameof(ProxyTypes));
                }
            }
        }

        public ProxyScheme ProxyType {
            get { return _proxyType; }
            set {
                if (_proxyType != value) {
                    _proxyType = value;
                    RaisePropertyChanged(nameof(ProxyType));
                    // IsProxyAuthenticationSupported and IsManualProxy have no setters and are
                    // derived from ProxyType. They are announced here so that bound views re-read
                    // them whenever the type changes.
                    RaisePropertyChanged(nameof(IsProxyAuthenticationSupported));
                    RaisePropertyChanged(nameof(IsManualProxy));
                }
            }
        }

        public string ProxyAddress {
            get { return _proxyAddress; }
            set {
                if (_proxyAddress != value) {
                    _proxyAddress = value;
                    RaisePropertyChanged(nameof(ProxyAddress));
                }
            }
        }

        public int ProxyPort {
            get { return _proxyPort; }
            set {
                if (_proxyPort != value) {
                    _proxyPort = value;
                    RaisePropertyChanged(nameof(ProxyPort));
                }
            }
        }

        public string ProxyUserName {
            get { return _proxyUserName; }
            set {
                if (_proxyUserName != value) {
                    _proxyUserName = value;
                    RaisePropertyChanged(nameof(ProxyUserName));
                }
            }
        }

        public string ProxyPassword {
            get { return _proxyPassword; }
            set {
                if(_proxyPassword != value) {
                    _proxyPassword = value;
                    RaisePropertyChanged(nameof(ProxyPassword));
                }
            }
        }

        /// <summary>
        /// Gets the apply command.
        /// </summary>
        /// <value>The apply command.</value>
        public ICommand ApplyCommand {
            get {
                if (_applyCommand == null) {
                    // The second lambda always returns true, so Apply can run at any time,
                    // including when ProxyType is None.
                    _applyCommand = new ij(_ => Apply(), _ => true);
                }
                return _applyCommand;
            }
        }

        /// <summary>
        /// loads the connection port options.
        /// </summary>
        private void LoadConnectionPortOptions() {
            _connectionPortOptions = new Dictionary<ConnectionPortType, string>() {
                { ConnectionPortType.PortAuto,loc.cj_connection_port_automatic },
                { ConnectionPortType.Port80,loc.cj_connection_port_80 },
                { ConnectionPortType.Port443,loc.cj_connection_port_443 },
                { ConnectionPortType.Port5935,loc.cj_connection_port_5935},
            };
            // Port8888 is not in the base list. It is added only when the loaded selection already
            // is Port8888, so the current value still has a matching entry.
            if(SelectedConnectionPortOption == ConnectionPortType.Port8888) {
                _connectionPortOptions.Add(ConnectionPortType.Port8888,loc.cj_connection_port_8888);
            }
        }

        /// <summary>
        /// loads the proxy types.
        /// </summary>
        private void LoadProxyTypes() {
            // The guard leaves an existing list in place, so a list assigned through the
            // ProxyTypes setter beforehand would not be replaced.
            if (_proxyTypes == null) {
                _proxyTypes = new List<ProxyOption>() {
                    new ProxyOption { Scheme = ProxyScheme.None, Description = loc.cj_proxy_type_none },
                    new ProxyOption { Scheme = ProxyScheme.HTTP,Description = loc.cj_proxy_type_http },
                    new ProxyOption { Scheme = ProxyScheme.SOCKS5,Description = loc.cj_proxy_type_socks5 },
                };
            }
        }

        /// <summary>
        /// loads this instance.
        /// </summary>
        private void LoadSettings() {
            LoadConnectionSettings();
            LoadProxySettings();
        }

        private void LoadConnectionSettings() {
            // The stored value is an integer whose enum members equal the port numbers themselves.
            int value = yo.dqs().drb("CloudConnectionPorts", 0);
            // Any integer that is not an enum member falls back to automatic. For example, 443
            // maps to Port443, while 8080 maps to PortAuto.
            if(!Enum.IsDefined(typeof(ConnectionPortType),value)) {
                SelectedConnectionPortOption = ConnectionPortType.PortAuto;
            } else {
                SelectedConnectionPortOption = (ConnectionPortType)value;
            }
        }

        private void LoadProxySettings() {
            // The stored integer is cast straight to ProxyScheme, and 1 is passed as the fallback
            // argument. Assigning through the properties rather than the fields raises their
            // change notifications.
            ProxyType = (ProxyScheme)yo.dqs().drb("ProxyType",1);
            ProxyAddress = yo.dqs().drc("ProxyAddress",String.Empty);
            ProxyPort = yo.dqs().drb("ProxyPort", 80);
            ProxyUserName = yo.dqs().drc("ProxyUserName",String.Empty);
            ProxyPassword = yo.dqs().drc("ProxyPassword",String.Empty);
            // A stored port of 0 is replaced by 80.
            if(ProxyPort == 0) {
                ProxyPort = 80;
            }
        }

        /// <summary>
        /// saves this instance.
        /// </summary>
        private void SaveSettings() {
            // Enum values are written as their integer text, which is the same form
            // LoadConnectionSettings and LoadProxySettings read back.
            yo.dqs().drd("CloudConnectionPorts", ((int)SelectedConnectionPortOption).ToString());
            yo.dqs().drd("ProxyType", ((int)ProxyType).ToString());
            // With ProxyType None, the address and the port are both written as empty strings, so
            // no stale endpoint is kept.
            yo.dqs().drd("ProxyAddress", ProxyType != ProxyScheme.None ? ProxyAddress : string.Empty);
            yo.dqs().drd("ProxyPort",ProxyType != ProxyScheme.None ? ProxyPort.ToString() : string.Empty);
            // Credentials survive only for HTTP. For example, with SOCKS5 the address and port are
            // written, but the user name and password are stored empty.
            yo.dqs().drd("ProxyUserName",IsProxyAuthenticationSupported ? ProxyUserName : String.Empty);
            yo.dqs().drd("ProxyPassword", IsProxyAuthenticationSupported ? ProxyPassword : String.Empty);
            // Called once, after all six values have been passed to drd.
            yo.dqs().drf();
        }
        private void Apply() {
            try {
                // The restart dialog appears only if SaveSettings returns normally. Any exception
                // it throws is passed to ho.big and is replaced by the error dialog.
                SaveSettings();
                ShowRestartRequiredDialog();
            } catch(Exception e) {
                ho.big(e);
                ShowUpdateSettingsErrorDialog();
            }
        }
        private void ShowRestartRequiredDialog() {
            MessageDialogs.ShowMessageWithContent(loc.cj_restart_required_title, loc.cj_restart_required_message,false, loc.cj_mc_ok_caption);
        }
        private void ShowUpdateSettingsErrorDialog() {
            MessageDialogs.ShowConfirm(loc.cj_failed_to_update_settings_title, loc.cj_failed_to_update_settings_message, DialogStyle.Error, false, loc.cj_mc_ok_caption);
        }

        /// <summary>
        /// Gets the import ca command.
        /// </summary>
        /// <value>The import ca command.</value>
        public ij ImportCACommand {
            get {
                // Unlike ApplyCommand, a new command object is built on every read of this
                // property.
                return new ij(_ => ImportCA(), _ => true);
            }
        }
        private void ImportCA() {
            var ofdinCert = new OpenFileDialog();
            ofdinCert.DefaultExt = "*.pem";
            ofdinCert.Filter = "PEM Certificate Files (*." + "pem" + ")|*." + "pem" + "|All files (*.*)|*.*";
            ofdinCert.Multiselect = false;
            ofdinCert.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            // ShowDialog returns a nullable bool, and a null result is treated the same as a
            // cancel.
            var selected = ofdinCert.ShowDialog() ?? false;

            if (selected) {
                try {
                    // GetExtension keeps the leading dot, and the comparison is case-sensitive, so
                    // a file named cert.PEM is rejected here.
                    if (System.IO.Path.GetExtension(ofdinCert.FileName) != ".pem") {
                        MessageDialogs.ShowConfirm(loc.cj_invalid_certificate_file_title, loc.cj_invalid_certificate_file_message, DialogStyle.Error, false, loc.cj_mc_ok_caption);
                        return;
                    }
                    // The destination is a fixed file name combined with the folder returned by
                    // ke.bop().bos().
                    string path = System.IO.Path.Combine(ke.bop().bos(), "sisidsbb.pem");
                    // ke.bop().box() runs and the success dialog appears only when daf returns
                    // true. A false result shows the failure dialog instead.
                    if (tc.dac().daf(ofdinCert.FileName, path)) {
                        ke.bop().box();
                        MessageDialogs.ShowConfirm(loc.cj_certificate_import_done_title, loc.cj_certificate_import_done_message, DialogStyle.Information, false, loc.cj_mc_ok_caption);
                    } else {
                        MessageDialogs.ShowConfirm(loc.cj_unable_to_import_certificate_title, loc.cj_unable_to_import_certificate_message, DialogStyle.Error, false, loc.cj_mc_ok_caption);
                    }
                }
                catch (FileNotFoundException e) {
                    // A missing file shows the exception's own message to the user. Every other
                    // exception type shows the generic localized text.
                    ho.big("unable to import CA certificate. Error: " + e.Message);
                    MessageDialogs.ShowConfirm(loc.cj_unable_to_import_certificate_title, e.Message, DialogStyle.Error, false, loc.cj_mc_ok_caption);
                }
                catch (Exception ex) {
                    ho.big("unable to import CA certificate. Error: " + ex.Message);
                    MessageDialogs.ShowConfirm(loc.cj_unable_to_import_certificate_title, loc.cj_unable_to_import_certificate_message, DialogStyle.Error, false, loc.cj_mc_ok_caption);
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises one notification per name, in array order.
        /// </summary>
        protected void RaisePropertyChanged(string[] properties) {
            foreach (var property in properties) {
                RaisePropertyChanged(property);
            }
        }
        protected void RaisePropertyChanged(string property) {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var pc = PropertyChanged;
            if (pc != null) {
                pc(this,new PropertyChangedEventArgs(property));
            }
        }
        /// <summary>
        /// Each member's value is its port number, with 0 standing for automatic.
        /// LoadConnectionSettings uses Enum.IsDefined against these values.
        /// </summary>
        public enum ConnectionPortType {
            PortAuto = 0,
            Port80 = 80,
            Port443 = 443,
            Port8888 = 8888,
            Port5935 = 5935
        }
        /// <summary>
        /// Pairs a ProxyScheme with its display text for the ProxyTypes list.
        /// </summary>
        public sealed class ProxyOption {
            private ProxyScheme _proxyType;
            private string _proxyTypeValue;
            public ProxyScheme Scheme
            {
                get { return this._proxyType; }
                set { this._proxyType = value; }
            }

            public string Description
            {
                get { return this._proxyTypeValue; }
                set { this._proxyTypeValue = value; }
            }
        }
    }
}
