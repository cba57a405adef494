/*
 * Wraps a CipherEngine that is set up with a key and IV supplied by the caller, so a whole buffer
 * can be encrypted or decrypted in one call. Each call returns a new array sized for block
 * padding. GenerateKeyAndIv fills a 32-byte key and a 16-byte IV for the constructor. Dispose
 * releases the engine once.
 */
using System;
using System.Security.Cryptography;

internal sealed class Aes256Cipher : IDisposable
{
    private CipherEngine encryptionAlgorithm;
    private bool disposed;

    public Aes256Cipher(byte[] key, byte[] iv)
    {
        this.encryptionAlgorithm = new CipherEngine();
        this.encryptionAlgorithm.SetKey(key, 0, key.Length);
        this.encryptionAlgorithm.SetIV(iv, 0, iv.Length);
    }

    public static void GenerateKeyAndIv(out byte[] key, out byte[] iv)
    {
        key = new byte[32];
        iv = new byte[16];

        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        rng.GetBytes(key);
        rng.GetBytes(iv);
    }

    public byte[] Encrypt(byte[] buffer, int offset, int count)
    {
        // Always leaves room for one more partial or whole 16-byte block. For example, 20 bytes
        // gives 20 + (16 - 4) = 32, and 32 bytes gives 32 + 16 = 48.
        byte[] encrypted = new byte[count + (16 - (count % 16))];
        int bytesWritten;
        this.encryptionAlgorithm.Encrypt(buffer, offset, count, ref encrypted, 0, out bytesWritten);
        return encrypted;
    }

    public byte[] Decrypt(byte[] buffer, int offset, int count)
    {
        byte[] decrypted = new byte[count];
        int bytesWritten;
        this.encryptionAlgorithm.Decrypt(buffer, offset, count, ref decrypted, 0, out bytesWritten);
        // When the engine writes fewer bytes than it read, the tail is dropped by copying into a
        // shorter array. For example, 32 bytes in with 20 written returns 20 bytes.
        if (count == bytesWritten)
            return decrypted;

        byte[] decryptedWithoutPadding = new byte[bytesWritten];
        System.Buffer.BlockCopy(decrypted, 0, decryptedWithoutPadding, 0, bytesWritten);
        return decryptedWithoutPadding;
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The body runs only once; later calls just set the flag again. The engine is released only on
    /// the Dispose() path, never from a finalizer.
    /// </summary>
    protected void Dispose(bool isUserInitiated)
    {
        if (!this.disposed)
        {
            if (isUserInitiated)
            {
                if (this.encryptionAlgorithm != null)
                    this.encryptionAlgorithm.Dispose();
            }
        }
        this.disposed = true;
    }
}
