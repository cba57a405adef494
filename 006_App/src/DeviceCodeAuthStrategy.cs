using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using App.Network;

/// <summary>
/// The sign-in through a browser: the identity provider's authorization page opens with the code
/// challenge, and the user types the code it shows into a text prompt (RequiredTextDialog) over the
/// owner window. Closing the prompt without a code cancels the sign-in.
/// </summary>
internal sealed class DeviceCodeAuthStrategy : IAuthenticator
{
    public Task<TaggedText> AuthenticateAsync(AuthContext context, Window owner, string scope, CancellationToken cancellationToken)
    {
        string url = context.GetAuthorizeUrl() + "?response_type=code&client_id=" + Uri.EscapeDataString(context.GetClientId())
            + "&redirect_uri=" + Uri.EscapeDataString(context.GetRedirectUri()) + "&code_challenge=" + scope + "&code_challenge_method=S256";
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        return owner.Dispatcher.InvokeAsync(() =>
        {
            RequiredTextDialog prompt = new RequiredTextDialog { Owner = owner, Title = url };
            bool entered = prompt.ShowDialog() == true && !cancellationToken.IsCancellationRequested;
            return entered ? new TaggedText(prompt.inputTextBox.Text.Trim(), false) : new TaggedText(null, true);
        }).Task;
    }
}
