using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace ControlCenter.Tests
{
    // The program's own wrappers of ControlCenter0.dll, called as their callers call them, through the
    // stand-in in stubs/native (libControlCenter0.so beside the assemblies).
    public class NativeLibraryTests
    {
        static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
        static readonly byte[] Iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();

        // The router messenger (UdpMessenger.SendTo and ProcessDatagram): a random 16-byte IV, the sealed
        // message and its 16-byte tag in one datagram; a datagram whose tag does not match is not opened.
        [Fact]
        public void ARouterDatagramIsSealedBehindARandomIvAndOpensOnlyWithItsTag()
        {
            byte[] data = Encoding.UTF8.GetBytes("settings of a remote router");
            int length = data.Length;
            using (AesGcmCipher sender = new AesGcmCipher(), receiver = new AesGcmCipher())
            {
                byte[] key = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes("router key"));
                sender.SetKey(key, 0, key.Length);
                receiver.SetKey(key, 0, key.Length);

                byte[] array = new byte[16 + length + 16];
                NativeHelpers.FillRandomBytes(ref array, 0, 16);
                sender.SetIv(array, 0, 16);
                Assert.True(sender.Encrypt(data, 0, length, ref array, 16, out int written, ref array, 16 + length, 16));
                Assert.Equal(length, written);
                Assert.Contains(array.Take(16), b => b != 0);
                Assert.NotEqual(data, array.Skip(16).Take(length).ToArray());

                byte[] opened = new byte[array.Length - 16 - 16];
                receiver.SetIv(array, 0, 16);
                Assert.True(receiver.Decrypt(array, 16, opened.Length, ref opened, 0, out written, array, array.Length - 16, 16));
                Assert.Equal(data, opened);

                array[array.Length - 1] ^= 0x80;
                byte[] refused = new byte[opened.Length];
                Assert.False(receiver.Decrypt(array, 16, refused.Length, ref refused, 0, out _, array, array.Length - 16, 16));
            }
        }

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
