/* Stand-in for the native library ControlCenter0.dll, as its C# callers use it (003 NativeAesCipher,
 * NativeHelpers, ZlibCodec; 001 NativeCrypto, HttpApiClient, VpnClientBase; 005 NativeKeyDerivation,
 * DataCompression, VpnConnectionBase). Built as libControlCenter0.so with aes_gcm.c and http.c.
 * OpenSSL does AES-256-CBC, PBKDF2-HMAC-SHA256 and random bytes, zlib the compression, libcurl HTTP. */
#include "native.h"
#include "aes_common.h"
#include <openssl/evp.h>
#include <openssl/rand.h>
#include <zlib.h>
#include <net/if.h>
#include <stdio.h>

/* AES-256-CBC with PKCS#7 padding: encryption always adds 1 to 16 bytes (NativeAesCipher checks the
 * length is n + 16 - n % 16), decryption removes them and gives false on a wrong key or padding. */
EXPORT aes_handle *CreateAes256CbcEncryptor(void) { return calloc(1, sizeof(aes_handle)); }
EXPORT void CloseAes256CbcEncryptor(aes_handle *h) { aes_close(h); }
EXPORT void SetAes256CbcKey(aes_handle *h, const uint8_t *p, int off, int n) { aes_set(h ? h->key : NULL, h ? &h->key_len : NULL, sizeof h->key, p, off, n); }
EXPORT void SetAes256CbcIV(aes_handle *h, const uint8_t *p, int off, int n) { aes_set(h ? h->iv : NULL, h ? &h->iv_len : NULL, 16, p, off, n); }

static uint8_t cbc(aes_handle *h, int enc, const uint8_t *in, int n, uint8_t *out, int *out_len)
{
    *out_len = 0;
    if (!h || h->key_len != 32 || h->iv_len != 16 || n < 0) return 0;
    /* decryption goes through a block-larger buffer, as OpenSSL may need, then into the caller's n bytes */
    uint8_t *tmp = enc ? out : malloc(n + 16);
    EVP_CIPHER_CTX *x = EVP_CIPHER_CTX_new();
    int a = 0, b = 0;
    uint8_t ok = tmp && x && EVP_CipherInit_ex(x, EVP_aes_256_cbc(), NULL, h->key, h->iv, enc)
        && EVP_CipherUpdate(x, tmp, &a, in, n) && EVP_CipherFinal_ex(x, tmp + a, &b);
    EVP_CIPHER_CTX_free(x);
    if (ok) *out_len = a + b;
    if (!enc) {
        if (ok) memcpy(out, tmp, a + b);
        free(tmp);
    }
    return ok;
}

EXPORT uint8_t Aes256CbcEncrypt(aes_handle *h, const uint8_t *in, int in_off, int n, uint8_t *out, int out_off, int *out_len)
{
    return cbc(h, 1, in + in_off, n, out + out_off, out_len);
}

EXPORT uint8_t Aes256CbcDecrypt(aes_handle *h, const uint8_t *in, int in_off, int n, uint8_t *out, int out_off, int *out_len)
{
    return cbc(h, 0, in + in_off, n, out + out_off, out_len);
}

/* PBKDF2-HMAC-SHA256 of the UTF-16 password (taken as UTF-8). The callers pass the salt in the result
 * buffer: its first length bytes are the salt, and they are replaced by the derived key. */
