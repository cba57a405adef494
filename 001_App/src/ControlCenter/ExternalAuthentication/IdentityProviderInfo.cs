/*
 * Holds the settings for one external identity provider: client identity, audience, the
 * authorization, token and revocation endpoints, redirect URI, scope, code challenge method, an
 * optional domain and extra authorization parameters. Each value is stored and returned exactly as
 * set, with no checks and no defaults beyond null.
 */
using System;

namespace ControlCenter.ExternalAuthentication
{
    class IdentityProviderInfo
    {
        private string _clientId;
        private string _audience;
        private string _authorizationEndpoint;
        private string _tokenEndpoint;
        private string _tokenRevokationEndpoint;
        private string _redirectUri;
        private string _challengeMethod;
        private string _scope;
        /// <summary>
        /// Nullable, so a missing domain is null rather than some Guid value.
        /// </summary>
        private Guid? _domainId;
        private AuthorizationParameter[] _parameters;

        public string ClientID {
            get { return _clientId; }
            set { _clientId = value; }
        }

        public string Audience {
            get { return _audience; }
            set { _audience = value; }
        }

        public string AuthorizationEndpoint {
            get { return _authorizationEndpoint; }
            set { _authorizationEndpoint = value; }
        }

        public string TokenEndpoint {
            get { return _tokenEndpoint; }
            set { _tokenEndpoint = value; }
        }

        public string TokenRevokationEndpoint {
            get { return _tokenRevokationEndpoint; }
            set { _tokenRevokationEndpoint = value; }
        }

        public string RedirectURI {
            get { return _redirectUri; }
            set { _redirectUri = value; }
        }

        public string CodeChallengeMethod {
            get { return _challengeMethod; }
            set { _challengeMethod = value; }
        }

        public string Scope {
            get { return _scope; }
            set { _scope = value; }
        }

        public Guid? DomainID {
            get { return _domainId; }
            set { _domainId = value; }
        }

        /// <summary>
        /// The getter hands back the stored array itself, so changing its elements changes this
        /// object; it stays null until set.
        /// </summary>
        public AuthorizationParameter[] AdditionalAuthorizationParameters {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }
}
