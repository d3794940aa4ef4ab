/*
 * Stores saved cluster connections by their ConnectionId: it lists them all, fetches one, and
 * adds, replaces or removes them.
 */
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

public interface IConnectionRepository
{
    Task<StoredConnections> ListAsync(CancellationToken cancellationToken);
    /// <summary>
    /// The nullable result lets a lookup come back with no connection, which callers must handle.
    /// </summary>
    Task<ClusterConnection?> GetAsync(ConnectionId id, CancellationToken cancellationToken);
    Task AddAsync(ClusterConnection connection, CancellationToken cancellationToken);
    Task ReplaceAsync(ClusterConnection connection, CancellationToken cancellationToken);
    Task RemoveAsync(ConnectionId id, CancellationToken cancellationToken);
}
