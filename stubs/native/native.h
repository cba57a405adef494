/* Shared declarations of the stand-ins for the native libraries ControlCenter0.dll, Tools0.dll and
 * Runtime0.dll, matching the C# callers' DllImport declarations. Only the entry points marked
 * EXPORT are visible (the build uses -fvisibility=hidden). */
#ifndef NATIVE_H
#define NATIVE_H
#include <stdint.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

/* HTTP through libcurl, as each entry point's C# declaration names its arguments. A request goes to url,
 * or to scheme://host:port/path when url is not given. It returns 1 when the server answered (*status is
 * its HTTP code) and 0 on a transport failure (*status is 0). *response receives a BSTR as Mono frees it:
 * the body, or the transport error text. Proxy types: 0 system default, 1 none, 2 SOCKS5, 3 HTTP. */
typedef struct {
    int proxy_type; const char *proxy_host; int proxy_port; const char *proxy_user; const char *proxy_password;
    const char *url; int tls; const char *host; int port; const char *path;
    const char *user; const char *password; int timeout_ms; const char *headers;
    const char *content_type; const char *body; const char *authorization; const char *ca_path;
} http_request;

int http_perform(const http_request *rq, int *status, uint16_t **response);
int http_to_host(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                 const char *host, int port, const char *path, const char *contentType, const char *body,
                 const char *certificates, const char *authorization, int *status, uint16_t **response);

#endif
