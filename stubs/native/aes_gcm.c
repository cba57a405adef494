/* Stand-in for the AES-256-GCM part of the native libraries ControlCenter0.dll and Runtime0.dll,
 * as its callers use it (004 AesGcmInterop, 003 AesGcmNative, 005 NativeAesGcm). OpenSSL does the
 * work. A handle holds the key (32 bytes) and IV set by SetAes256GcmKey/SetAes256GcmIV; every
 * Encrypt/Decrypt call is a whole GCM message under that key and IV. Buffers are (pointer, offset,
 * count); the bool results are one byte (the callers marshal them as I1). */
#include "native.h"
#include "aes_common.h"
#include <openssl/evp.h>
#include <stdlib.h>
#include <string.h>

EXPORT aes_handle *CreateAes256GcmEncryptor(void) { return calloc(1, sizeof(aes_handle)); }
EXPORT void CloseAes256GcmEncryptor(aes_handle *h) { aes_close(h); }
EXPORT void SetAes256GcmKey(aes_handle *h, const uint8_t *p, int off, int n) { aes_set(h ? h->key : NULL, h ? &h->key_len : NULL, sizeof h->key, p, off, n); }
EXPORT void SetAes256GcmIV(aes_handle *h, const uint8_t *p, int off, int n) { aes_set(h ? h->iv : NULL, h ? &h->iv_len : NULL, sizeof h->iv, p, off, n); }

/* One GCM message: ciphertext is as long as the plaintext; the tag (4 to 16 bytes) is written on
 * encryption and checked on decryption, where a wrong tag gives false. */
static uint8_t gcm(aes_handle *h, int enc, const uint8_t *in, int n, uint8_t *out, int *out_len, uint8_t *tag, int tag_len)
{
    *out_len = 0;
    if (!h || h->key_len != 32 || h->iv_len <= 0 || n < 0 || tag_len < 4 || tag_len > 16) return 0;
    EVP_CIPHER_CTX *x = EVP_CIPHER_CTX_new();
    int a = 0, b = 0;
    uint8_t ok = x && EVP_CipherInit_ex(x, EVP_aes_256_gcm(), NULL, NULL, NULL, enc)
        && EVP_CIPHER_CTX_ctrl(x, EVP_CTRL_GCM_SET_IVLEN, h->iv_len, NULL)
        && EVP_CipherInit_ex(x, NULL, NULL, h->key, h->iv, enc)
        && (enc || EVP_CIPHER_CTX_ctrl(x, EVP_CTRL_GCM_SET_TAG, tag_len, tag))
        && EVP_CipherUpdate(x, out, &a, in, n)
        && EVP_CipherFinal_ex(x, out + a, &b)
        && (!enc || EVP_CIPHER_CTX_ctrl(x, EVP_CTRL_GCM_GET_TAG, tag_len, tag));
    EVP_CIPHER_CTX_free(x);
    if (ok) *out_len = a + b;
    else if (!enc) memset(out, 0, n);
    return ok;
}

EXPORT uint8_t Aes256GcmEncrypt(aes_handle *h, const uint8_t *in, int in_off, int n, uint8_t *out, int out_off,
                                int *out_len, uint8_t *tag, int tag_off, int tag_len)
{
    return gcm(h, 1, in + in_off, n, out + out_off, out_len, tag + tag_off, tag_len);
}

EXPORT uint8_t Aes256GcmDecrypt(aes_handle *h, const uint8_t *in, int in_off, int n, uint8_t *out, int out_off,
                                int *out_len, uint8_t *tag, int tag_off, int tag_len)
{
    return gcm(h, 0, in + in_off, n, out + out_off, out_len, tag + tag_off, tag_len);
}

/* The "2" forms carry the 16-byte tag after the ciphertext: Encrypt2 writes n + 16 bytes, Decrypt2
 * reads the tag from the last 16 bytes of its input and writes n - 16 bytes. */
EXPORT uint8_t Aes256GcmEncrypt2(aes_handle *h, const uint8_t *in, int in_off, int n, uint8_t *out, int out_off, int *out_len)
{
    uint8_t ok = gcm(h, 1, in + in_off, n, out + out_off, out_len, out + out_off + (n < 0 ? 0 : n), 16);
    if (ok) *out_len += 16;
    return ok;
}

EXPORT uint8_t Aes256GcmDecrypt2(aes_handle *h, const uint8_t *in, int in_off, int n, uint8_t *out, int out_off, int *out_len)
{
    if (n < 16) { *out_len = 0; return 0; }
    uint8_t tag[16];
    memcpy(tag, in + in_off + n - 16, 16);
    return gcm(h, 0, in + in_off, n - 16, out + out_off, out_len, tag, 16);
}
