using System.Threading;
using System.Threading.Tasks;

namespace Jalronor.Sdk.ApiClient.Sessions;

/// <summary>
/// A service that delegates to the credential-bearing client and may
/// hold its results: forgotten when the user signs out, so the next user
/// never sees what the previous held.
/// </summary>
public interface IClearedOnSignOut
{
    /// <summary>
    /// Runs at sign-out so the next user never sees results held for the previous one.
    /// </summary>
    Task ClearAsync(CancellationToken cancellationToken);
}
