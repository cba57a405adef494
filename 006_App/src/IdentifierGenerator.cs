/*
 * Creates random URL-safe tokens and SHA-256 hashes of strings. Both are encoded as base64 with
 * '+' and '/' swapped for '-' and '_' and the padding dropped. CreateWindowIdentity pairs a fresh
 * token with the process id and a window handle.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal static class IdentifierGenerator
{
    private const uint c_defaultLength = 32;

    public static string NewToken()
    {
        return GenerateSecureString(c_defaultLength);
    }

    public static string HashIdentifier(string input)
    {
        byte[] bytes = HashString(input);
        return Convert(bytes);
    }

    public static StatusRecord CreateWindowIdentity(System.Windows.Interop.HwndSource source)
    {
        int processId = System.Diagnostics.Process.GetCurrentProcess().Id;

        string tempUuid = GenerateSecureString(c_defaultLength);

        // A null source gives a zero handle.
        return new StatusRecord(processId, source is null ? IntPtr.Zero : source.Handle, tempUuid);
    }

    private static string GenerateSecureString(uint length)
    {
        using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
        {
            byte[] buf = new byte[length];
            rngCsp.GetBytes(buf);
            return Convert(buf);
        }
    }

    private static string Convert(byte[] bytes)
    {
        // 32 bytes encode to 44 base64 characters ending in one '=', so both tokens and SHA-256
        // hashes come out 43 characters long.
        return System.Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').Replace("=", string.Empty);
    }

    private static byte[] HashString(string input)
    {
        // data to hash
        byte[] data = System.Text.Encoding.ASCII.GetBytes(input);

        SHA256Managed sha256managedstring = new SHA256Managed();
        return sha256managedstring.ComputeHash(data);
    }
}
