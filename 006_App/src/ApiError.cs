/// <summary>
/// Holds an error code and message parsed from a JSON API response by FromJson.
/// </summary>
internal sealed class ApiError
{
    private int m_errorCode = 0;
    private string m_errorMessage;

    public int ErrorCode { get => m_errorCode; set => m_errorCode = value; }

    public string ErrorMessage { get => m_errorMessage; set => m_errorMessage = value; }

    public static ApiError FromJson(string response)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ApiError>(response);
        }
        catch
        {
            // Any deserialization failure returns null, so callers must check for null.
            return null;
        }
    }
}
