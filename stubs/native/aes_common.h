/* Key and IV holder shared by the AES stand-ins of ControlCenter0.dll and Runtime0.dll. */
#ifndef AES_COMMON_H
#define AES_COMMON_H
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint8_t key[32]; int key_len; uint8_t iv[64]; int iv_len; } aes_handle;

/* Stores n bytes from p + off; a length that does not fit marks the value unset (length -1). */
static inline void aes_set(uint8_t *dst, int *dst_len, int cap, const uint8_t *p, int off, int n)
{
    if (!dst) return;
    if (!p || n <= 0 || n > cap) { *dst_len = -1; return; }
    memcpy(dst, p + off, n);
    *dst_len = n;
}

static inline void aes_close(aes_handle *h)
{
    if (!h) return;
    memset(h, 0, sizeof *h);
    free(h);
}
#endif
