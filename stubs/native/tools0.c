/* Stand-in for the native library Tools0.dll, written from its C# callers (006 TokenHttpClient, ConnectOperation
 * and AuthenticatedClient). Built as libTools0.so with http.c (which exports HttpUrlEncodedPost); libcurl makes the
 * requests. HttpGet, HttpPost and the authenticated forms take their arguments as HttpUrlEncodedPost does: the
 * proxy (type, host, port, user, password), the server's host, port and path, for a POST the JSON body, then the
 * CA file or folder, and for the authenticated forms the bearer token; results are Win32 BOOL (4 bytes). */
#include "native.h"

static int web_request(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                       const char *host, int port, const char *path, const char *content, const char *certificates,
                       const char *authorization, int *status, uint16_t **response)
{
    /* https on port 443, or on any port but 80 when a certificate location is given, as HttpUrlEncodedPost */
    int tls = port == 443 || (port != 80 && certificates && *certificates);
    http_request rq = { proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, NULL, tls, host, port, path,
                        NULL, NULL, 0, NULL, content ? "application/json" : NULL, content, authorization, certificates };
    return http_perform(&rq, status, response);
}

EXPORT int HttpGet(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                   const char *host, int port, const char *path, const char *certificates, int *status, uint16_t **response)
{
    return web_request(proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, NULL, certificates,
                       NULL, status, response);
}

EXPORT int HttpPost(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                    const char *host, int port, const char *path, const char *content, const char *certificates,
                    int *status, uint16_t **response)
{
    return web_request(proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, content ? content : "",
                       certificates, NULL, status, response);
}

/* The authenticated forms add "Authorization: Bearer <token>" (or the value as it is when it already names
 * its scheme). */
EXPORT int HttpAuthenticatedGet(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser,
                                const char *proxyPassword, const char *host, int port, const char *path,
                                const char *certificates, const char *token, int *status, uint16_t **response)
{
    return web_request(proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, NULL, certificates,
                       token, status, response);
}

EXPORT int HttpAuthenticatedPost(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser,
                                 const char *proxyPassword, const char *host, int port, const char *path,
                                 const char *content, const char *certificates, const char *token, int *status,
                                 uint16_t **response)
{
    return web_request(proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path, content ? content : "",
                       certificates, token, status, response);
}
