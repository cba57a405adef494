/* Stand-in for the native library Tools0.dll, written from its C# callers (006 TokenHttpClient and
 * AuthenticatedClient). Built as libTools0.so with http.c (which exports HttpUrlEncodedPost); libcurl
 * makes the requests. Every entry point takes the leading arguments of HttpUrlEncodedPost (native.h):
 * proxy type, host, port, user, password, then host, port, path; results are Win32 BOOL (4 bytes). */
#include "native.h"

EXPORT int HttpGet(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                   const char *host, int port, const char *path, const char *contentType, int *status, uint16_t **response)
{
    http_request rq = { proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, contentType, NULL, NULL, NULL };
    return http_perform(&rq, status, response);
}

EXPORT int HttpPost(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                    const char *host, int port, const char *path, const char *contentType, const char *content,
                    int *status, uint16_t **response)
{
    http_request rq = { proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, contentType, content ? content : "", NULL, NULL };
    return http_perform(&rq, status, response);
}

/* The authenticated forms add "Authorization: Bearer <authenticationData>" (or the value as it is
 * when it already names its scheme). */
EXPORT int HttpAuthenticatedGet(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                                const char *host, int port, const char *path, const char *contentType,
                                const char *authenticationData, int *status, uint16_t **response)
{
    http_request rq = { proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, contentType, NULL, authenticationData, NULL };
    return http_perform(&rq, status, response);
}

EXPORT int HttpAuthenticatedPost(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                                 const char *host, int port, const char *path, const char *contentType, const char *content,
                                 const char *authenticationData, int *status, uint16_t **response)
{
    http_request rq = { proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, contentType, content ? content : "", authenticationData, NULL };
    return http_perform(&rq, status, response);
}
