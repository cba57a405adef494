/*
 * Asynchronously authenticates for a scope with an owner window and cancellation, yielding
 * TaggedText.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

internal interface IAuthenticator
{
    Task<TaggedText> AuthenticateAsync(AuthContext context, Window owner, string scope, CancellationToken cancellationToken);
}
