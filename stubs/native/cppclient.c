/* Stand-in for cppclient.dll, the panel (PHMI) screen client that 001's CaptureSession drives through
 * PhmiNative. The real library is a remote screen host client; this one only lets the program's code run:
 * a handle keeps the parameters it was created with and the seven callbacks handed to it
 * (PHMINative_RegisterCallbacks, in CaptureSession's order: title, status, page
 * info, input completed, frame, error, stopped). Connect delivers one blank frame of the asked size through
 * the frame callback, blocks until CloseHandle, then calls the stopped callback. The getters return what
 * was stored: the texts are empty, the screen update is the blank frame. */
#include "native.h"
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef void (*callback)(void);

typedef struct {
    char *host_name; uint32_t port; char *key_format; uint32_t width, height; char *ssl_version, *ssl_cipher_suite;
} handle_data;

typedef struct {
    handle_data data;
    callback callbacks[7];
    uint8_t *frame;
    int closed, connecting;
    pthread_mutex_t lock;
    pthread_cond_t changed;
} phmi_handle;

enum { ON_TITLE, ON_STATUS, ON_PAGE_INFO, ON_INPUT_COMPLETED, ON_FRAME, ON_ERROR, ON_STOPPED };

static char *copy(const char *s) { return strdup(s ? s : ""); }

static void release(phmi_handle *h)
{
    free(h->data.host_name); free(h->data.key_format); free(h->data.ssl_version); free(h->data.ssl_cipher_suite);
    free(h->frame);
    pthread_mutex_destroy(&h->lock);
    pthread_cond_destroy(&h->changed);
    free(h);
}

EXPORT phmi_handle *PHMINative_CreateHandle(const handle_data *data)
{
    phmi_handle *h = calloc(1, sizeof *h);
    if (!h) return NULL;
    h->data.host_name = copy(data->host_name);
    h->data.port = data->port;
    h->data.key_format = copy(data->key_format);
    h->data.width = data->width;
    h->data.height = data->height;
    h->data.ssl_version = copy(data->ssl_version);
    h->data.ssl_cipher_suite = copy(data->ssl_cipher_suite);
    h->frame = calloc((size_t)data->width * data->height * 3 + 1, 1);
    pthread_mutex_init(&h->lock, NULL);
    pthread_cond_init(&h->changed, NULL);
    return h;
}

EXPORT void PHMINative_RegisterCallbacks(phmi_handle *h, callback title, callback status, callback page_info,
    callback input_completed, callback frame, callback error, callback stopped)
{
    callback all[7] = { title, status, page_info, input_completed, frame, error, stopped };
    pthread_mutex_lock(&h->lock);
    memcpy(h->callbacks, all, sizeof all);
    pthread_mutex_unlock(&h->lock);
}

/* A handle closed while Connect blocks on it is released by Connect once it has called back. */
EXPORT void PHMINative_CloseHandle(phmi_handle *h)
{
    if (!h) return;
    pthread_mutex_lock(&h->lock);
    h->closed = 1;
    int connecting = h->connecting;
    pthread_cond_broadcast(&h->changed);
    pthread_mutex_unlock(&h->lock);
    if (!connecting) release(h);
}

EXPORT void PHMINative_Connect(phmi_handle *h)
{
    pthread_mutex_lock(&h->lock);
    if (h->closed) { pthread_mutex_unlock(&h->lock); return; }
    h->connecting = 1;
    callback on_frame = h->callbacks[ON_FRAME];
    pthread_mutex_unlock(&h->lock);
    if (on_frame) on_frame();
    pthread_mutex_lock(&h->lock);
    while (!h->closed) pthread_cond_wait(&h->changed, &h->lock);
    callback on_stopped = h->callbacks[ON_STOPPED];
    pthread_mutex_unlock(&h->lock);
    if (on_stopped) on_stopped();
    release(h);
}

/* The input and mouse calls reach no screen; the stand-in keeps nothing of them. */
EXPORT void PHMINative_NotifyMouseMove(phmi_handle *h, int x, int y) { (void)h; (void)x; (void)y; }
EXPORT void PHMINative_NotifyMouseDown(phmi_handle *h, int x, int y) { (void)h; (void)x; (void)y; }
EXPORT void PHMINative_NotifyMouseUp(phmi_handle *h, int x, int y) { (void)h; (void)x; (void)y; }
EXPORT void PHMINative_NotifyUserInput(phmi_handle *h, const char *text) { (void)h; (void)text; }

static const char empty[] = "";
EXPORT const char *PHMINative_GetLastError(phmi_handle *h) { (void)h; return empty; }
EXPORT const char *PHMINative_GetUserMessage(phmi_handle *h) { (void)h; return empty; }
EXPORT const char *PHMINative_GetChangeScreenParams(phmi_handle *h) { (void)h; return empty; }

EXPORT void PHMINative_GetUserInputParams(phmi_handle *h, const char **status, const char **ipc_state, const char **password_status)
{
    (void)h;
    *status = *ipc_state = *password_status = empty;
}

EXPORT void PHMINative_GetScreenUpdate(phmi_handle *h, uint32_t *x, uint32_t *y, uint32_t *width, uint32_t *height, uint8_t **data)
{
    *x = *y = 0;
    *width = h->data.width;
    *height = h->data.height;
    *data = h->frame;
}
