using BriroTor.Domain.Connections;
using BriroTor.Domain.Sessions;

namespace BriroTor.Application.Sessions;

/// <summary>Where the working state of each cluster's window was left — the views open in it, the row selected in one,
/// the records being read — kept beside the connections' settings, one window per cluster. A session that was never
/// saved comes back as none, so losing the file costs the windows a restart and nothing else.</summary>
public interface IConnectionSessionRepository
{
    /// <summary>
    /// Null when nothing was saved, unlike a window layout: there is no default session to restore,
    /// only a fresh window.
    /// </summary>
    Task<ConnectionSession?> GetAsync(ConnectionId id, CancellationToken cancellationToken);

    /// <summary>Keeps the session beneath the cluster's id, overwriting what it replaces.</summary>
    Task SaveAsync(ConnectionId id, ConnectionSession session, CancellationToken cancellationToken);

    Task RemoveAsync(ConnectionId id, CancellationToken cancellationToken);
}
