using System.Threading.Tasks;
using System.Windows;
using App.Views;
using Newtonsoft.Json.Linq;

/// <summary>
/// Sends the requests of the login page's account-recovery dialog (RecoveryViewModel, SendRequestDialog)
/// to the web API (ShellApplication.GetConfiguration, which the login page hands in): a new password for
/// a domain user, the domain and user names that belong to an e-mail address, or a reset of a user's
/// two-factor authentication. Each is one JSON object posted to AccountRecovery: the Action (an
/// AccountRecoveryType name) and only the fields that action needs. The request runs off the UI thread;
/// the web API's answer (a text) or the refusal's text is shown to the user.
/// </summary>
internal sealed class RecoveryService
{
    private readonly ComponentHost host;

    public RecoveryService(ComponentHost configuration)
    {
        host = configuration;
    }

    public void SendResetRequest(string domainName, string userName)
    {
        Send(new JObject { ["Action"] = nameof(AccountRecoveryType.ResetPassword), ["DomainName"] = domainName, ["UserName"] = userName });
    }

    public void SendRecoverRequest(string email)
    {
        Send(new JObject { ["Action"] = nameof(AccountRecoveryType.RecoverDomainUsername), ["EMail"] = email });
    }

    public void SendTwoFactorResetRequest(string domainName, string userName, string password)
    {
        Send(new JObject { ["Action"] = nameof(AccountRecoveryType.ResetTwoFactor), ["DomainName"] = domainName, ["UserName"] = userName, ["Password"] = password });
    }

    private void Send(JObject request)
    {
        Task.Factory.StartNew(() => Report(host.Post<string>("AccountRecovery", request)));
    }

    private static void Report(ValidationResult<string> answer)
    {
        if (answer.IsValid())
        {
            ShellApplication.Messages.ShowMessage(answer.GetValue(), MessageBoxImage.Asterisk);
            return;
        }
        ShellApplication.Messages.ShowMessage(answer.ErrorMessage, MessageBoxImage.Hand);
    }
}
