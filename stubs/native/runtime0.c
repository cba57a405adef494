/* Stand-in for the native library Runtime0.dll, as its C# caller uses it (004 AesGcmInterop). It
 * exports only the AES-256-GCM entry points, which aes_gcm.c implements with OpenSSL; this file is
 * the library's root. */
#include "native.h"