EXPORT void MakePbkdf2HmacSha256(const uint16_t *password, int iterations, int length, uint8_t *result)
{
    if (!result || length <= 0 || iterations <= 0) return;
    size_t units = 0;
    while (password && password[units]) units++;
    char *utf8 = malloc(units * 3 + 1);
    uint8_t *salt = malloc(length);
    if (!utf8 || !salt) { free(utf8); free(salt); return; }
    size_t k = 0;
    for (size_t i = 0; i < units; i++) {
        uint32_t c = password[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < units && password[i + 1] >= 0xDC00 && password[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (password[++i] - 0xDC00);
        if (c < 0x80) utf8[k++] = c;
        else if (c < 0x800) { utf8[k++] = 0xC0 | c >> 6; utf8[k++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { utf8[k++] = 0xE0 | c >> 12; utf8[k++] = 0x80 | (c >> 6 & 63); utf8[k++] = 0x80 | (c & 63); }
        else { utf8[k++] = 0xF0 | c >> 18; utf8[k++] = 0x80 | (c >> 12 & 63); utf8[k++] = 0x80 | (c >> 6 & 63); utf8[k++] = 0x80 | (c & 63); }
    }
    memcpy(salt, result, length);
    PKCS5_PBKDF2_HMAC(utf8, (int)k, salt, length, iterations, EVP_sha256(), length, result);
    OPENSSL_cleanse(utf8, k);
    free(utf8);
    free(salt);
}

EXPORT void GenerateRandomArray(uint8_t *result, int length)
{
    if (result && length > 0 && RAND_bytes(result, length) != 1)
        abort(); /* no random source: never hand back predictable bytes */
}

/* zlib with 32-bit lengths (uLong of the original's platform); zlib's return codes. The callers' Long
 * forms pass 64-bit lengths to the same entry points: on little-endian x86-64 the low 32 bits are read
 * and written, which holds for every length below 4 GiB. */
EXPORT int zlib_compress2(uint8_t *dest, uint32_t *dest_len, const uint8_t *src, uint32_t src_len, int level)
{
    uLongf d = *dest_len;
    int r = compress2(dest, &d, src, src_len, level);
    *dest_len = (uint32_t)d;
    return r;
}

EXPORT uint64_t zlib_compressBound(uint32_t src_len) { return compressBound(src_len); }

EXPORT int zlib_uncompress(uint8_t *dest, uint32_t *dest_len, const uint8_t *src, uint32_t src_len)
{
    uLongf d = *dest_len;
    int r = uncompress(dest, &d, src, src_len);
    *dest_len = (uint32_t)d;
    return r;
}

/* HttpGet and HttpPost as 001's HttpApiClient declares them: protocol (1 https, otherwise http), host,
 * port, path, the server's user name and password (basic authentication), timeout in milliseconds, extra
 * header lines ("Name: value", CR LF between them) and the content type. Win32 BOOL results (4 bytes). */
EXPORT int HttpGet(int protocol, const char *host, int port, const char *path, const char *userName, const char *password,
                   int timeout, const char *headers, const char *contentType, int *status, uint16_t **response)
{
    http_request rq = { 0, NULL, 0, NULL, NULL, NULL, protocol == 1, host, port, path, userName, password, timeout, headers,
                        contentType, NULL, NULL, NULL };
    return http_perform(&rq, status, response);
}

EXPORT int HttpPost(int protocol, const char *host, int port, const char *path, const char *userName, const char *password,
                    int timeout, const char *headers, const char *contentType, const char *body, int *status, uint16_t **response)
{
    http_request rq = { 0, NULL, 0, NULL, NULL, NULL, protocol == 1, host, port, path, userName, password, timeout, headers,
                        contentType, body ? body : "", NULL, NULL };
    return http_perform(&rq, status, response);
}

/* True when the host routing table (/proc/net/route) holds a route through the interface whose
 * index is given (the index Windows' routing table reports for an adapter). */
EXPORT int CheckRouteEntryExistence(int interfaceIndex)
{
    FILE *f = fopen("/proc/net/route", "r");
    if (!f) return 0;
    char line[512], name[IF_NAMESIZE + 1];
    int found = 0;
    if (fgets(line, sizeof line, f))
        while (!found && fgets(line, sizeof line, f))
            if (sscanf(line, "%16s", name) == 1 && (int)if_nametoindex(name) == interfaceIndex && interfaceIndex > 0)
                found = 1;
    fclose(f);
    return found;
}
