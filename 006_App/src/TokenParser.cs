using System;
using System.Text;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a JWT's expiry: the "exp" claim (seconds since 1970, UTC) of its payload, the second
/// base64url part. Null when the token has no readable expiry.
/// </summary>
internal static class TokenParser
{
    public static DateTime? jo(JwtToken token)
    {
        string[] parts = token?.Token?.Split('.');
        if (parts == null || parts.Length < 2)
        {
            return null;
        }
        string payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
        try
        {
            JToken expiry = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["exp"];
            if (expiry == null)
            {
                return null;
            }
            return DateTimeOffset.FromUnixTimeSeconds(expiry.Value<long>()).LocalDateTime;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
