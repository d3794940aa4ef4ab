/*
 * Holds one session in a single field. Writing replaces it, clearing sets it to null, and reading
 * returns whatever is held, or null before any write.
 */
namespace Jalronor.Sdk.ApiClient.Sessions;

/// <summary>Keeps the session in memory only, so it lasts as long as the app runs.</summary>
public sealed class InMemoryApiSessionStore : IApiSessionStore
{
    /// <summary>
    /// Volatile so a read on one thread sees the latest write or clear from another without a lock;
    /// each call only reads or replaces the reference.
    /// </summary>
    private volatile ApiSession? _session;

    public ValueTask<ApiSession?> ReadAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        return ValueTask.FromResult(this._session);
    }

    public ValueTask WriteAsync(ApiSession session, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(session);
        cancellationToken.ThrowIfCancellationRequested();

        this._session = session;

        return ValueTask.CompletedTask;
    }

    public ValueTask ClearAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        this._session = null;

        return ValueTask.CompletedTask;
    }
}
