/* Stand-in for the HTTP part of the native libraries ControlCenter0.dll and Tools0.dll, as their C#
 * callers use it (001 HttpApiClient and ServerClient, 006 TokenHttpClient and AuthenticatedClient).
 * The requests are made by libcurl; this file also exports HttpUrlEncodedPost, which both libraries
 * declare with the same arguments. */
#include "native.h"
#include <curl/curl.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <sys/stat.h>

typedef struct { unsigned char *data; size_t len; } buffer;

static size_t collect(char *p, size_t size, size_t n, void *user)
{
    buffer *b = user;
    size_t add = size * n;
    unsigned char *grown = realloc(b->data, b->len + add + 1);
    if (!grown) return 0;
    memcpy(grown + b->len, p, add);
    b->data = grown;
    b->len += add;
    return add;
}

/* A BSTR in Mono's own layout: a 4-byte byte count before the UTF-16 text, one malloc block that
 * Mono releases with free(p - 4) after copying the string. Invalid UTF-8 bytes are taken as Latin-1. */
static uint16_t *make_bstr(const unsigned char *s, size_t n)
{
    uint32_t *block = malloc(sizeof(uint32_t) + (n + 1) * sizeof(uint16_t));
    if (!block) return NULL;
    uint16_t *w = (uint16_t *)(block + 1);
    size_t i = 0, k = 0;
    while (i < n) {
        unsigned c = s[i], j = 1;
        unsigned need = c >= 0xF0 && c <= 0xF4 ? 3 : c >= 0xE0 && c <= 0xEF ? 2 : c >= 0xC2 && c <= 0xDF ? 1 : 0;
        uint32_t cp = c & (0x3F >> need);
        if (need && i + need < n)
            for (; j <= need && (s[i + j] & 0xC0) == 0x80; j++) cp = (cp << 6) | (s[i + j] & 0x3F);
        if (!need || j != need + 1) { w[k++] = c; i++; continue; }
        if (cp >= 0x10000) { cp -= 0x10000; w[k++] = 0xD800 | (cp >> 10); w[k++] = 0xDC00 | (cp & 0x3FF); }
        else w[k++] = (uint16_t)cp;
        i += need + 1;
    }
    w[k] = 0;
    block[0] = (uint32_t)(k * sizeof(uint16_t));
    return w;
}

/* libcurl's global set-up, once, when the library is loaded (it is not safe to race it later) */
__attribute__((constructor)) static void http_init(void) { curl_global_init(CURL_GLOBAL_DEFAULT); }

static int has(const char *s) { return s && *s; }

