/* Stand-in for the native library Tools0.dll, as its C# callers use it (006 TokenHttpClient and
 * AuthenticatedClient). Built as libTools0.so with http.c (which exports HttpUrlEncodedPost); libcurl
 * makes the requests. Every entry point takes its arguments in the order TokenHttpClient passes
 * HttpUrlEncodedPost's: the proxy (type, host, port, user, password), the server's host, port and path,
 * the body of a POST, the certificate location, then the bearer token of the authenticated forms.
 * Bodies go as application/json; results are Win32 BOOL (4 bytes). */
#include "native.h"

#define PROXY_AND_HOST int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, \
    const char *proxyPassword, const char *host, int port, const char *path
#define PASS_PROXY_AND_HOST proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path

EXPORT int HttpGet(PROXY_AND_HOST, const char *certificates, int *status, uint16_t **response)
{
    return http_to_host(PASS_PROXY_AND_HOST, "application/json", NULL, certificates, NULL, status, response);
}

EXPORT int HttpPost(PROXY_AND_HOST, const char *content, const char *certificates, int *status, uint16_t **response)
{
    return http_to_host(PASS_PROXY_AND_HOST, "application/json", content ? content : "", certificates, NULL,
                        status, response);
}

/* The authenticated forms add "Authorization: Bearer <authenticationData>" (or the value as it is when it
 * already names its scheme). */
EXPORT int HttpAuthenticatedGet(PROXY_AND_HOST, const char *certificates, const char *authenticationData,
                                int *status, uint16_t **response)
{
    return http_to_host(PASS_PROXY_AND_HOST, "application/json", NULL, certificates, authenticationData,
                        status, response);
}

EXPORT int HttpAuthenticatedPost(PROXY_AND_HOST, const char *content, const char *certificates,
                                 const char *authenticationData, int *status, uint16_t **response)
{
    return http_to_host(PASS_PROXY_AND_HOST, "application/json", content ? content : "", certificates,
                        authenticationData, status, response);
}
