using App.Views;

/// <summary>
/// Sends the requests of the login page's account-recovery dialog (RecoveryViewModel, SendRequestDialog):
/// a new password for a domain user, the domain and user names that belong to an e-mail address, or a
/// reset of a user's two-factor authentication. Each goes to the server as one AccountRecoveryRequest
/// whose Action says which, with only the fields that action needs. The login page builds it with the web
/// API client (ShellApplication.GetConfiguration), but this source holds none of that client's requests,
/// so the requests go through the hub over the server connection, the one the dialog's Send button
/// waits for (IsConnected).
/// </summary>
internal sealed class RecoveryService
{
    public RecoveryService(HttpApiClient configuration)
    {
    }

    public void SendResetRequest(string domainName, string userName)
    {
        Send(new AccountRecoveryRequest { Action = AccountRecoveryType.ResetPassword, DomainName = domainName, UserName = userName });
    }

    public void SendRecoverRequest(string email)
    {
        Send(new AccountRecoveryRequest { Action = AccountRecoveryType.RecoverDomainUsername, EMail = email });
    }

    public void SendTwoFactorResetRequest(string domainName, string userName, string password)
    {
        Send(new AccountRecoveryRequest { Action = AccountRecoveryType.ResetTwoFactor, DomainName = domainName, UserName = userName, Password = password });
    }

    private static void Send(AccountRecoveryRequest request)
    {
        ShellApplication.Manager.SendRequest(RequestKind.AccountRecoveryRequest, request);
    }
}

/// <summary>An account-recovery request: the action and the fields it needs (the others stay null).</summary>
[BinaryContract]
internal struct AccountRecoveryRequest
{
    [FieldId(0)]
    public AccountRecoveryType Action;
    [FieldId(1)]
    public string DomainName;
    [FieldId(2)]
    public string UserName;
    [FieldId(3)]
    public string EMail;
    [FieldId(4)]
    public string Password;
}
