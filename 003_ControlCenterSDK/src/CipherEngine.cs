using System;

/// <summary>
/// One native AES-256-CBC encryptor: an instance wrapper over <see cref="NativeAesCipher"/>, built like
/// <see cref="AesGcmCipher"/>; dispose it to close the native handle.
/// </summary>
internal sealed class CipherEngine : IDisposable
{
    private IntPtr handle;

    private volatile bool disposed;

    public CipherEngine()
    {
        handle = NativeAesCipher.CreateEncryptor();
        if (handle == IntPtr.Zero)
        {
            throw new NativeException("The native AES-256-CBC encryptor could not be created.");
        }
    }

    public void SetKey(byte[] key, int offset, int length)
    {
        NativeAesCipher.SetKey(handle, key, offset, length);
    }

    public void SetIV(byte[] iv, int offset, int length)
    {
        NativeAesCipher.SetIV(handle, iv, offset, length);
    }

    public bool Encrypt(byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength)
    {
        return NativeAesCipher.EncryptBlock(handle, input, inputOffset, inputLength, ref output, outputOffset, out outputLength);
    }

    public bool Decrypt(byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength)
    {
        return NativeAesCipher.DecryptBlock(handle, input, inputOffset, inputLength, ref output, outputOffset, out outputLength);
    }

    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            disposed = true;
            if (handle != IntPtr.Zero)
            {
                NativeAesCipher.DisposeEncryptor(handle);
            }
            handle = IntPtr.Zero;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
