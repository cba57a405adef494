
/// <summary>
/// Keeps a token, given as a raw string or a JwtToken, and can clear it.
/// </summary>
internal interface ITokenStore
{
    void StoreToken(string token);

    void SaveToken(JwtToken token);

    void Clear();
}
