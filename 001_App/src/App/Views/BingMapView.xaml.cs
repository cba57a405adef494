using System;
using System.ComponentModel;
using Microsoft.Maps.MapControl.WPF;

namespace App.Views
{
    internal sealed class MapSessionManager : INotifyPropertyChanged
    {
        private static MapSessionManager _instance;
        private string _sessionId;
        private Map _map;
        private ApplicationIdCredentialsProvider _credential = new ApplicationIdCredentialsProvider();

        protected MapSessionManager()
        {
            Credential = new ApplicationIdCredentialsProvider("BING_MAPS_KEY_PLACEHOLDER");

            _map = new Map();
            _map.CredentialsProvider = Credential;
            // The callback may run later, so SessionId can be empty until it fires; the getter
            // covers that gap.
            _map.CredentialsProvider.GetCredentials((c) =>
            {
                SessionId = c.ApplicationId;
            });
        }

        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        public static MapSessionManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once created, the inner
                // one stops two threads that both saw null from building two instances.
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                            _instance = new MapSessionManager();
                    }
                }
                return _instance;
            }
        }

        public ApplicationIdCredentialsProvider Credential
        {
            get
            {
                return _credential;
            }
            set
            {
                _credential = value;
                this.RaisePropertyChanged("Credential");
            }
        }

        public string SessionId
        {
            get
            {
                // While no session id is stored, it is read lazily from the provider and cached
                // once it is non-empty.
                if (string.IsNullOrEmpty(_sessionId))
                {
                    var providerSessionId = Credential.SessionId;
                    if (!string.IsNullOrEmpty(providerSessionId))
                    {
                        SessionId = providerSessionId;
                    }
                }

                // Never returns null or empty; the key string stands in until a session id is
                // known.
                return string.IsNullOrEmpty(this._sessionId) ? "BING_MAPS_KEY_PLACEHOLDER" : this._sessionId;
            }
            private set
            {
                this._sessionId = value;
                this.RaisePropertyChanged("SessionId");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds a fresh provider and map credentials, then refreshes SessionId through the same
        /// callback as the constructor.
        /// </summary>
        public void ResetCredentials()
        {
            Credential = new ApplicationIdCredentialsProvider("BING_MAPS_KEY_PLACEHOLDER");
            _map.CredentialsProvider = Credential;
            _map.CredentialsProvider.GetCredentials((c) =>
            {
                SessionId = c.ApplicationId;
            });
        }

        private static object syncRoot = new Object();
    }
}
