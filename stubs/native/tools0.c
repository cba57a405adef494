/* Stand-in for the native library Tools0.dll, written from its C# declarations (006 TokenHttpClient and
 * AuthenticatedClient). Built as libTools0.so with http.c (which exports HttpUrlEncodedPost); libcurl
 * makes the requests. HttpGet, HttpPost and the authenticated forms take the request's URL, a timeout in
 * milliseconds, the server's user name and password and one extra header; results are Win32 BOOL (4 bytes). */
#include "native.h"
#include <stdio.h>

/* One extra header, headerName: headerValue, is sent when headerName is given; headerContent is its
 * flag and must be non-zero for it. */
static const char *one_header(char *line, size_t size, const char *name, int on, const char *value)
{
    if (!on || !name || !*name) return NULL;
    snprintf(line, size, "%s: %s", name, value ? value : "");
    return line;
}

EXPORT int HttpGet(int utf8Flag, const char *url, int timeout, const char *userName, const char *password,
                   const char *headerName, int headerContent, const char *headerValue, const char *contentType,
                   int *status, uint16_t **response)
{
    char line[1024];
    http_request rq = { 0, NULL, 0, NULL, NULL, url, 0, NULL, 0, NULL, userName, password, timeout,
                        one_header(line, sizeof line, headerName, headerContent, headerValue), contentType, NULL, NULL, NULL };
    return http_perform(&rq, status, response);
}

EXPORT int HttpPost(int utf8Flag, const char *url, int timeout, const char *userName, const char *password,
                    const char *headerName, int headerContent, const char *headerValue, const char *contentType,
                    const char *content, int *status, uint16_t **response)
{
    char line[1024];
    http_request rq = { 0, NULL, 0, NULL, NULL, url, 0, NULL, 0, NULL, userName, password, timeout,
                        one_header(line, sizeof line, headerName, headerContent, headerValue), contentType,
                        content ? content : "", NULL, NULL };
    return http_perform(&rq, status, response);
}

/* The authenticated forms add "Authorization: Bearer <authenticationData>" (or the value as it is
 * when it already names its scheme). */
EXPORT int HttpAuthenticatedGet(int utf8Flag, const char *url, int timeout, const char *userName, const char *password,
                                const char *headerName, int headerContent, const char *headerValue, const char *contentType,
                                const char *authenticationData, int *status, uint16_t **response)
{
    char line[1024];
    http_request rq = { 0, NULL, 0, NULL, NULL, url, 0, NULL, 0, NULL, userName, password, timeout,
                        one_header(line, sizeof line, headerName, headerContent, headerValue), contentType, NULL,
                        authenticationData, NULL };
    return http_perform(&rq, status, response);
}

EXPORT int HttpAuthenticatedPost(int utf8Flag, const char *url, int timeout, const char *userName, const char *password,
                                 const char *headerName, int headerContent, const char *headerValue, const char *contentType,
                                 const char *content, const char *authenticationData, int *status, uint16_t **response)
{
    char line[1024];
    http_request rq = { 0, NULL, 0, NULL, NULL, url, 0, NULL, 0, NULL, userName, password, timeout,
                        one_header(line, sizeof line, headerName, headerContent, headerValue), contentType,
                        content ? content : "", authenticationData, NULL };
    return http_perform(&rq, status, response);
}
