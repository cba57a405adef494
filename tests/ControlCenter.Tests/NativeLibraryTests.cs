using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// The program's own wrappers of ControlCenter0.dll and Runtime0.dll, run through the stand-ins in
// stubs/native (libControlCenter0.so, libRuntime0.so beside the assemblies).
public class NativeLibraryTests
{
    static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    static readonly byte[] Iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();

    static string Hex(byte[] b, int n) => BitConverter.ToString(b, 0, n).Replace("-", "").ToLowerInvariant();

    [Fact]
    public void AesGcmInteropRoundTripsAndRefusesAWrongTag()
    {
        byte[] plain = Encoding.UTF8.GetBytes("envelope of a server message");
        nint ctx = AesGcmInterop.CreateEncryptor();
        try
        {
            AesGcmInterop.SetKeyBytes(ctx, Key, 0, 32);
            AesGcmInterop.SetIvBytes(ctx, Iv, 0, 12);
            byte[] cipher = new byte[plain.Length], tag = new byte[16];
            Assert.True(AesGcmInterop.EncryptBuffers(ctx, plain, 0, plain.Length, ref cipher, 0, out int n, ref tag, 0, 16));
            Assert.Equal(plain.Length, n);
            Assert.NotEqual(plain, cipher);

            byte[] back = new byte[plain.Length];
            Assert.True(AesGcmInterop.DecryptBuffers(ctx, cipher, 0, n, ref back, 0, out int m, tag, 0, 16));
            Assert.Equal(plain, back.Take(m).ToArray());

            tag[0] ^= 1;
            byte[] refused = new byte[plain.Length];
            Assert.False(AesGcmInterop.DecryptBuffers(ctx, cipher, 0, n, ref refused, 0, out _, tag, 0, 16));
            Assert.All(refused, b => Assert.Equal(0, b));
        }
        finally { AesGcmInterop.CloseEncryptor(ctx); }
    }

    [Fact]
    public void AesGcmCipherRoundTripsThroughControlCenter0AndRefusesAWrongTag()
    {
        byte[] plain = Encoding.UTF8.GetBytes("settings of a remote device");
        using (AesGcmCipher cipher = new AesGcmCipher())
        {
            cipher.SetKey(Key, 0, 32);
            cipher.SetIv(Iv, 0, 12);
            byte[] sealed_ = new byte[plain.Length], tag = new byte[16];
            Assert.True(cipher.Encrypt(plain, 0, plain.Length, ref sealed_, 0, out int n, ref tag, 0, 16));
            Assert.Equal(plain.Length, n);
            Assert.NotEqual(plain, sealed_);
            Assert.Contains(tag, b => b != 0);

            byte[] back = new byte[plain.Length];
            Assert.True(cipher.Decrypt(sealed_, 0, n, ref back, 0, out int m, tag, 0, 16));
            Assert.Equal(plain, back.Take(m).ToArray());

            tag[15] ^= 0x80;
            byte[] refused = new byte[plain.Length];
            Assert.False(cipher.Decrypt(sealed_, 0, n, ref refused, 0, out _, tag, 0, 16));
            Assert.All(refused, b => Assert.Equal(0, b)); // nothing is copied back on a refused tag
        }
    }

    [Fact]
    public void ZlibCodecCompressesAndUncompressesABuffer()
    {
        byte[] plain = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("device list, folder tree, policy table; ", 50)));
        byte[] packed = ZlibCodec.Compress(plain);
        Assert.NotNull(packed);
        Assert.True(packed.Length < plain.Length / 4);
        Assert.Equal(0x78, packed[0]); // a zlib stream
        Assert.Equal(plain, ZlibCodec.Decompress(packed, plain.Length));
        // too small a destination, or a damaged stream: zlib refuses and the codec gives null
        Assert.Null(ZlibCodec.Decompress(packed, plain.Length / 2));
        packed[packed.Length / 2] ^= 0xFF;
        Assert.Null(ZlibCodec.Decompress(packed, plain.Length));
    }

    [Theory]
    [InlineData(20)]
    [InlineData(16)]
    public void NativeAesCipherPadsLikePkcs7Cbc(int length)
    {
        byte[] plain = Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();
        IntPtr h = NativeAesCipher.CreateEncryptor();
        try
        {
            NativeAesCipher.SetKey(h, Key, 0, 32);
            NativeAesCipher.SetIV(h, Iv, 0, 16);
            byte[] cipher = new byte[48];
            Assert.True(NativeAesCipher.EncryptBlock(h, plain, 0, length, ref cipher, 0, out int n));
            Assert.Equal(32, n); // one more block whatever the length, as EncryptBlock checks

            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC; aes.Padding = PaddingMode.PKCS7;
                byte[] expected = aes.CreateEncryptor(Key, Iv).TransformFinalBlock(plain, 0, length);
                Assert.Equal(Hex(expected, expected.Length), Hex(cipher, n));
            }

            byte[] back = new byte[32];
            Assert.True(NativeAesCipher.DecryptBlock(h, cipher, 0, n, ref back, 0, out int m));
            Assert.Equal(plain, back.Take(m).ToArray());
            Assert.False(NativeAesCipher.DecryptBlock(h, cipher, 0, n - 1, ref back, 0, out _)); // not whole blocks
        }
        finally { NativeAesCipher.DisposeEncryptor(h); }
    }

    [Fact]
    public void NativeHelpersDerivesPbkdf2HmacSha256FromTheSaltInTheBuffer()
    {
        // PBKDF2-HMAC-SHA256, 10000 iterations, 32 bytes, salt 00..1f (Python's hashlib.pbkdf2_hmac).
        byte[] salt = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
        Assert.Equal("05cab14e000b6adda1cd8d94df1eb722288c756e042511d7d4e7d7e54cdf05b0", Hex(NativeHelpers.DeriveKey("password", ref salt), 32));
        salt = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
        Assert.Equal("8e9ec05f0a9dabeb9e5142b0afbceb5894b3231e4bb2ddeff726e07837245582", Hex(NativeHelpers.DeriveKey("p\u00e4ssw\u00f6rd", ref salt), 32));
    }

    [Fact]
    public void NativeHelpersFillsOnlyTheRangeWithRandomBytes()
    {
        byte[] buffer = new byte[48];
        NativeHelpers.FillRandomBytes(ref buffer, 8, 32);
        Assert.All(buffer.Take(8).Concat(buffer.Skip(40)), b => Assert.Equal(0, b));
        Assert.Contains(buffer.Skip(8).Take(32), b => b != 0);
    }
}
