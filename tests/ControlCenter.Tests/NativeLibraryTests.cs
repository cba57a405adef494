using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace ControlCenter.Tests
{
    // The program's own wrappers of ControlCenter0.dll, called as their callers call them, through the
    // stand-in in stubs/native (libControlCenter0.so beside the assemblies).
    public class NativeLibraryTests
    {
        static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
        static readonly byte[] Iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();

        // The router configurator's keyed digest (SaltedHasher.ComputeDigest) encrypts with Aes256Cipher over
        // NativeAesCipher: AES-256-CBC with PKCS#7 padding, one more block when the value fills its blocks.
        [Theory]
        [InlineData(20)]
        [InlineData(16)]
        public void Aes256CipherEncryptsLikeAesCbcWithPkcs7Padding(int length)
        {
            byte[] plain = Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();
            using (Aes256Cipher cipher = new Aes256Cipher(Key, Iv))
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] expected = aes.CreateEncryptor(Key, Iv).TransformFinalBlock(plain, 0, length);

                Assert.Equal(expected, cipher.Encrypt(plain, 0, length));
            }
        }
    }
}