int http_perform(const http_request *rq, int *status, uint16_t **response)
{
    *status = 0;
    CURL *curl = curl_easy_init();
    if (!curl || !(has(rq->url) || has(rq->host))) {
        if (curl) curl_easy_cleanup(curl);
        *response = make_bstr((const unsigned char *)"no host", 7);
        return 0;
    }
    char *url = NULL;
    if (has(rq->url)) {
        url = strdup(rq->url);
    } else {
        const char *path = has(rq->path) ? rq->path : "/";
        size_t ulen = strlen(rq->host) + strlen(path) + 32;
        url = malloc(ulen);
        int v6 = strchr(rq->host, ':') != NULL;
        snprintf(url, ulen, "%s://%s%s%s:%d%s%s", rq->tls ? "https" : "http", v6 ? "[" : "", rq->host, v6 ? "]" : "",
                 rq->port, path[0] == '/' ? "" : "/", path);
    }
    curl_easy_setopt(curl, CURLOPT_URL, url);
    if (has(rq->user)) {
        curl_easy_setopt(curl, CURLOPT_USERNAME, rq->user);
        curl_easy_setopt(curl, CURLOPT_PASSWORD, rq->password ? rq->password : "");
    }

    if (rq->proxy_type == 1) curl_easy_setopt(curl, CURLOPT_PROXY, "");
    else if ((rq->proxy_type == 2 || rq->proxy_type == 3) && has(rq->proxy_host)) {
        curl_easy_setopt(curl, CURLOPT_PROXY, rq->proxy_host);
        curl_easy_setopt(curl, CURLOPT_PROXYPORT, (long)rq->proxy_port);
        curl_easy_setopt(curl, CURLOPT_PROXYTYPE, rq->proxy_type == 2 ? (long)CURLPROXY_SOCKS5_HOSTNAME : (long)CURLPROXY_HTTP);
        if (has(rq->proxy_user)) {
            curl_easy_setopt(curl, CURLOPT_PROXYUSERNAME, rq->proxy_user);
            curl_easy_setopt(curl, CURLOPT_PROXYPASSWORD, rq->proxy_password ? rq->proxy_password : "");
        }
    }
    if (has(rq->ca_path)) {
        struct stat st;
        if (stat(rq->ca_path, &st) == 0)
            curl_easy_setopt(curl, S_ISDIR(st.st_mode) ? CURLOPT_CAPATH : CURLOPT_CAINFO, rq->ca_path);
    }

    struct curl_slist *headers = NULL;
    char *line = NULL;
    if (has(rq->content_type)) {
        line = malloc(strlen(rq->content_type) + 16);
        sprintf(line, "Content-Type: %s", rq->content_type);
        headers = curl_slist_append(headers, line);
        free(line);
    }
    if (has(rq->authorization)) {
        /* a bare token is sent as a bearer token; "Scheme value" is sent as it is */
        line = malloc(strlen(rq->authorization) + 24);
        sprintf(line, "Authorization: %s%s", strchr(rq->authorization, ' ') ? "" : "Bearer ", rq->authorization);
        headers = curl_slist_append(headers, line);
        free(line);
    }
    if (has(rq->headers)) {
        /* "Name: value" lines, separated by CR LF or LF */
        char *copy = strdup(rq->headers), *save = NULL;
        for (char *h = strtok_r(copy, "\r\n", &save); h; h = strtok_r(NULL, "\r\n", &save))
            headers = curl_slist_append(headers, h);
        free(copy);
    }
    if (headers) curl_easy_setopt(curl, CURLOPT_HTTPHEADER, headers);
    if (rq->body) {
        curl_easy_setopt(curl, CURLOPT_POST, 1L);
        curl_easy_setopt(curl, CURLOPT_POSTFIELDS, rq->body);
        curl_easy_setopt(curl, CURLOPT_POSTFIELDSIZE, (long)strlen(rq->body));
    }
    curl_easy_setopt(curl, CURLOPT_CONNECTTIMEOUT, 30L);
    curl_easy_setopt(curl, CURLOPT_TIMEOUT_MS, rq->timeout_ms > 0 ? (long)rq->timeout_ms : 120000L);
    curl_easy_setopt(curl, CURLOPT_NOSIGNAL, 1L);

    buffer body = { NULL, 0 };
    curl_easy_setopt(curl, CURLOPT_WRITEFUNCTION, collect);
    curl_easy_setopt(curl, CURLOPT_WRITEDATA, &body);
    CURLcode rc = curl_easy_perform(curl);
    int ok = rc == CURLE_OK;
    if (ok) {
        long code = 0;
        curl_easy_getinfo(curl, CURLINFO_RESPONSE_CODE, &code);
        *status = (int)code;
        *response = make_bstr(body.data ? body.data : (const unsigned char *)"", body.len);
    } else {
        const char *err = curl_easy_strerror(rc);
        *response = make_bstr((const unsigned char *)err, strlen(err));
    }
    free(body.data);
    curl_slist_free_all(headers);
    curl_easy_cleanup(curl);
    free(url);
    return ok;
}

/* A request to host:port/path through the proxy the caller names. The callers split their address (a Uri)
 * into host, port and path, so the port is what shows its scheme: https on port 443, the port of an https
 * address that names none, and http on any other. The certificate location (the CA file or folder) that
 * the callers always pass verifies the server of an https request. */
int http_to_host(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser, const char *proxyPassword,
                 const char *host, int port, const char *path, const char *contentType, const char *body,
                 const char *certificates, const char *authorization, int *status, uint16_t **response)
{
    int tls = port == 443;
    http_request rq = { proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, NULL, tls, host, port, path,
                        NULL, NULL, 0, NULL, contentType, body, authorization, certificates };
    return http_perform(&rq, status, response);
}

/* ControlCenter0 and Tools0: POST form (already URL-encoded by the caller) as
 * application/x-www-form-urlencoded. */
EXPORT int HttpUrlEncodedPost(int proxyType, const char *proxyHost, int proxyPort, const char *proxyUser,
                              const char *proxyPassword, const char *host, int port, const char *path,
                              const char *form, const char *certificates, int *status, uint16_t **response)
{
    return http_to_host(proxyType, proxyHost, proxyPort, proxyUser, proxyPassword, host, port, path,
                        "application/x-www-form-urlencoded", form ? form : "", certificates, NULL, status, response);
}
