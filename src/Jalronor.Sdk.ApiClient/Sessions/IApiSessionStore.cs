using System.Threading;
using System.Threading.Tasks;

namespace Jalronor.Sdk.ApiClient.Sessions;

/// <summary>
/// Holds the API credential for as long as a user is signed in, and
/// forgets it at sign-out. A caller arrives at a credential another way
/// and writes it here.
/// </summary>
public interface IApiSessionStore
{
    ValueTask<ApiSession?> ReadAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Callers obtain the credential elsewhere and store it here; reads return what was last
    /// written.
    /// </summary>
    ValueTask WriteAsync(ApiSession session, CancellationToken cancellationToken);

    /// <summary>
    /// Forgets the credential at sign-out, so a later read finds no session to send.
    /// </summary>
    ValueTask ClearAsync(CancellationToken cancellationToken);
}
