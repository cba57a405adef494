/*
 * Wraps a token string, fixed in the constructor and exposed only through a read-only property.
 */
namespace ControlCenter.ExternalAuthentication
{
    class JWTToken
    {
        private readonly string _token;

        public JWTToken(string token)
        {
            _token = token;
        }

        public string Token {
            get { return _token; }
        }
    }
}
