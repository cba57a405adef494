/// <summary>
/// Generates random and hash-derived text tokens using a URL-safe Base64 alphabet, and builds an
/// AdapterInfo that pairs the current process ID and an optional window handle with a fresh 32-byte
/// random token; each token helper funnels its bytes through EncodeBase64Url, so all outputs share
/// one encoding.
/// </summary>
internal static class InstanceIdentity
{
    public static string NewRandomToken()
    {
        // 32 bytes gives 256 bits of randomness per token.
        return CreateRandomToken(32u);
    }

    public static string HashToToken(string input)
    {
        // The input is hashed as ASCII, so any non-ASCII character is encoded as '?' before
        // hashing and distinct inputs can produce the same token.
        string result = EncodeBase64Url(ComputeSha256(input));
        return result;
    }

    public static AdapterInfo CreateIdentity(System.Windows.Interop.HwndSource windowSource)
    {
        string rnd = null;
        int processID = System.Diagnostics.Process.GetCurrentProcess().Id;
        string cid = CreateRandomToken(32u);
        rnd = cid;
        System.IntPtr value = System.IntPtr.Zero;
        // Without a window source the handle stays IntPtr.Zero rather than failing.
        if (windowSource != null)
        {
            value = windowSource.Handle;
        }
        AdapterInfo result = new AdapterInfo(processID, value, rnd);
        return result;
    }

    private static string CreateRandomToken(uint size)
    {
        byte[] data = default(byte[]);
        System.Security.Cryptography.RNGCryptoServiceProvider rNGCryptoServiceProvider = new System.Security.Cryptography.RNGCryptoServiceProvider();
        byte[] array = new byte[(int)size];
        data = array;
        rNGCryptoServiceProvider.GetBytes(data);
        string result = EncodeBase64Url(data);
        return result;
    }

    private static string EncodeBase64Url(byte[] data)
    {
        // Swapping '+' and '/' for '-' and '_' keeps the text usable in URLs and file names.
        string result = System.Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_')
            .Replace(ResourceStrings.blv(739787029), string.Empty);
        return result;
    }

    private static byte[] ComputeSha256(string input)
    {
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(input);
        System.Security.Cryptography.SHA256Managed sHA256Managed = new System.Security.Cryptography.SHA256Managed();
        return sHA256Managed.ComputeHash(bytes);
    }
}
