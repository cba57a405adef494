/*
 * Sends form-encoded token requests to an identity provider and reads back up to three string
 * values. Both query methods build a body from resource-string fragments and settings. PostRequest
 * then splits the configured token endpoint into host, port and path and passes them, with fresh
 * device info and the license key, to the native HttpUrlEncodedPost export. The JSON reply is read
 * as a flat string dictionary, and two of its keys must be present for a result.
 */
using System;
using System.Collections.Generic;

internal sealed class ServerClient
{
    private readonly IdentityProviderSettings settings;

    private readonly string licenseKey;

    private readonly DeviceInfoSource deviceInfoSource;

    public ServerClient(IdentityProviderSettings config, string licenseKey, DeviceInfoSource deviceInfoSource)
    {
        this.settings = config;
        this.licenseKey = licenseKey;
        this.deviceInfoSource = deviceInfoSource;
    }

    public AuthResult2 QueryByToken(string bindCode)
    {
        // bindCode is inserted exactly as passed, so any encoding it needs must already be applied
        // by the caller.
        string text = ResourceStrings.blv(739794483) + settings.ClientId() + ResourceStrings.blv(739787225) + bindCode;
        IReadOnlyDictionary<string, string> readOnlyDictionary = this.PostRequest(text);
        // A null dictionary or a missing first or second key gives null; the third key is optional
        // and passes null to AuthResult2 when absent.
        if (readOnlyDictionary == null || !readOnlyDictionary.TryGetValue(ResourceStrings.blv(739787251), out var value) || !readOnlyDictionary.TryGetValue(ResourceStrings.blv(739787238), out var value2))
        {
            return null;
        }
        if (!readOnlyDictionary.TryGetValue(ResourceStrings.blv(739787153), out var value3))
        {
            return new AuthResult2(value, value2, null);
        }
        return new AuthResult2(value, value2, value3);
    }

    public AuthResult2 QueryByKey(string bindCode, string serialNumber)
    {
        // Adds serialNumber and the redirect URI to the body; the reply is read exactly as in
        // QueryByToken.
        string text = ResourceStrings.blv(739787141) + bindCode + (ResourceStrings.blv(739794787) + settings.ClientId() + ResourceStrings.blv(739787185) + serialNumber + (ResourceStrings.blv(739794766) + settings.RedirectUri() + ResourceStrings.blv(739787179)));
        IReadOnlyDictionary<string, string> readOnlyDictionary = this.PostRequest(text);
        if (readOnlyDictionary == null || !readOnlyDictionary.TryGetValue(ResourceStrings.blv(739787251), out var value) || !readOnlyDictionary.TryGetValue(ResourceStrings.blv(739787238), out var value2))
        {
            return null;
        }
        if (!readOnlyDictionary.TryGetValue(ResourceStrings.blv(739787153), out var value3))
        {
            return new AuthResult2(value, value2, null);
        }
        return new AuthResult2(value, value2, value3);
    }

    private IReadOnlyDictionary<string, string> PostRequest(string text)
    {
        // Uri.Port supplies the scheme default when the endpoint gives none, e.g. 443 for https,
        // because the native call needs host, port and path as separate arguments.
        Uri uri = new Uri(settings.TokenEndpoint());
        string host = uri.Host;
        int port = uri.Port;
        string pathAndQuery = uri.PathAndQuery;
        // Device info is fetched again on every request, not cached.
        DeviceInfo deviceInfo = deviceInfoSource.__n6843b73d6158a8e39f8abe3c();
        // A failed native call and a status outside 2xx take the same path: the response text is
        // logged and an empty dictionary is returned, which the callers then treat as missing keys
        // and map to null.
        if (!HttpUrlEncodedPost((int)deviceInfo.Type, deviceInfo.hjg(), deviceInfo.hji(), deviceInfo.hjk(), deviceInfo.hjm(), host, port, pathAndQuery, text, licenseKey, out var httpStatus, out var json) || !IsSuccessStatus(httpStatus))
        {
            Logger.fif(ResourceStrings.blv(739787084) + json);
            return new Dictionary<string, string>();
        }
        // A JSON null body yields null here, which both query methods also map to a null result.
        return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
    }

    private bool IsSuccessStatus(int httpStatus)
    {
        // Inclusive at both ends, so 200 and 299 succeed and a 3xx redirect does not.
        if (httpStatus >= 200 && httpStatus <= 299)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Arguments map by position from PostRequest: device type and four device values, host, port,
    /// path, form body, license key, then status and response text out. The response comes back as
    /// a BSTR, which the marshaler copies into a managed string.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ControlCenter0.dll", EntryPoint = "HttpUrlEncodedPost", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    private static extern bool HttpUrlEncodedPost(int p0, string p1, int p2, string p3, string p4, string p5, int p6, string p7, string p8, string p9, out int p10, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string p11);
}
