/// <summary>
/// Two grant kinds; ByAuthorizationCode is zero, so it is the default value.
/// </summary>
internal enum GrantType
{
    ByAuthorizationCode = 0,
    ByRefreshToken = 1
}
