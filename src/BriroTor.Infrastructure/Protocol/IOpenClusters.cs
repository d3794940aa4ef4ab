using BriroTor.Application.Clusters;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// Open clusters by connection key.
/// </summary>
internal interface IOpenClusters
{
    /// <summary>
    /// Every member is keyed by ConnectionId. Closed hands back that same key when its cluster
    /// closes.
    /// </summary>
    ClusterAccess AccessOf(ConnectionId id);

    /// <summary>
    /// The cluster's broker map.
    /// </summary>
    Task<ClusterMap> MapAsync(ConnectionId id, CancellationToken cancellationToken);

    /// <summary>
    /// The controller broker's id, or null.
    /// </summary>
    Task<int?> ControllerAsync(ConnectionId id, CancellationToken cancellationToken);

    /// <summary>Raised when a cluster closes.</summary>
    event Action<ConnectionId>? Closed;
}
