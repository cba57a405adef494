internal enum AuthenticationResult
{
    AuthenticationFailed = 0,
    AuthenticationSucceeded = 1,
}
