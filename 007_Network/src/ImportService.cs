using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Imports a CA certificate file: a file that holds a PEM certificate is copied to the place given (over the
/// one before, into a folder made when missing); a file that holds none is refused. The Control Center's
/// settings call it ImportService.TryImportCertificate, the proxy settings program tc.daf, the server hub
/// ConfigFileManager.ImportFile.
/// </summary>
internal sealed class ImportService
{
    private const string BeginMarker = "-----BEGIN CERTIFICATE-----";

    private const string EndMarker = "-----END CERTIFICATE-----";

    private static readonly ImportService instance = new ImportService();

    public static ImportService GetInstance() => instance;

    public static ImportService dac() => GetInstance();

    /// <summary>
    /// True when <paramref name="source"/> holds a certificate and now stands at <paramref name="destination"/>;
    /// false when it holds none. A missing source throws FileNotFoundException, a copy that fails its own
    /// exception, as the callers expect.
    /// </summary>
    public bool TryImportCertificate(string source, string destination)
    {
        string text = File.ReadAllText(source);
        int begin = text.IndexOf(BeginMarker, StringComparison.Ordinal);
        int end = begin < 0 ? -1 : text.IndexOf(EndMarker, begin, StringComparison.Ordinal);
        if (end < 0)
        {
            return false;
        }
        try
        {
            new X509Certificate2(Convert.FromBase64String(text.Substring(begin + BeginMarker.Length, end - begin - BeginMarker.Length))).Dispose();
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException)
        {
            return false;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(destination));
        File.Copy(source, destination, true);
        return true;
    }

    public bool daf(string source, string destination) => TryImportCertificate(source, destination);

    public static ImportService Instance => GetInstance();

    public bool ImportFile(string source, string destination) => TryImportCertificate(source, destination);
}
